/*
 * Applies the reply to a name or avatar change. On success the returned player is queued as a
 * GetPlayerInfoModel, an open change-name view on top is closed, and every active player panel in
 * the current layer is refreshed. On failure only the server notice is shown.
 */
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 11004 改名、11005 换头像的回复：更新玩家；改名成功时关闭改名界面，刷新玩家面板
    /// </summary>
    public class PlayerProfileModel : Model
    {
        private readonly ushort _cmd;
        private m_player_change_toc message;

        public PlayerProfileModel(ushort cmd)
        {
            _cmd = cmd;
        }

        public override void setData(MemoryStream stream)
        {
            message = new m_player_change_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            // Only decoding and logging happen here; all effects wait for Update.
            myDebug.ProtoLog(_cmd, message);
        }

        public override bool Update()
        {
            if (message.result != 1)
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
                return false;
            }

            if (message.player.Count > 0)
            {
                GetPlayerInfoModel playerModel = new GetPlayerInfoModel();
                playerModel.setData(message.player[0]);
                mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
            }

            UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
            if (control != null && control.CurrentLayer != null)
            {
                UIBase top = control.CurrentLayer.GetTop();
                // Closed only when it is the topmost view, for either command.
                if (top is UIChangeName)
                {
                    top.Close();
                }
                // Walks every view in the layer, not just the top one, so an active panel covered
                // by another view is still refreshed.
                foreach (UIBase ui in control.CurrentLayer.GetUIList())
                {
                    UIPlayerPanel panel = ui as UIPlayerPanel;
                    if (panel != null && panel.IsActived)
                    {
                        panel.UpdateInfos();
                    }
                }
            }
            return false;
        }
    }
}
