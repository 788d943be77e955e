using System;
using System.Collections.Generic;
using proto;

namespace GameServer
{
    /// <summary>Adventure: the dungeon battle under way, the treasure chests (lottery) and the tower.</summary>
    public partial class State
    {
        public List<t_goods_treasurebox_info> chests = new List<t_goods_treasurebox_info>();
        public int battle_dungeon;
        public List<int> battle_heroes = new List<int>();
        public List<p_dungeon_drops> battle_drops = new List<p_dungeon_drops>();
        public int tower_index = 1, tower_state = 1, tower_reset_times;
        public List<p_hero_attr> tower_heroes = new List<p_hero_attr>();
        public List<p_hero_attr> tower_enemies = new List<p_hero_attr>();

        /// <summary>The state of one dungeon, made when first asked for.</summary>
        public p_dungeon_state DungeonState(int id)
        {
            p_dungeon_state state = dungeons.Find(d => d.dungeon_id == id);
            if (state == null)
            {
                state = new p_dungeon_state { dungeon_id = id };
                dungeons.Add(state);
            }
            return state;
        }

        /// <summary>Player experience (until the lead's AddExp exists).</summary>
        public void AdventureExp(int exp) { MiscExp(exp); }

        /// <summary>Goods or, for tids 1..5, coin, gold, tower coin, arena coin, energy.</summary>
        public void Grant(int tid, int num)
        {
            switch (tid)
            {
                case 1: player.coin += num; break;
                case 2: player.gold += num; break;
                case 3: player.coin_tower += num; break;
                case 4: player.coin_arena += num; break;
                case 5: player.energy += num; break;
                default: AddGoods(tid, num); break;
            }
        }
    }
}
