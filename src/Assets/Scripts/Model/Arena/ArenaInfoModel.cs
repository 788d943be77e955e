/*
 * Handles the arena info reply. On result 1, setData stores the first arena state and the defender
 * hero ids in MyArenaManager right away. Update then queues an ArenaUpdateModel, or shows the
 * server notice on failure, and returns false.
 */
using System.IO;

namespace model
{
    /// <summary>
    /// 19001 竞技场信息：状态和防守英雄，刷新竞技场界面
    /// </summary>
    public class ArenaInfoModel : Model
    {
        private proto.m_arena_info_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(19001, message, 2);

            if (message.result == 1)
            {
                // Only the first state counts; an empty list leaves the stored state unchanged.
                if (message.arena_state.Count > 0)
                {
                    mySingleton<MyArenaManager>.Instance.SetArenaState(message.arena_state[0]);
                }
                mySingleton<MyArenaManager>.Instance.SetDefender(message.hero_ids);
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                mySingleton<MyModelManager>.Instance.AddModel(new ArenaUpdateModel(), false);
            }
            else
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
            }
            return false;
        }
    }
}
