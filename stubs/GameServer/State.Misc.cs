using System;
using System.Collections.Generic;
using proto;

namespace GameServer
{
    /// <summary>What a task or a daily activity counts (the server's own rule): kind and target (an hour goal: from num until that hour).</summary>
    public class Goal
    {
        public int id;
        public string kind;
        public int num;
        public int until;
    }

    /// <summary>A mail that arrives while playing, after seconds from the server's start.</summary>
    public class LaterMail
    {
        public int after;
        public t_mail_one mail;
    }

    /// <summary>A past arena battle: what the record list shows and what its replay needs.</summary>
    public class ArenaRecord
    {
        public p_arena_record info;
        public p_battle_record battle;
    }

    /// <summary>misc's part: tasks, daily activities, sign-in, Midas, shops, charge, names, mails and notices.</summary>
    public partial class State
    {
        public List<Goal> task_goals = new List<Goal>();
        public List<Goal> todo_goals = new List<Goal>();
        public List<int> tasks_done = new List<int>();
        /// <summary>The day (yyyymmdd) of the daily counters, the counters by kind, the activities claimed that day.</summary>
        public int day;
        public Dictionary<string, int> daily = new Dictionary<string, int>();
        public List<int> todo_claimed = new List<int>();
        public List<int> midas_max_times = new List<int>();
        public int sign_month, sign_times, sign_day, sign_vip_day;
        public List<t_goods_shop_info> shops = new List<t_goods_shop_info>();
        public int shop_goods_count;
        public int acc_charge, cont_charge_times, cont_charge_day, first_charge_state, vip_gift_day;
        public Dictionary<int, int> acc_charge_need = new Dictionary<int, int>();
        public List<int> acc_claimed = new List<int>();
        public List<int> cont_claimed = new List<int>();
        public List<t_charge_shop_buy_times> charge_buy_times = new List<t_charge_shop_buy_times>();
        public int rename_cost;
        public List<string> names_taken = new List<string>();
        public List<LaterMail> mails_later = new List<LaterMail>();
        public List<string> gm_notices = new List<string>();
        public int gm_notice_interval;
        public int random_seed = 1;
        /// <summary>The time energy last grew by a point (role_energy_rule minutes a point, up to energy_max).</summary>
        public int energy_time;
        /// <summary>The arena: the other players (seeded), the player's rank (0 = not ranked yet: last), score, wins,
        /// challenges left today, cooldown, resets bought today, defenders, records, the battle under way, the targets' offset.</summary>
        public List<p_arena_player> arena_rivals = new List<p_arena_player>();
        public int arena_rank, arena_score, arena_wins, arena_times = -1, arena_next_time, arena_time_resets, arena_times_resets;
        public int arena_max_times = 5, arena_cooldown = 600, arena_win_score = 10, arena_num, arena_target, arena_seed, arena_offset;
        public List<int> arena_defenders = new List<int>();
        public List<int> arena_attackers = new List<int>();
        public List<ArenaRecord> arena_records = new List<ArenaRecord>();

        Random _random;
        public Random Random { get { return _random ?? (_random = new Random(random_seed)); } }

        public static int Today { get { return Date(Now); } }

        public static int Date(int time)
        {
            DateTime d = GameUtility.GetDateTime(time);
            return d.Year * 10000 + d.Month * 100 + d.Day;
        }

        /// <summary>A new day clears the daily counters, the claimed activities and the energy purchases.</summary>
        public void NewDay()
        {
            if (day == Today)
                return;
            day = Today;
            daily.Clear();
            todo_claimed.Clear();
            energy_buy_times = 0;
            arena_times = arena_max_times;
            arena_time_resets = arena_times_resets = 0;
            foreach (t_goods_shop_info shop in shops)
                shop.refresh_times = 0;
        }

        public int Daily(string kind)
        {
            NewDay();
            int n;
            daily.TryGetValue(kind, out n);
            return n;
        }

        public void Count(string kind)
        {
            daily[kind] = Daily(kind) + 1;
        }

        /// <summary>Energy grows a point every role_energy_rule minutes up to energy_max (as the client's MyEnergyManager counts).</summary>
        public void RegenEnergy()
        {
            GameConfigCollection game = Configs.Get<GameConfigCollection>("game");
            int interval = LitJson.JsonMapper.ToObject<int[]>(game.GameConfigs["role_energy_rule"].Replace("\"", ""))[0] * 60;
            if (energy_time == 0)
                energy_time = Now;
            int add = (Now - energy_time) / interval;
            if (add <= 0)
                return;
            energy_time += add * interval;
            if (player.energy < player.energy_max)
                player.energy = Math.Min(player.energy + add, player.energy_max);
        }

        /// <summary>Pays an amount of a currency (goods tids 1 coin, 2 gold, 3 tower coin, 4 arena coin); false if short.</summary>
        public bool Pay(int money, int amount)
        {
            switch (money)
            {
                case 1: if (player.coin < amount) return false; player.coin -= amount; return true;
                case 2: if (player.gold < amount) return false; player.gold -= amount; return true;
                case 3: if (player.coin_tower < amount) return false; player.coin_tower -= amount; return true;
                case 4: if (player.coin_arena < amount) return false; player.coin_arena -= amount; return true;
            }
            return false;
        }

        /// <summary>Grants an award: currencies, exp, energy and goods (tids 1..5 are currencies and energy; Grant(tid, num) is adventure's).</summary>
        public p_player Grant(int coin, int gold, int exp, int power, IList<int> tids, IList<int> nums)
        {
            player.coin += coin;
            player.gold += gold;
            player.energy += power;
            if (exp > 0)
                MiscExp(exp);
            for (int i = 0; tids != null && i < tids.Count && i < nums.Count; i++)
                Grant(tids[i], nums[i]);
            return player;
        }
    }
}
