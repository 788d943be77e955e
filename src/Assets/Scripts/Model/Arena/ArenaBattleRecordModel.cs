/*
 * Starts a replay of an arena battle record fetched from the server. setData only deserializes the
 * reply. On result 1 with at least one record, Update loads the first record into the battle
 * manager: the seed, both hero lineups and which side the local player took. It then gathers the
 * icons, effect ids and scene the battle needs and enters the battle scene with them. Any other
 * result shows the server notice text for that code.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace model {

    public class ArenaBattleRecordModel:Model
    {
        private proto.m_arena_battle_record_toc message;

        public ArenaBattleRecordModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_battle_record_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19007, message, 2);
        }

        public override bool Update()
        {
            if(message.result==1)
            {
                if(message.battle_record.Count>0)
                {
                    mySingleton<MyBattleManager>.Instance.battleType=BattleType.ArenaRecord;
                    proto.p_battle_record record=message.battle_record[0];
                    // The seed is stored on the battle manager and also passed to
                    // MyRandom.SetSeed, so the random generator starts from the recorded seed.
                    mySingleton<MyBattleManager>.Instance.RandomSeed=record.seed;
                    
                    MyRandom.SetSeed(record.seed);
                    
                    mySingleton<MyBattleManager>.Instance.ArenaRecordList=record.attacker_heros;
                    mySingleton<MyBattleManager>.Instance.ArenaList=record.defender_heros;
                    
                    // AttOrDef is 1 when the local player was the attacker in this record, and 2
                    // in every other case, including when they were on neither side.
                    if(mySingleton<PlayerInfo>.Instance.id==record.attacker_id)
                    {
                        mySingleton<MyBattleManager>.Instance.AttOrDef=1; //p1
                    }
                    else
                    {
                        mySingleton<MyBattleManager>.Instance.AttOrDef=2; //p2
                    }
                    
                    ArrayList iconArray=new ArrayList();
                    ArrayList effectArray=new ArrayList();
                    ArrayList sceneIdList=new ArrayList();
                    
                    // This reads back the attacker list just assigned. Each attacker's icon is
                    // appended without a duplicate check.
                    List<proto.p_hero> heroList=mySingleton<MyBattleManager>.Instance.ArenaRecordList;
                    
                    for(int i=0;i<heroList.Count;i++)
                    {
                        int heroid=heroList[i].hero_tid;
                        HeroConfig heroConfig=mySingleton<MyHeroManager>.Instance.GetHeroConfig(heroid);
                        iconArray.Add(heroConfig.icon);
                        
                        string effStr=heroConfig.effect_id;
                        // effect_id holds comma-separated ids, or the literal text "null" for
                        // none. For example, "101,0,102" adds 101 and 102 and skips the zero.
                        // Attacker effects are not deduplicated, and int.Parse throws on any entry
                        // that is not a number.
                        if(effStr!="null")
                        {
                            string[] effIdRaw=effStr.Split(",".ToCharArray());
                            for(int w=0;w<effIdRaw.Length;w++)
                            {
                                int eid=int.Parse(effIdRaw[w]);
                                if(eid!=0)
                                {
                                    effectArray.Add(eid);
                                }
                            }
                        }
                    }
                    
                    // The dungeon id must be set before GetCurrentDungeon, which the next lines
                    // read to pick the scene of the first stage. The scene list gets only that one
                    // entry.
                    mySingleton<MyBattleManager>.Instance.DungeonId=888888;
                    
                    List<proto.p_hero> monsterList=mySingleton<MyBattleManager>.Instance.ArenaList;
                    DungeonInfo dungeonInfo=mySingleton<MyBattleManager>.Instance.GetCurrentDungeon();
                    BattleStage stage1=mySingleton<MyDungeonManager>.Instance.GetBattleStage(dungeonInfo.stages[0]);
                    sceneIdList.Add(stage1.scene);
                    
                    // Each defender hero adds its icon and each nonzero effect id only if it was
                    // not already collected, so ids shared with the attacker side are not added
                    // again.
                    for(int i=0;i<monsterList.Count;i++)
                    {
                        int monsterid=monsterList[i].hero_tid;
                        HeroConfig monsterConfig=mySingleton<MyHeroManager>.Instance.GetHeroConfig(monsterid);
                        if(!iconArray.Contains(monsterConfig.icon))
                        {
                            iconArray.Add(monsterConfig.icon);
                        }
                        
                        string monsterEffStr=monsterConfig.effect_id;
                        if(monsterEffStr!="null")
                        {
                            string[] monsterEffIdRaw=monsterEffStr.Split(",".ToCharArray());
                            for(int w=0;w<monsterEffIdRaw.Length;w++)
                            {
                                int eid=int.Parse(monsterEffIdRaw[w]);
                                if(!effectArray.Contains(eid)&&eid!=0)
                                {
                                    effectArray.Add(eid);
                                }
                            }
                        }
                    }
                    
                    // The scene is entered only inside the Count>0 branch; a successful reply with
                    // no records does nothing at all.
                    mySingleton<MyBattleManager>.Instance.EnterBattleScene(iconArray, effectArray, sceneIdList);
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
