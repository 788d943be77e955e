/*
 * Handles the Midas and energy replies. setData decodes each message and writes counts into
 * MyMidasManager or MyEnergyManager; Update, which reads the decoded message, then refreshes the
 * UI. The Midas replies redraw the Midas screen only when it is the topmost view, found through
 * the shared GetMidasUI helper. The energy replies restart the energy timer. Failed replies
 * (result not 1) store nothing and show the server notice for the code.
 */
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 11002 点金手次数：刷新打开的点金手界面
    /// </summary>
    public class MidasInfoModel : Model
    {
        private m_player_midas_info_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new m_player_midas_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11002, message);
            // Used and maximum counts are replaced together from the same reply.
            mySingleton<MyMidasManager>.Instance.midas_times = message.midas_times;
            mySingleton<MyMidasManager>.Instance.midas_max_times = message.midas_max_times;
        }

        public override bool Update()
        {
            UIMidas midas = MidasClickModel.GetMidasUI();
            if (midas != null)
            {
                midas.UpdateMidasInfo();
            }
            return false;
        }
    }

    /// <summary>
    /// 11003 使用点金手：次数、玩家，点金手界面显示得到的金币和暴击
    /// </summary>
    public class MidasClickModel : Model
    {
        private m_player_midas_click_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new m_player_midas_click_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11003, message);

            // A failed click leaves the stored counts and playerModel untouched, so Update only
            // shows the notice.
            if (message.result == 1)
            {
                mySingleton<MyMidasManager>.Instance.midas_times = message.midas_times;
                mySingleton<MyMidasManager>.Instance.midas_max_times = message.midas_max_times;
                if (message.player.Count > 0)
                {
                    // Recorded through DCStatLost rather than DCStatGain, with the returned
                    // player.
                    DC_MONEY_TYPE.DCStatLost("点金手", message.player[0]);
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                if (playerModel != null)
                {
                    // The player change is queued before the screen redraws, and the screen reads
                    // the counts already stored in setData.
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
                UIMidas midas = GetMidasUI();
                if (midas != null)
                {
                    midas.UpdateMidasInfo();
                    // coin and multiple come straight from the reply; the effect plays only when
                    // the Midas screen is on top.
                    midas.ShowMidasEffect(message.coin, message.multiple);
                }
            }
            else
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no UI control or current layer, or when the topmost view is
        /// not a UIMidas. MidasInfoModel also uses it.
        /// </summary>
        public static UIMidas GetMidasUI()
        {
            UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
            if (control != null && control.CurrentLayer != null)
            {
                return control.CurrentLayer.GetTop() as UIMidas;
            }
            return null;
        }
    }

    /// <summary>
    /// 11006 体力：购买次数和恢复时间，重新开始体力恢复计时
    /// </summary>
    public class EnergyInfoModel : Model
    {
        private m_player_energy_info_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new m_player_energy_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11006, message);
            mySingleton<MyEnergyManager>.Instance.buy_times = message.buy_times;
            mySingleton<MyEnergyManager>.Instance.last_refresh_time = message.last_refresh_time;
        }

        /// <summary>
        /// Reads nothing from the message; it only restarts the timer through MyEnergyManager after
        /// setData has stored the new values.
        /// </summary>
        public override bool Update()
        {
            mySingleton<MyEnergyManager>.Instance.UpdateEnergyTimer();
            return false;
        }
    }

    /// <summary>
    /// 11007 购买体力：购买次数和玩家
    /// </summary>
    public class EnergyBuyModel : Model
    {
        private m_player_energy_buy_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new m_player_energy_buy_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11007, message);

            // On failure buy_times and last_refresh_time keep their old values, and the timer is
            // not restarted.
            if (message.result == 1)
            {
                mySingleton<MyEnergyManager>.Instance.buy_times = message.buy_times;
                mySingleton<MyEnergyManager>.Instance.last_refresh_time = message.last_refresh_time;
                if (message.player.Count > 0)
                {
                    // Recorded through DCStatLost with the returned player, as in the Midas click.
                    DC_MONEY_TYPE.DCStatLost("购买体力", message.player[0]);
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                if (playerModel != null)
                {
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
                // Restarted only on success, after the player change has been queued.
                mySingleton<MyEnergyManager>.Instance.UpdateEnergyTimer();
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
