using System;
using System.Collections.Generic;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Tasks and daily activities. What each one counts is the server's rule (State.task_goals / todo_goals):
    /// heroes owned, dungeons passed, player level, or a daily count (midas, arena, energy, shop, sign), the hours of the day
    /// in which it can be claimed (from num to until), or an active month card.</summary>
    public static class Tasks
    {
        static TaskConfigCollection Configs { get { return GameServer.Configs.Get<TaskConfigCollection>("tasks"); } }

        static int Progress(State st, Goal goal)
        {
            switch (goal.kind)
            {
                case "heroes": return st.heroes.Count;
                case "dungeons": return st.dungeons.FindAll(d => d.star > 0).Count;
                case "level": return st.player.level;
                case "hour": int hour = GameUtility.GetDateTime(State.Now).Hour; return hour >= goal.num && hour < goal.until ? goal.num : 0;
                case "monthcard": return st.player.month_card_end_time > State.Now ? goal.num : 0;
                default: return st.Daily(goal.kind);
            }
        }

        /// <summary>The tasks on offer: those whose previous task is done, not done themselves, at the player's level.</summary>
        public static List<t_task> List(State st)
        {
            List<t_task> list = new List<t_task>();
            foreach (TaskConfig config in Configs.TaskConfigList)
            {
                Goal goal = st.task_goals.Find(g => g.id == config.id);
                if (goal == null || st.tasks_done.Contains(config.id) || (config.prev != 0 && !st.tasks_done.Contains(config.prev))
                    || config.lv > st.player.level)
                    continue;
                int now = Math.Min(Progress(st, goal), goal.num);
                t_task task = new t_task { task_id = config.id, state = now >= goal.num ? 1 : 0 };
                task.content.Add(new t_task_content { now_num = now, num = goal.num });
                list.Add(task);
            }
            return list;
        }

        [Handles(PacketType.Task_List)]
        static void TaskList(Session s)
        {
            m_task_list_toc reply = new m_task_list_toc();
            reply.task_list.AddRange(List(s.State));
            s.Reply(PacketType.Task_List, reply);
        }

        [Handles(PacketType.Task_Finish)]
        static void TaskFinish(Session s, m_task_finish_tos request)
        {
            t_task task = List(s.State).Find(t => t.task_id == request.task_id);
            TaskConfig config = Configs.TaskConfigList.Find(c => c.id == request.task_id);
            m_task_finish_toc reply = new m_task_finish_toc { task_id = request.task_id };
            if (task == null || task.state != 1)
            {
                reply.result = s.State.tasks_done.Contains(request.task_id) ? 10 : 0;
                s.Reply(PacketType.Task_Finish, reply);
                return;
            }
            s.State.tasks_done.Add(config.id);
            reply.result = 1;
            reply.player.Add(s.State.Grant(config.coin, config.gold, config.exp, config.power, config.goods_tid, config.goods_num));
            s.Reply(PacketType.Task_Finish, reply);
            if (config.type == TaskType.MainLine)
                Notices.System(s.Host, 1, s.State.player.name, config.name);
        }

        /// <summary>Today's activities: 0 under way, 1 can be claimed, 2 claimed.</summary>
        public static List<t_daily_activity> Todolist(State st)
        {
            List<t_daily_activity> list = new List<t_daily_activity>();
            foreach (TodolistConfig config in Configs.TodolistConfigList)
            {
                Goal goal = st.todo_goals.Find(g => g.id == config.id);
                if (goal == null)
                    continue;
                int now = Math.Min(Progress(st, goal), goal.num);
                bool counted = goal.kind != "hour" && goal.kind != "monthcard";
                list.Add(new t_daily_activity
                {
                    activity_id = config.id,
                    state = st.todo_claimed.Contains(config.id) ? 2 : now >= goal.num ? 1 : 0,
                    num = counted ? now : 0,
                    max_num = counted ? goal.num : 0,
                });
            }
            return list;
        }

        [Handles(PacketType.Todolist_List)]
        static void TodoList(Session s)
        {
            m_daily_activity_list_toc reply = new m_daily_activity_list_toc();
            reply.activity_list.AddRange(Todolist(s.State));
            s.Reply(PacketType.Todolist_List, reply);
        }

        [Handles(PacketType.Todolist_Finish)]
        static void TodoFinish(Session s, m_daily_activity_finish_tos request)
        {
            t_daily_activity activity = Todolist(s.State).Find(a => a.activity_id == request.activity_id);
            TodolistConfig config = Configs.TodolistConfigList.Find(c => c.id == request.activity_id);
            m_daily_activity_finish_toc reply = new m_daily_activity_finish_toc { activity_id = request.activity_id };
            if (activity == null || activity.state != 1 || config.lv > s.State.player.level)
            {
                reply.result = activity != null && activity.state == 2 ? 10 : activity != null && activity.state == 1 ? 7 : 0;
                s.Reply(PacketType.Todolist_Finish, reply);
                return;
            }
            s.State.todo_claimed.Add(config.id);
            reply.result = 1;
            reply.player.Add(s.State.Grant(config.coin, config.gold, config.exp, config.power, config.goods_tid, config.goods_num));
            s.Reply(PacketType.Todolist_Finish, reply);
        }

        /// <summary>What the tasks and the daily activities show, to tell whether a request has changed them.</summary>
        public static string[] Snapshot(State st)
        {
            return new[] { string.Join(",", List(st).ConvertAll(t => t.task_id + ":" + t.state + ":" + t.content[0].now_num)),
                string.Join(",", Todolist(st).ConvertAll(a => a.activity_id + ":" + a.state + ":" + a.num)) };
        }

        /// <summary>Pushes the tasks (15003) and the daily activities (18003) that a request has changed.</summary>
        public static void Changed(Session s, string[] before)
        {
            string[] now = Snapshot(s.State);
            if (now[0] != before[0])
            {
                m_task_list_toc update = new m_task_list_toc();
                update.task_list.AddRange(List(s.State));
                s.Reply(PacketType.Task_Update, update);
            }
            if (now[1] != before[1])
            {
                m_daily_activity_list_toc update = new m_daily_activity_list_toc();
                update.activity_list.AddRange(Todolist(s.State));
                s.Reply(PacketType.Todolist_Update, update);
            }
        }
    }
}
