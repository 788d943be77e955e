/*
 * Sends the task and daily activity requests, list and finish, and maps their replies. For each
 * feature, one model class serves both the full list and the later update packets. Only the number
 * passed to the constructor tells list and update apart. The update packets have no send method
 * here.
 */
using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 任务：列表、领奖；服务器推送任务更新
    /// </summary>
    public partial class TaskController
    {
        public void GetTaskList()
        {
            Net.Send((ushort)PacketType.Task_List);
        }

        public void FinishTask(int taskId)
        {
            // The task id goes into task_id; finishing a task and getting its reward is one
            // request.
            Net.Send((ushort)PacketType.Task_Finish, new proto.m_task_finish_tos { task_id = taskId });
        }

        protected override void Replies(PacketType type, ref Model model)
        {
            switch (type)
            {
                case PacketType.Task_List:
                    // The list reply and the update packet both make a TaskListModel, told apart
                    // by the constructor number.
                    model = new TaskListModel(15001);
                    break;
                case PacketType.Task_Update:
                    model = new TaskListModel(15003);
                    break;
                case PacketType.Task_Finish:
                    model = new TaskFinishModel();
                    break;
            }
        }
    }

    /// <summary>
    /// 每日活动（待办）：列表、领奖；服务器推送活动更新
    /// </summary>
    public partial class TodolistController
    {
        public void GetList()
        {
            Net.Send((ushort)PacketType.Todolist_List);
        }

        public void Finish(int activityId)
        {
            // The activity id goes into activity_id.
            Net.Send((ushort)PacketType.Todolist_Finish, new proto.m_daily_activity_finish_tos { activity_id = activityId });
        }

        protected override void Replies(PacketType type, ref Model model)
        {
            switch (type)
            {
                case PacketType.Todolist_List:
                    model = new TodolistModel(18001);
                    break;
                case PacketType.Todolist_Update:
                    model = new TodolistModel(18003);
                    break;
                case PacketType.Todolist_Finish:
                    model = new TodolistFinishModel();
                    break;
            }
        }
    }
}
