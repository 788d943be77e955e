/*
 * Decodes the dungeon finish reply and shows the battle result. On a successful win, setData
 * resets dungeon state and captures level, team exp and coin gained for the result screen. For any
 * successful reply it builds a player info model from the first player entry. Update shows the
 * success or failure screen and updates heroes, and only then queues the player model.
 */
using UnityEngine;
using System.IO;

namespace model {
    public class DungeonFinshModel:Model
    {
        public proto.m_dungeon_finish_toc message;

        private GetPlayerInfoModel playerInfoModel;

        /// <summary>
        /// level, coin and exp keep their default 0 unless setData took the successful win branch.
        /// </summary>
        private int level;
        private int coin;
        private int exp;

        public DungeonFinshModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_dungeon_finish_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(14002, message, 2);
             
            if(message.result == 1)
            {
                if(message.battle_result == (int)BattleResult.Win)
                {
                    mySingleton<MyDungeonManager>.Instance.InitState(message.dungeon_state);
                    
                    level = message.player[0].level;
                    // Coin gained is the new total minus the coin cached in PlayerInfo, read
                    // before the new player data is built below. A cached 500 and a new 620 give
                    // 120, and a lower new total clamps to 0.
                    coin = Mathf.Max(0, message.player[0].coin-mySingleton<PlayerInfo>.Instance.coin);
                    exp = message.team_exp;
                }

                if(message.player.Count > 0)
                {
                    DC_MONEY_TYPE.DCStatGain("副本掉落", message.player[0]);
                    //金钱信息
                    playerInfoModel = new GetPlayerInfoModel();
                    playerInfoModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if(message.battle_result == (int)BattleResult.Win)
            {
                UIBattleSucc succUI=mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_BattleSucc) as UIBattleSucc;
                succUI.SetDrops(mySingleton<MyBattleManager>.Instance.DropList);
                succUI.SetHeroes(message.heros);
                succUI.SetDropCount(level, exp, coin);

                if(message.heros.Count>0)
                {
                    mySingleton<MyHeroManager>.Instance.UpdateHeros(message.heros);
                }
            }
            else
            {
				mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_BattleFailed);
            }
                    
            if(playerInfoModel != null)
            {
                mySingleton<MyModelManager>.Instance.AddModel(playerInfoModel, false);
            }

            return false;
        }
    }
}
