/*
 * Packet handlers for dungeons, treasure-box draws and the tower, each reading its rules from
 * cached config collections and changing the session's State before replying. A dungeon entry
 * records the dungeon, heroes and drops on the State; Finish accepts only that recorded dungeon
 * (or the first-dungeon case) and then clears it, so Enter has to come before Finish. Entry counts
 * live in p_dungeon_state: times keeps growing across rounds and reset counts the rounds bought
 * back, so the entries used this round are times minus reset times the dungeon's allowance. The
 * tower moves between tower_state 1 (fighting) and 2 (won, chest open), and tower_index advances
 * when the chest is taken.
 */
using System;
using System.Collections.Generic;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Dungeons (enter, finish, sweep, reset, chapter chests), the treasure chests (lottery) and the tower.
    /// Rules from the dungeons collection: a win costs the dungeon's power in energy and gives its award in coin, its
    /// team_exp to the player and each hero of the formation, and every drop of its stages; elite and weekday dungeons
    /// allow `times` entries per round, a round is bought back with gold by reset_cost.</summary>
    public static class Adventure
    {
        const int Ok = 1, Fail = 0, NoCoin = 2, NoGold = 3, NoEnergy = 4, NoMaterials = 5, NoTimes = 6, LowLevel = 7, Claimed = 10;

        static DungeonConfigCollection Dungeons { get { return Configs.Get<DungeonConfigCollection>("dungeons"); } }

        static DungeonInfo Dungeon(int id) { return Dungeons.DungeonInfoList.Find(d => d.id == id); }

        static BattleStage Stage(int id) { return Dungeons.BattleStageList.Find(st => st.id == id); }

        static string GameConfig(string key)
        {
            GameConfigCollection game = Configs.Get<GameConfigCollection>("game");
            string value;
            return game.GameConfigs != null && game.GameConfigs.TryGetValue(key, out value) ? value : "";
        }

        /// <summary>Entries used in this round (the times bought back by resets left out).</summary>
        static int TimesUsed(DungeonInfo info, p_dungeon_state state)
        {
            return state.times - state.reset * info.times;
        }

        static bool Passed(State st, int id)
        {
            return id <= 0 || st.dungeons.Exists(d => d.dungeon_id == id && d.star > 0);
        }

        // ---- dungeons ----

        [Handles(PacketType.Dungeon_Enter)]
        static void Enter(Session s, m_dungeon_enter_tos request)
        {
            State st = s.State;
            DungeonInfo info = Dungeon(request.dungeon_id);
            m_dungeon_enter_toc reply = new m_dungeon_enter_toc { dungeon_id = request.dungeon_id, battle_type = request.battle_type };
            p_dungeon_state state = info == null ? null : st.dungeons.Find(d => d.dungeon_id == info.id);
            if (info == null || !Passed(st, info.pre_dungeon) || request.heros.TrueForAll(id => id <= 0) && info.id != FirstDungeon)
                reply.result = Fail;
            else if (st.player.level < info.lv)
                reply.result = LowLevel;
            else if (st.player.energy < info.power)
                reply.result = NoEnergy;
            else if (info.times > 0 && state != null && TimesUsed(info, state) >= info.times)
                reply.result = NoTimes;
            else
            {
                reply.result = Ok;
                st.battle_dungeon = info.id;
                st.battle_heroes = request.heros.FindAll(id => id > 0);
                st.battle_drops = Drops(info);
                reply.drops.AddRange(st.battle_drops);
                SaveFormation(st, request.battle_type, request.heros);
                if (state != null)
                    reply.dungeon_state.Add(state);
                reply.player.Add(st.player);
            }
            s.Reply(PacketType.Dungeon_Enter, reply);
        }

        static List<p_dungeon_drops> Drops(DungeonInfo info)
        {
            List<p_dungeon_drops> drops = new List<p_dungeon_drops>();
            foreach (int stageId in info.stages)
            {
                BattleStage stage = Stage(stageId);
                for (int i = 0; stage != null && stage.drop_ids != null && i < stage.drop_ids.Length; i++)
                    drops.Add(new p_dungeon_drops { goods_tid = stage.drop_ids[i], num = stage.drop_nums[i], stage_id = stageId });
            }
            return drops;
        }

        static int FirstDungeon { get { int id; int.TryParse(GameConfig("first_dungeon"), out id); return id; } }

        static void SaveFormation(State st, int type, List<int> heroes)
        {
            if (heroes.TrueForAll(id => id <= 0))
                return;
            st.formation.RemoveAll(f => f.type == type);
            p_hero_formation formation = new p_hero_formation { type = type };
            formation.heroid.AddRange(heroes);
            st.formation.Add(formation);
        }

        [Handles(PacketType.Dungeon_Finish)]
        static void Finish(Session s, m_dungeon_finish_tos request)
        {
            State st = s.State;
            DungeonInfo info = Dungeon(request.dungeon_id);
            m_dungeon_finish_toc reply = new m_dungeon_finish_toc { battle_result = request.result };
            if (info != null && st.battle_dungeon != info.id && info.id == FirstDungeon && !Passed(st, info.id))
            {
                // a new player's first battle starts from the loading screen, without an entry
                st.battle_dungeon = info.id;
                st.battle_heroes = new List<int>();
                st.battle_drops = Drops(info);
            }
            if (info == null || st.battle_dungeon != request.dungeon_id)
            {
                reply.result = Fail;
                s.Reply(PacketType.Dungeon_Finish, reply);
                return;
            }
            st.battle_dungeon = 0;
            reply.result = Ok;
            if (request.result == 1)
            {
                st.player.energy -= Math.Min(st.player.energy, info.power);
                st.player.coin += info.award;
                st.AdventureExp(info.team_exp);
                reply.team_exp = info.team_exp;
                foreach (p_dungeon_drops drop in st.battle_drops)
                    st.Grant(drop.goods_tid, drop.num);
                foreach (int id in st.battle_heroes)
                {
                    p_hero hero = st.heroes.Find(h => h.id == id);
                    if (hero == null)
                        continue;
                    st.AddHeroExp(hero, info.team_exp);
                    reply.heros.Add(hero);
                }
                p_dungeon_state state = st.DungeonState(info.id);
                state.star = Math.Max(state.star, Math.Max(1, Math.Min(3, request.star)));
                state.last_finish_time = State.Now;
                Use(st, info, state, 1);
                reply.dungeon_state.Add(state);
            }
            reply.player.Add(st.player);
            s.Reply(PacketType.Dungeon_Finish, reply);
        }

        /// <summary>Counts n entries; the difficulties of a weekday chapter share their entries.</summary>
        static void Use(State st, DungeonInfo info, p_dungeon_state state, int n)
        {
            if (info.type != DungeonType.Activity)
            {
                state.times += n;
                return;
            }
            int used = 0;
            foreach (DungeonInfo other in Dungeons.DungeonInfoList)
            {
                p_dungeon_state o = other.type == info.type && other.chapter == info.chapter ? st.dungeons.Find(d => d.dungeon_id == other.id) : null;
                if (o != null)
                    used = Math.Max(used, TimesUsed(other, o));
            }
            state.times = state.reset * info.times + used + n;
        }

        [Handles(PacketType.Dungeon_Farm)]
        static void Farm(Session s, m_dungeon_farm_tos request)
        {
            State st = s.State;
            DungeonInfo info = Dungeon(request.dungeon_id);
            p_dungeon_state state = info == null ? null : st.dungeons.Find(d => d.dungeon_id == info.id);
            int n = request.times, scroll = SweepScroll();
            m_dungeon_farm_toc reply = new m_dungeon_farm_toc();
            if (info == null || state == null || state.star < 3 || n <= 0)
                reply.result = Fail;
            else if (info.times > 0 && TimesUsed(info, state) + n > info.times)
                reply.result = NoTimes;
            else if (st.CountGoods(scroll) < n)
                reply.result = NoMaterials;
            else if (st.player.energy < info.power * n)
                reply.result = NoEnergy;
            else
            {
                reply.result = Ok;
                st.TakeGoodsByType(scroll, n, new List<p_goods_list>());
                st.player.energy -= info.power * n;
                for (int i = 0; i < n; i++)
                {
                    p_dungeon_dungeon_drops one = new p_dungeon_dungeon_drops { exp = info.team_exp, coin = info.award };
                    foreach (int stageId in info.stages)
                    {
                        BattleStage stage = Stage(stageId);
                        for (int k = 0; stage != null && stage.drop_ids != null && k < stage.drop_ids.Length; k++)
                        {
                            one.drops.Add(new p_dungeon_drops { goods_tid = stage.drop_ids[k], num = stage.drop_nums[k], stage_id = stageId });
                            st.Grant(stage.drop_ids[k], stage.drop_nums[k]);
                        }
                    }
                    st.player.coin += info.award;
                    st.AdventureExp(info.team_exp);
                    reply.drops.Add(one);
                }
                state.last_finish_time = State.Now;
                Use(st, info, state, n);
                reply.dungeon_state.Add(state);
                reply.player.Add(st.player);
            }
            s.Reply(PacketType.Dungeon_Farm, reply);
        }

        /// <summary>The sweep scroll: the consumable of subtype 15.</summary>
        static int SweepScroll()
        {
            GoodsConfig scroll = Configs.Get<GoodsConfigCollection>("goods").GoodsConfigList.Find(g => g.type == GoodsType.Consumable && g.subtype == 15);
            return scroll == null ? 0 : scroll.id;
        }

        [Handles(PacketType.Dungeon_Reset)]
        static void Reset(Session s, m_dungeon_reset_tos request)
        {
            State st = s.State;
            DungeonInfo info = Dungeon(request.dungeon_id);
            p_dungeon_state state = info == null ? null : st.dungeons.Find(d => d.dungeon_id == info.id);
            m_dungeon_reset_toc reply = new m_dungeon_reset_toc();
            int cost = info == null || info.reset_cost == null || info.reset_cost.Length == 0 ? 0
                : info.reset_cost[Math.Min(state == null ? 0 : state.reset, info.reset_cost.Length - 1)];
            if (info == null || state == null || info.times <= 0 || TimesUsed(info, state) < info.times)
                reply.result = Fail;
            else if (state.reset >= info.reset)
                reply.result = NoTimes;
            else if (st.player.gold < cost)
                reply.result = NoGold;
            else
            {
                reply.result = Ok;
                st.player.gold -= cost;
                state.reset++;
                state.times = Math.Max(state.times, state.reset * info.times);
                reply.dungeon_state.Add(state);
                reply.player.Add(st.player);
            }
            s.Reply(PacketType.Dungeon_Reset, reply);
        }

        [Handles(PacketType.Dungeon_ChestOpen)]
        static void ChestOpen(Session s, m_dungeon_treasure_open_tos request)
        {
            State st = s.State;
            DungeonChestConfig chest = Dungeons.DungeonChestConfigList.Find(c => c.id == request.treasure_id);
            m_dungeon_treasure_open_toc reply = new m_dungeon_treasure_open_toc { treasure_id = request.treasure_id };
            if (chest == null || !Array.TrueForAll(chest.dungeons, id => st.dungeons.Exists(d => d.dungeon_id == id && d.star >= chest.star)))
                reply.result = Fail;
            else if (st.chests_got.Contains(chest.id))
                reply.result = Claimed;
            else
            {
                reply.result = Ok;
                st.chests_got.Add(chest.id);
                for (int i = 0; i < chest.goods_tid.Length; i++)
                    st.Grant(chest.goods_tid[i], chest.goods_num[i]);
                reply.player.Add(st.player);
            }
            reply.treasure_id_got.AddRange(st.chests_got);
            s.Reply(PacketType.Dungeon_ChestOpen, reply);
        }

        // ---- treasure chests (lottery) ----

        static t_goods_treasurebox_info Box(State st, int id)
        {
            t_goods_treasurebox_info box = st.chests.Find(b => b.box_id == id);
            if (box == null)
            {
                box = new t_goods_treasurebox_info { box_id = id };
                st.chests.Add(box);
            }
            return box;
        }

        [Handles(PacketType.Chest_Info)]
        static void ChestInfo(Session s)
        {
            m_goods_treasurebox_info_toc reply = new m_goods_treasurebox_info_toc();
            foreach (ChestConfig config in Configs.Get<GameConfigCollection>("game").ChestConfigList)
                reply.box_list.Add(Box(s.State, config.id));
            s.Reply(PacketType.Chest_Info, reply);
        }

        /// <summary>A draw: one free draw when the box's free time has come and its free draws are not used up,
        /// otherwise the price for 1 or 10. Each draw gives one goods of the pool (box 1: consumables, fragments and
        /// equips; box 2 also soul stones and hero cards), picked at random.</summary>
        [Handles(PacketType.Chest_Draw)]
        static void ChestDraw(Session s, m_goods_treasurebox_open_tos request)
        {
            State st = s.State;
            ChestConfig config = Configs.Get<GameConfigCollection>("game").ChestConfigList.Find(c => c.id == request.box_id);
            m_goods_treasurebox_open_toc reply = new m_goods_treasurebox_open_toc { box_id = request.box_id, times = request.times };
            if (config == null || request.times != 1 && request.times != 10 || st.player.level < config.level)
            {
                reply.result = Fail;
                s.Reply(PacketType.Chest_Draw, reply);
                return;
            }
            t_goods_treasurebox_info box = Box(st, config.id);
            bool free = request.times == 1 && box.free_now_times < config.times && box.free_next_time <= State.Now;
            int price = request.times == 1 ? config.price_one : config.price_ten;
            bool gold = config.price_type == MoneyType.Gold;
            if (!free && (gold ? st.player.gold : st.player.coin) < price)
                reply.result = gold ? NoGold : NoCoin;
            else
            {
                reply.result = Ok;
                if (free)
                {
                    box.free_now_times++;
                    string[] intervals = GameConfig("chest_free_interval").Split(',');
                    int interval;
                    int.TryParse(intervals[Math.Min(config.id, intervals.Length) - 1], out interval);
                    box.free_next_time = State.Now + interval;
                }
                else if (gold)
                    st.player.gold -= price;
                else
                    st.player.coin -= price;
                box.times += request.times;
                List<GoodsConfig> pool = Configs.Get<GoodsConfigCollection>("goods").GoodsConfigList.FindAll(g =>
                    g.id > 5 && (g.type == GoodsType.Consumable || g.type == GoodsType.Fragments || g.type == GoodsType.Equip
                    || config.id == 2 && (g.type == GoodsType.SoulStones || g.type == GoodsType.HeroCard)));
                for (int i = 0; i < request.times && pool.Count > 0; i++)
                {
                    GoodsConfig goods = pool[st.Random.Next(pool.Count)];
                    int num = goods.type == GoodsType.SoulStones || goods.type == GoodsType.Fragments ? 1 + st.Random.Next(3) : 1;
                    reply.goods_type_list.Add(new p_goods_type_list { goods_tid = goods.id, num = num });
                    st.Grant(goods.id, num);
                }
                reply.box_info.Add(box);
                reply.player_change.Add(st.player);
            }
            s.Reply(PacketType.Chest_Draw, reply);
        }

        // ---- tower ----

        static List<DungeonInfo> Floors { get { return Dungeons.DungeonInfoList.FindAll(d => d.type == DungeonType.Tower); } }

        /// <summary>The team guarding a floor: heroes of the heroes collection in turn, 2 + floor/2 of them (at most 6),
        /// with 40% of their base attributes on the first floor and 15% more a floor; ids 90000 + floor * 10 + place.</summary>
        public static p_tower_team Team(int floor)
        {
            List<HeroConfig> configs = Configs.Get<HeroConfigCollection>("heroes").HeroConfigList;
            p_tower_team team = new p_tower_team { avatar = 1 + floor % 4, nick = "守卫" + floor, level = floor * 5 };
            for (int k = 0; k < Math.Min(6, 2 + floor / 2) && configs.Count > 0; k++)
            {
                HeroConfig c = configs[(floor + k) % configs.Count];
                float f = 0.4f + 0.15f * (floor - 1);
                p_hero h = new p_hero
                {
                    id = 90000 + floor * 10 + k, hero_tid = c.id, level = team.level, star = c.star, color = (int)c.color,
                    hp = (int)(c.hp * f), phy_att = (int)(c.phy_att * f), mag_att = (int)(c.mag_att * f), phy_def = (int)(c.phy_def * f),
                    mag_def = (int)(c.mag_def * f), phy_break = c.phy_break, mag_break = c.mag_break, crit = c.crit, crit_avoid = c.crit_avoid,
                    dodge = c.dodge, hit = c.hit, hp_recover = c.hp_recover, energy_recover = c.energy_recover, att_speed = c.att_speed,
                    speed = c.speed, avatar = c.icon, exp_max = 1
                };
                h.battle_force = h.hp / 10 + h.phy_att + h.mag_att + h.phy_def + h.mag_def;
                foreach (int skill in c.skills)
                    h.skills.Add(new p_hero_skill { skill_id = skill });
                team.hero_list.Add(h);
            }
            return team;
        }

        [Handles(PacketType.Tower_Info)]
        static void TowerInfo(Session s)
        {
            State st = s.State;
            m_tower_info_toc reply = new m_tower_info_toc { result = Ok, stage_index = st.tower_index, stage_state = st.tower_state, reset_times = st.tower_reset_times };
            reply.hero_attr.AddRange(st.tower_heroes);
            reply.enemy_attr.AddRange(st.tower_enemies);
            s.Reply(PacketType.Tower_Info, reply);
        }

        [Handles(PacketType.Tower_TeamInfo)]
        static void TowerTeam(Session s, m_tower_team_info_tos request)
        {
            m_tower_team_info_toc reply = new m_tower_team_info_toc { index = request.index };
            reply.result = request.index >= 1 && request.index <= Floors.Count ? Ok : Fail;
            if (reply.result == Ok)
            {
                reply.team = Team(request.index);
                if (request.index == s.State.tower_index)
                    reply.enemy_attr.AddRange(s.State.tower_enemies);
            }
            s.Reply(PacketType.Tower_TeamInfo, reply);
        }

        [Handles(PacketType.Tower_Enter)]
        static void TowerEnter(Session s, m_tower_enter_tos request)
        {
            State st = s.State;
            List<DungeonInfo> floors = Floors;
            m_tower_enter_toc reply = new m_tower_enter_toc { dungeon_id = request.dungeon_id, battle_type = request.battle_type };
            bool current = st.tower_state == 1 && st.tower_index <= floors.Count && floors[st.tower_index - 1].id == request.dungeon_id;
            bool dead = request.heros.Exists(id => id > 0 && st.tower_heroes.Exists(a => a.id == id && a.hp <= 0));
            if (!current || dead || request.heros.TrueForAll(id => id <= 0))
                reply.result = Fail;
            else
            {
                reply.result = Ok;
                SaveFormation(st, request.battle_type, request.heros);
                reply.team = Team(st.tower_index);
                reply.enemy_attr.AddRange(st.tower_enemies);
            }
            s.Reply(PacketType.Tower_Enter, reply);
        }

        /// <summary>The heroes' and the enemies' hit points are kept; a win opens the floor's chest.</summary>
        [Handles(PacketType.Tower_Battle_Info)]
        static void TowerBattle(Session s, m_tower_battle_info_tos request)
        {
            State st = s.State;
            foreach (p_hero_attr attr in request.hero_attr)
            {
                st.tower_heroes.RemoveAll(a => a.id == attr.id);
                st.tower_heroes.Add(attr);
            }
            st.tower_enemies = request.result == 1 ? new List<p_hero_attr>() : request.enemy_attr;
            if (request.result == 1 && st.tower_state == 1)
                st.tower_state = 2;
            m_tower_battle_info_toc reply = new m_tower_battle_info_toc
            {
                result = Ok, battle_result = request.result, stage_index = st.tower_index, stage_state = st.tower_state, reset_times = st.tower_reset_times
            };
            reply.hero_attr.AddRange(st.tower_heroes);
            reply.enemy_attr.AddRange(st.tower_enemies);
            reply.player.Add(st.player);
            s.Reply(PacketType.Tower_Battle_Info, reply);
        }

        /// <summary>The chest of a won floor: the floor's award in coin and 10 tower coins a floor; then the next floor (past the last one all are passed).</summary>
        [Handles(PacketType.Tower_Open_Chest)]
        static void TowerChest(Session s)
        {
            State st = s.State;
            m_tower_open_chest_toc reply = new m_tower_open_chest_toc();
            if (st.tower_state != 2)
                reply.result = Fail;
            else
            {
                reply.result = Ok;
                DungeonInfo floor = Floors[st.tower_index - 1];
                reply.goods_tid.AddRange(new[] { 1, 3 });
                reply.goods_num.AddRange(new[] { floor.award, 10 * st.tower_index });
                for (int i = 0; i < 2; i++)
                    st.Grant(reply.goods_tid[i], reply.goods_num[i]);
                st.tower_index++;
                st.tower_state = 1;
                reply.player.Add(st.player);
            }
            reply.stage_index = st.tower_index;
            reply.stage_state = st.tower_state;
            s.Reply(PacketType.Tower_Open_Chest, reply);
        }

        [Handles(PacketType.Tower_Reset)]
        static void TowerReset(Session s)
        {
            State st = s.State;
            m_tower_reset_toc reply = new m_tower_reset_toc();
            if (st.tower_reset_times <= 0)
                reply.result = NoTimes;
            else
            {
                reply.result = Ok;
                st.tower_reset_times--;
                st.tower_index = 1;
                st.tower_state = 1;
                st.tower_heroes.Clear();
                st.tower_enemies.Clear();
                reply.player.Add(st.player);
            }
            reply.stage_index = st.tower_index;
            reply.stage_state = st.tower_state;
            reply.reset_times = st.tower_reset_times;
            s.Reply(PacketType.Tower_Reset, reply);
        }
    }
}
