/*
 * Handles the tower replies 17001 to 17006, each in two phases. setData deserializes the stream
 * and, when result is 1, writes the new state into MyTowerManager at once. Update runs later: it
 * refreshes screens or enters battle, or for any other result shows the server's error text
 * through UI_TextTint, and it always returns false. A player record in a reply is parsed into a
 * GetPlayerInfoModel during setData, and Update queues it with the model manager after its UI
 * work. Because the manager is written before any screen refresh, UITower.SetTowerInfo and
 * SetStageInfo read the new values.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace model
{
    /// <summary>
    /// 17002 爬塔信息：当前层、状态、重置次数和剩余血量，刷新爬塔界面
    /// </summary>
    public class TowerInfoModel : Model
    {
        /// <summary>
        /// Kept from setData for Update, which assumes setData has already run.
        /// </summary>
        private proto.m_tower_info_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_tower_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(17002, message, 2);
            // A failure leaves the tower state untouched; the error is shown in Update.
            if (message.result == 1)
            {
                MyTowerManager tower = mySingleton<MyTowerManager>.Instance;
                tower.SetTowerInfo(message.stage_index, message.stage_state, message.reset_times);
                // Both lists replace the stored maps whole, so a side left out of the reply ends
                // up empty.
                tower.SetHeroAttrs(message.hero_attr);
                tower.SetEnemyAttrs(message.enemy_attr);
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                UITower ui = MyTowerManager.GetTowerUI();
                if (ui != null)
                {
                    ui.SetTowerInfo();
                }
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
    /// 17001 一层的守关队伍，显示在爬塔界面的敌人提示里
    /// </summary>
    public class TowerTeamInfoModel : Model
    {
        private proto.m_tower_team_info_toc message;
        /// <summary>
        /// The floor returned by SetTeam. It is null for an out-of-range index, and then no screen
        /// is refreshed.
        /// </summary>
        private TowerStageInfo _stageInfo;

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_tower_team_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(17001, message, 2);
            if (message.result == 1)
            {
                MyTowerManager tower = mySingleton<MyTowerManager>.Instance;
                _stageInfo = tower.SetTeam(message.index, message.team);
                // Enemy remaining HP only matters for the floor being fought, so looking up
                // another floor's team does not overwrite it.
                if (message.index == tower.StageIndex)
                {
                    tower.SetEnemyAttrs(message.enemy_attr);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                UITower ui = MyTowerManager.GetTowerUI();
                if (ui != null && _stageInfo != null)
                {
                    ui.SetStageInfo(_stageInfo);
                }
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
    /// 17006 进入爬塔战斗：加载双方的单位和特效、这一层的背景，进入战斗场景
    /// </summary>
    public class TowerEnterModel : Model
    {
        private proto.m_tower_enter_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_tower_enter_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(17006, message, 2);
        }

        public override bool Update()
        {
            if (message.result != 1)
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
                return false;
            }

            MyTowerManager tower = mySingleton<MyTowerManager>.Instance;
            // The floor is found by dungeon id. The reply's team replaces the cached one only when
            // the reply carries a team.
            TowerStageInfo stageInfo = tower.GetStageInfoByDungeonID(message.dungeon_id);
            if (stageInfo != null && message.team != null)
            {
                stageInfo.team = message.team;
            }
            // Stored before battle so the Tower monster lookup sees the enemies' remaining HP.
            tower.SetEnemyAttrs(message.enemy_attr);

            MyBattleManager battle = mySingleton<MyBattleManager>.Instance;
            battle.battleType = BattleType.Tower;
            battle.DungeonId = message.dungeon_id;
            battle.SetStageDrops(null);

            // Resources gathered for EnterBattleScene: icons and effects through AddUnitResource,
            // and scene names without duplicates.
            ArrayList icons = new ArrayList();
            ArrayList effects = new ArrayList();
            ArrayList scenes = new ArrayList();

            foreach (int id in mySingleton<MyHeroManager>.Instance.GetFormation(BattleType.Tower))
            {
                HeroInfo info = mySingleton<MyHeroManager>.Instance.getHeroInfo(id);
                // Empty formation slots (id 0 or less) and unknown heroes are skipped.
                if (id > 0 && info != null)
                {
                    battle.AddUnitResource(info.heroConfig.icon, info.heroConfig.effect_id, icons, effects);
                }
            }
            if (stageInfo != null && stageInfo.team != null)
            {
                foreach (proto.p_hero hero in stageInfo.team.hero_list)
                {
                    HeroConfig config = mySingleton<MyHeroManager>.Instance.GetHeroConfig(hero.hero_tid);
                    if (config != null)
                    {
                        battle.AddUnitResource(config.icon, config.effect_id, icons, effects);
                    }
                    if (!icons.Contains(hero.hero_tid))
                    {
                        icons.Add(hero.hero_tid);
                    }
                }
            }
            DungeonInfo dungeon = battle.GetCurrentDungeon();
            if (dungeon != null)
            {
                // Each stage of the dungeon adds its scene once; stages that cannot be found are
                // skipped.
                foreach (int stageId in dungeon.stages)
                {
                    BattleStage stage = mySingleton<MyDungeonManager>.Instance.GetBattleStage(stageId);
                    if (stage != null && !scenes.Contains(stage.scene))
                    {
                        scenes.Add(stage.scene);
                    }
                }
            }
            battle.EnterBattleScene(icons, effects, scenes);
            return false;
        }
    }

    /// <summary>
    /// 17003 爬塔战斗结果：保存剩余血量和塔的进度，显示胜利或失败界面
    /// </summary>
    public class TowerBattleInfoModel : Model
    {
        private proto.m_tower_battle_info_toc message;
        /// <summary>
        /// Set only when the reply had a player record.
        /// </summary>
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_tower_battle_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(17003, message, 2);
            if (message.result == 1)
            {
                MyTowerManager tower = mySingleton<MyTowerManager>.Instance;
                // Progress and remaining HP are stored on a win and on a loss alike.
                tower.SetTowerInfo(message.stage_index, message.stage_state, message.reset_times);
                tower.SetHeroAttrs(message.hero_attr);
                tower.SetEnemyAttrs(message.enemy_attr);
                if (message.player.Count > 0)
                {
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                // Only BattleResult.Win opens the victory screen; any other battle_result shows
                // the failure screen.
                if (message.battle_result == (int)BattleResult.Win)
                {
                    UIBattleSucc succUI = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_BattleSucc) as UIBattleSucc;
                    succUI.SetHeroes(mySingleton<MyHeroManager>.Instance.GetFormation(BattleType.Tower));
                    succUI.SetDropCount(mySingleton<PlayerInfo>.Instance.level, 0, 0);
                }
                else
                {
                    mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_BattleFailed);
                }
                if (playerModel != null)
                {
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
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
    /// 17004 打开当前层的宝箱：显示奖励，进入下一层
    /// </summary>
    public class TowerOpenChestModel : Model
    {
        private proto.m_tower_open_chest_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_tower_open_chest_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(17004, message, 2);
            if (message.result == 1)
            {
                MyTowerManager tower = mySingleton<MyTowerManager>.Instance;
                // The chest reply has no reset count, so the current ResetTimes is passed back
                // unchanged.
                tower.SetTowerInfo(message.stage_index, message.stage_state, tower.ResetTimes);
                if (message.player.Count > 0)
                {
                    // Logs the money gained from the chest, taken from the first player record.
                    DC_MONEY_TYPE.DCStatGain("爬塔宝箱", message.player[0]);
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                // Requests the backpack goods list again after the reward.
                mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);

                UITower ui = MyTowerManager.GetTowerUI();
                if (ui != null)
                {
                    ui.SetTowerInfo();
                }

                AwardData awards = new AwardData();
                // Parallel arrays pair goods_tid[i] with goods_num[i]. ConvertGoodsToMoney runs
                // before the panel shows them.
                awards.goods_tid = message.goods_tid.ToArray();
                awards.goods_num = message.goods_num.ToArray();
                awards.ConvertGoodsToMoney();
                UIAwardPanel awardPanel = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_AwardPanel) as UIAwardPanel;
                awardPanel.SetTitle(mySingleton<MyLanguageManager>.Instance.GetSysText("tower_award_title"));
                awardPanel.SetAwards(awards);

                if (playerModel != null)
                {
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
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
    /// 17005 重置爬塔：回到第一层，英雄恢复满血
    /// </summary>
    public class TowerResetModel : Model
    {
        private proto.m_tower_reset_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_tower_reset_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(17005, message, 2);
            if (message.result == 1)
            {
                MyTowerManager tower = mySingleton<MyTowerManager>.Instance;
                // A reset takes floor, state, reset count and both HP maps from the reply.
                tower.SetTowerInfo(message.stage_index, message.stage_state, message.reset_times);
                tower.SetHeroAttrs(message.hero_attr);
                tower.SetEnemyAttrs(message.enemy_attr);
                if (message.player.Count > 0)
                {
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                UITower ui = MyTowerManager.GetTowerUI();
                if (ui != null)
                {
                    ui.SetTowerInfo();
                }
                if (playerModel != null)
                {
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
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
