/*
 * Protobuf-net messages for tasks and daily activities. Each list reply carries the complete
 * current set and not a change. Claiming a reward sends the id in a finish request, and the reply
 * returns a result, the same id and the changed player as a repeated field.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 任务：state 0 已接受，1 已完成（可领奖）
    /// </summary>
    [ProtoContract]
    public class t_task
    {
        [ProtoMember(1)] public int task_id;
        [ProtoMember(2)] public int state;
        /// <summary>
        /// Holds one progress entry per task condition, each with a current and a required count.
        /// For example, now_num 3 with num 5 means three of five done.
        /// </summary>
        [ProtoMember(3)] public List<t_task_content> content = new List<t_task_content>();
    }

    /// <summary>
    /// 任务条件的进度
    /// </summary>
    [ProtoContract]
    public class t_task_content
    {
        [ProtoMember(1)] public int now_num;
        [ProtoMember(2)] public int num;
    }

    /// <summary>
    /// 15001 任务列表，15003 任务更新（服务器推送全部任务）
    /// </summary>
    [ProtoContract]
    public class m_task_list_toc
    {
        [ProtoMember(1)] public List<t_task> task_list = new List<t_task>();
    }

    [ProtoContract]
    public class m_task_finish_tos
    {
        [ProtoMember(1)] public int task_id;
    }

    /// <summary>
    /// 15002 领取任务奖励：变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_task_finish_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int task_id;
        /// <summary>
        /// This is a repeated field, so it can be empty. Check the count before reading the player.
        /// </summary>
        [ProtoMember(3)] public List<p_player> player = new List<p_player>();
    }

    /// <summary>
    /// 每日活动：state 0 未完成，1 完成可领奖，2 已领奖
    /// </summary>
    [ProtoContract]
    public class t_daily_activity
    {
        [ProtoMember(1)] public int activity_id;
        [ProtoMember(2)] public int state;
        /// <summary>
        /// num and max_num give the progress count, for example 2 of 3. The state field separately
        /// says whether the reward can be claimed or has been claimed.
        /// </summary>
        [ProtoMember(3)] public int num;
        [ProtoMember(4)] public int max_num;
    }

    /// <summary>
    /// 18001 每日活动列表，18003 每日活动更新（服务器推送全部活动）
    /// </summary>
    [ProtoContract]
    public class m_daily_activity_list_toc
    {
        [ProtoMember(1)] public List<t_daily_activity> activity_list = new List<t_daily_activity>();
    }

    [ProtoContract]
    public class m_daily_activity_finish_tos
    {
        [ProtoMember(1)] public int activity_id;
    }

    /// <summary>
    /// 18002 领取每日活动奖励：变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_daily_activity_finish_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int activity_id;
        [ProtoMember(3)] public List<p_player> player = new List<p_player>();
    }
}
