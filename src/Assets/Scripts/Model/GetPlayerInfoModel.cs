/*
 * Handles the player-info reply. setData decodes a message, or takes a player from another reply,
 * and a later Update applies the server time and copies the player into the PlayerInfo singleton.
 * Update then refreshes the info and head panels, and when the level rose it shows the level-up
 * panel and rechecks features. The controllers send the account-check and player-info requests and
 * map each reply type to the model that decodes it. The money statistics compare a new player
 * against PlayerInfo, so they must run before Update copies that player in.
 */
using System.IO;
using UnityEngine;

namespace model
{
    using proto;

    /// <summary>
    /// 玩家信息（11001 的回复，或其他回复里变化后的玩家）：更新玩家数据和主界面，升级时显示升级界面；第一次登录时进入主城
    /// </summary>
    public class GetPlayerInfoModel : Model
    {
        private p_player _player;
        private int _serverTime;

        /// <summary>
        /// Decodes with the network manager's serializer; the server time is only kept here for
        /// Update, which ignores it when it is zero.
        /// </summary>
        public override void setData(MemoryStream stream)
        {
            m_player_get_info_toc message = new m_player_get_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11001, message);
            _player = message.player;
            _serverTime = message.server_time;
        }

        /// <summary>
        /// Used for replies that carry a changed player; _serverTime stays 0 on this path, so
        /// Update leaves the server clock alone.
        /// </summary>
        public void setData(p_player player)
        {
            _player = player;
        }

        public override bool Update()
        {
            if (_serverTime > 0)
            {
                ServerTime.SetServerTime(_serverTime);
                ServerTime.Initialized = true;
            }
            if (_player != null)
            {
                PlayerInfo info = mySingleton<PlayerInfo>.Instance;
                // Snapshot taken before SetData overwrites these fields, so the level-up panel can
                // show the old values against the new ones.
                LevelupInfo last = new LevelupInfo { lv = info.level, energy = info.energy, energy_max = info.energy_max, hero_level = info.hero_level };
                int lastLevel = info.level;
                info.SetData(_player);
                if (mySingleton<MyUIManager>.Instance.UI_Infos != null)
                {
                    mySingleton<MyUIManager>.Instance.UI_Infos.UpdatePlayerInfo();
                }
                if (mySingleton<MyUIManager>.Instance.UI_Head != null)
                {
                    mySingleton<MyUIManager>.Instance.UI_Head.UpdatePlayerInfo();
                }
                // A previous level of 0 never shows the panel. For example, 5 to 6 shows it with
                // both snapshots, while 6 to 6 or 0 to 6 does not.
                if (lastLevel > 0 && _player.level > lastLevel)
                {
                    UILevelUp levelUp = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_LevelUp) as UILevelUp;
                    if (levelUp != null)
                    {
                        levelUp.ShowInfo(last, new LevelupInfo { lv = info.level, energy = info.energy, energy_max = info.energy_max, hero_level = info.hero_level });
                    }
                    mySingleton<MyFeatureManager>.Instance.UpdateFeatures();
                }
            }
            // Only the first info received while isLogin is false enters the city; the flag is set
            // before EnterCity, so later replies skip this branch.
            if (!mySingleton<MyNetManager>.Instance.isLogin)
            {
                mySingleton<MyNetManager>.Instance.isLogin = true;
                GameStart.EnterCity();
            }
            return false;
        }
    }
}

namespace control
{
    using mypacket;
    using model;

    public partial class AuthController
    {
        public void CheckAccount(string accid, int timestamp, string safecode, int relogin)
        {
            // The reply comes back through Replies, which builds a CheckCountModel to decode it.
            Net.Send((ushort)PacketType.CheckAccount, new proto.m_account_check_tos
            {
                accid = accid,
                timestamp = timestamp,
                safecode = safecode,
                relogin = relogin
            }, false);
        }

        /// <summary>
        /// Maps a reply type to the model that will decode it; any other type leaves model
        /// untouched.
        /// </summary>
        protected override void Replies(PacketType type, ref Model model)
        {
            if (type == PacketType.CheckAccount)
            {
                model = new CheckCountModel();
            }
        }
    }

    public partial class PlayerController
    {
        public void GetPlayerInfo()
        {
            Net.Send((ushort)PacketType.GetPlayerInfo);
        }

        /// <summary>
        /// Only the player-info reply is mapped here; other types leave model as it was.
        /// </summary>
        partial void PlayerInfoReplies(PacketType type, ref Model model)
        {
            if (type == PacketType.GetPlayerInfo)
            {
                model = new GetPlayerInfoModel();
            }
        }
    }
}

/// <summary>
/// 数据统计：资源的获得和消耗（与当前玩家数据的差值）
/// </summary>
public static class DC_MONEY_TYPE
{
    public static void DCStatGain(string reason, proto.p_player player)
    {
        Stat(reason, player);
    }

    public static void DCStatLost(string reason, proto.p_player player)
    {
        Stat(reason, player);
    }

    /// <summary>
    /// The change is the new value minus the current PlayerInfo value. For example, coin 500 in
    /// PlayerInfo and 300 in the reply gives -200, reported as 200 lost with total 300; equal
    /// values report nothing. DCStatGain and DCStatLost both end here, so the direction comes from
    /// the sign, not from which one was called.
    /// </summary>
    private static void Stat(string reason, proto.p_player player)
    {
        Report(reason, "coin", player.coin - mySingleton<PlayerInfo>.Instance.coin, player.coin);
        Report(reason, "gold", player.gold - mySingleton<PlayerInfo>.Instance.gold, player.gold);
    }

    private static void Report(string reason, string coinType, int change, int total)
    {
        if (change > 0)
        {
            DCCoin.gain(reason, coinType, change, total);
        }
        else if (change < 0)
        {
            DCCoin.lost(reason, coinType, -change, total);
        }
    }
}
