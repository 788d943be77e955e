/*
 * Replaces the task list in MyTaskManager from a decoded reply or push, then redraws the topmost
 * view if that view implements ITaskModule.
 */
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 任务列表（15001 的回复和 15003 的推送）：更新任务，刷新打开的任务界面
    /// </summary>
    public class TaskListModel : Model
    {
        private readonly ushort _cmd;

        /// <summary>
        /// Kept only for logging, so one class can handle several command numbers.
        /// </summary>
        public TaskListModel(ushort cmd)
        {
            _cmd = cmd;
        }

        public override void setData(MemoryStream stream)
        {
            m_task_list_toc message = new m_task_list_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(_cmd, message);

            mySingleton<MyTaskManager>.Instance.InitTaskList(message.task_list);
        }

        public override bool Update()
        {
            UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
            if (control != null && control.CurrentLayer != null)
            {
                // Any view type implementing ITaskModule qualifies, but only when it is on top.
                ITaskModule module = control.CurrentLayer.GetTop() as ITaskModule;
                if (module != null)
                {
                    module.UpdateTaskModule();
                }
            }
            return false;
        }
    }
}
