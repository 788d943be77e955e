/*
 * Handles the arena challenge reply. setData deserializes the message. Update either shows the
 * server's error notice or sets up MyBattleManager for an arena battle and enters the battle
 * scene. Before it enters, it collects the icons and effect ids of the player's arena formation
 * and of the defenders, plus the scene of the current dungeon's first stage, and passes them to
 * EnterBattleScene. Update returns false on both paths.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace model
{
    /// <summary>
    /// 19002 挑战：用出战编队和对手的防守英雄进入竞技场战斗（战斗胜负由 ChallengeResult 发回）
    /// </summary>
    public class ArenaChallengeModel : Model
    {
        private proto.m_arena_challenge_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_challenge_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(19002, message, 2);
        }

        public override bool Update()
        {
            // A result of 1 is success; any other value is shown as the server notice for that
            // code.
            if (message.result != 1)
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
                return false;
            }

            // 挑战后次数和冷却都变了
            mySingleton<MyArenaManager>.Instance.SetDirty();

            MyBattleManager battle = mySingleton<MyBattleManager>.Instance;
            battle.battleType = BattleType.ArenaChallenge;
            battle.ArenaNum = message.arena_num;
            battle.RandomSeed = message.seed;
            // The seed is both stored on the battle and applied to MyRandom, so the battle's
            // random rolls follow the server's seed.
            MyRandom.SetSeed(message.seed);
            battle.ArenaList = message.defender_heros;
            battle.DungeonId = 888888;

            ArrayList iconArray = new ArrayList();
            ArrayList effectArray = new ArrayList();
            ArrayList sceneIdList = new ArrayList();

            int[] formation = mySingleton<MyHeroManager>.Instance.GetFormation(BattleType.ArenaChallenge);
            for (int i = 0; i < formation.Length; i++)
            {
                // Slots of 0 or less are empty, and heroes without info are skipped.
                if (formation[i] > 0)
                {
                    HeroInfo info = mySingleton<MyHeroManager>.Instance.getHeroInfo(formation[i]);
                    if (info != null)
                    {
                        AddHeroResources(info.heroConfig, iconArray, effectArray);
                    }
                }
            }

            List<proto.p_hero> defenders = battle.ArenaList;
            for (int i = 0; i < defenders.Count; i++)
            {
                AddHeroResources(mySingleton<MyHeroManager>.Instance.GetHeroConfig(defenders[i].hero_tid), iconArray, effectArray);
            }

            DungeonInfo dungeonInfo = battle.GetCurrentDungeon();
            // Only the first stage's scene is added to the list.
            BattleStage stage1 = mySingleton<MyDungeonManager>.Instance.GetBattleStage(dungeonInfo.stages[0]);
            sceneIdList.Add(stage1.scene);

            battle.EnterBattleScene(iconArray, effectArray, sceneIdList);
            return false;
        }

        private static void AddHeroResources(HeroConfig config, ArrayList icons, ArrayList effects)
        {
            if (config == null)
            {
                return;
            }
            // Each icon and effect id appears once across attackers and defenders.
            if (!icons.Contains(config.icon))
            {
                icons.Add(config.icon);
            }
            // effect_id is a comma-separated id list, where empty or the text "null" means none:
            // "101,0,102" adds 101 and 102 and skips 0. int.Parse throws on an entry that is not a
            // number.
            if (config.effect_id != "null" && !string.IsNullOrEmpty(config.effect_id))
            {
                string[] effIdRaw = config.effect_id.Split(",".ToCharArray());
                for (int w = 0; w < effIdRaw.Length; w++)
                {
                    int eid = int.Parse(effIdRaw[w]);
                    if (eid != 0 && !effects.Contains(eid))
                    {
                        effects.Add(eid);
                    }
                }
            }
        }
    }
}
