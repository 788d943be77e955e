/*
 * Handles the sign-in replies. setData stores the sign state in MySignManager, and Update
 * refreshes the sign screen through SignUIRefresher, which redraws it only when it is the topmost
 * view and a sign state exists. The sign action reply also queues the returned player and
 * re-requests the backpack on success, or shows the server notice on failure.
 */
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 11008 本月签到状态：刷新打开的签到界面
    /// </summary>
    public class SignInfoModel : Model
    {
        private m_player_sign_state_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new m_player_sign_state_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11008, message);
            // The whole decoded reply becomes SignInfo.
            mySingleton<MySignManager>.Instance.SignInfo = message;
        }

        public override bool Update()
        {
            SignUIRefresher.Refresh();
            return false;
        }
    }

    /// <summary>
    /// 11009 签到或领取VIP奖励：新的签到状态，玩家和背包
    /// </summary>
    public class SignClickModel : Model
    {
        private m_player_sign_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new m_player_sign_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11009, message);

            if (message.result == 1)
            {
                // An empty sign_state list keeps the previous SignInfo; only the first entry is
                // used.
                if (message.sign_state.Count > 0)
                {
                    mySingleton<MySignManager>.Instance.SignInfo = message.sign_state[0];
                }
                if (message.player.Count > 0)
                {
                    DC_MONEY_TYPE.DCStatGain("签到", message.player[0]);
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                // The backpack is requested again from the server; its contents change only when
                // that reply arrives.
                mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
                if (playerModel != null)
                {
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
                SignUIRefresher.Refresh();
            }
            else
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
            }
            return false;
        }
    }

    /// <summary>
    /// 刷新打开的签到界面
    /// </summary>
    public static class SignUIRefresher
    {
        public static void Refresh()
        {
            UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
            if (control != null && control.CurrentLayer != null)
            {
                UISign sign = control.CurrentLayer.GetTop() as UISign;
                // A null SignInfo skips the redraw, so the screen is not drawn before any sign
                // state has arrived.
                if (sign != null && mySingleton<MySignManager>.Instance.SignInfo != null)
                {
                    sign.UpdateSignInfo();
                }
            }
        }
    }
}
