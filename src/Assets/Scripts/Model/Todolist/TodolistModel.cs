/*
 * Decodes the daily activity list for the command number it was built with and replaces the to-do
 * manager's list while decoding. Update then refreshes the topmost panel if it is a to-do module.
 */
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 每日活动列表（18001 的回复和 18003 的推送）：更新活动，刷新打开的待办界面
    /// </summary>
    public class TodolistModel : Model
    {
        /// <summary>
        /// The command number only labels the protocol log, so one class serves both the reply and
        /// the push.
        /// </summary>
        private readonly ushort _cmd;

        public TodolistModel(ushort cmd)
        {
            _cmd = cmd;
        }

        public override void setData(MemoryStream stream)
        {
            m_daily_activity_list_toc message = new m_daily_activity_list_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(_cmd, message);

            mySingleton<MyTodolistManager>.Instance.InitTodolist(message.activity_list);
        }

        public override bool Update()
        {
            UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
            if (control != null && control.CurrentLayer != null)
            {
                ITodolistModule module = control.CurrentLayer.GetTop() as ITodolistModule;
                if (module != null)
                {
                    module.UpdateTodolistModule();
                }
            }
            return false;
        }
    }
}
