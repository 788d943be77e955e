/*
 * Handles the reply to entering a dungeon and prepares the battle. On result 1, setData records
 * the dungeon id, battle type and stage drops, and reseeds MyRandom. It then gathers hero and
 * monster icons, effect ids and scene ids for the formation and every stage of the current
 * dungeon. It hands the three lists to EnterBattleScene before storing player and dungeon state. A
 * failing result only shows the server notice. Update just queues the player info model built in
 * setData, if there is one.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;

namespace model {
    public class FirstDungeonModel:Model
    {
        public proto.m_dungeon_enter_toc message;

        private GetPlayerInfoModel playerModel;

        public FirstDungeonModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_dungeon_enter_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(14001, message, 2);

            if(message.result == 1)
            {
                mySingleton<MyBattleManager>.Instance.DungeonId = message.dungeon_id;
                // battleType must be set before GetFormation below, which reads it to pick the
                // formation.
                mySingleton<MyBattleManager>.Instance.battleType=(BattleType)message.battle_type;
                mySingleton<MyBattleManager>.Instance.SetStageDrops(message.drops);

                // MyRandom is reseeded from the tick count on every successful entry.
                MyRandom.SetSeed(System.Environment.TickCount);
                
                //加载英雄资源
                ArrayList iconArray = new ArrayList();
                ArrayList effectArray = new ArrayList();
                ArrayList sceneIdList = new ArrayList();

                int[] formation_ids = mySingleton<MyHeroManager>.Instance.GetFormation(mySingleton<MyBattleManager>.Instance.battleType);
                
                for(int i = 0; i < formation_ids.Length; i++)
                {
                    // Formation slots holding 0 or less are skipped.
                    if(formation_ids[i] > 0)
                    {
                        HeroInfo info = mySingleton<MyHeroManager>.Instance.getHeroInfo(formation_ids[i]);
                        // Hero icons are added without a duplicate check, unlike monster icons
                        // below.
                        iconArray.Add(info.heroConfig.icon);
                        
                        string effStr = info.heroConfig.effect_id;
                        
                        // An effect_id of the text null means no effects. Otherwise it is a
                        // comma-separated list in which each piece must parse as an int, or
                        // int.Parse throws. For 12,0,34, ids 12 and 34 are added and 0 is dropped.
                        if(effStr!="null")
                        {
                            string[] effIdRaw = effStr.Split(",".ToCharArray());
                            
                            for(int w = 0; w < effIdRaw.Length; w++)
                            {
                                int eid = int.Parse(effIdRaw[w]);
                                
                                if(eid != 0)
                                {
                                    effectArray.Add(eid);
                                }
                            }
                        }
                    }
                }
                //加载怪物资源
                DungeonInfo dungeonInfo = mySingleton<MyBattleManager>.Instance.GetCurrentDungeon();

                // The label is the dungeon name followed by its id in parentheses.
                DCLevels.begin(dungeonInfo.id, dungeonInfo.name + "(" + dungeonInfo.id + ")");
                int stageNum=dungeonInfo.stages.Length;

                for(int k = 0; k < stageNum; k++)
                {
					BattleStage stageConfig = mySingleton<MyDungeonManager>.Instance.GetBattleStage(dungeonInfo.stages[k]);
					string[] monsterIdArray = mySingleton<MyDungeonManager>.Instance.GetMonList(stageConfig.id);
					
					// Each scene id is collected once, even when several stages share a scene.
					if(!sceneIdList.Contains(stageConfig.scene))
					{
						sceneIdList.Add(stageConfig.scene);
					}
					for(int m = 0; m < monsterIdArray.Length; m++)
					{
						int mid = int.Parse(monsterIdArray[m]);
						// Monster ids of 0 or less are skipped. Monster icons and effects are
						// deduplicated across all stages and against the hero entries already
						// added.
						if(mid > 0)
						{
		                    MonsterConfig monsterConfig = mySingleton<MyHeroManager>.Instance.MonsterConfigMap[mid];  
		                    if(!iconArray.Contains(monsterConfig.icon))
		                    {
		                        iconArray.Add(monsterConfig.icon);
		                    }
		                    
		                    string effStrM = monsterConfig.effect_id;
		                    if(effStrM!="null")
		                    {
		                        string[] effIdRawM = effStrM.Split(",".ToCharArray());
		                        for(int w = 0; w < effIdRawM.Length; w++)
		                        {
		                            int eid = int.Parse(effIdRawM[w]);
		                            if(!effectArray.Contains(eid) && eid != 0)
		                            {
		                                effectArray.Add(eid);
		                            }
		                        }
		                    }
						}
					}
                }
                
                // The icon, effect and scene lists are complete here and are passed together to
                // EnterBattleScene.
                mySingleton<MyBattleManager>.Instance.EnterBattleScene(iconArray, effectArray, sceneIdList);

                //主角信息
                if(message.player.Count > 0)
                {
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }

                //副本状态
                if(message.dungeon_state.Count > 0)
                {
                    // Dungeon state is stored under the dungeon id carried in the state entry
                    // itself.
                    mySingleton<MyDungeonManager>.Instance.SetDungeonState(
                        message.dungeon_state[0].dungeon_id, 
                        message.dungeon_state[0]);
                }
            }
            else
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
            }
        }

        public override bool Update()
        {
            // playerModel stays null when the entry failed or carried no player, so nothing is
            // queued.
            if(playerModel != null)
            {
                mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
            }

            return false;
        }
    }
}
