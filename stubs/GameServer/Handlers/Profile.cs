using System;
using System.Collections.Generic;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>The player's own requests: Midas (gold into coin, a daily count by VIP level), buying energy (a daily
    /// count by VIP level), name and avatar, the monthly sign-in (one cell a day, a second award for VIP) and the daily VIP gift.</summary>
    public static class Profile
    {
        static GameConfigCollection Game { get { return Configs.Get<GameConfigCollection>("game"); } }

        static int MidasMax(State st)
        {
            List<int> max = st.midas_max_times;
            return max.Count == 0 ? 0 : max[Math.Min(st.player.vip_level, max.Count - 1)];
        }

        [Handles(PacketType.MidasInfo)]
        static void MidasInfo(Session s)
        {
            s.Reply(PacketType.MidasInfo, new m_player_midas_info_toc { midas_times = s.State.Daily("midas"), midas_max_times = MidasMax(s.State) });
        }

        [Handles(PacketType.MidasClick)]
        static void MidasClick(Session s)
        {
            State st = s.State;
            int times = st.Daily("midas");
            m_player_midas_click_toc reply = new m_player_midas_click_toc { midas_times = times, midas_max_times = MidasMax(st) };
            List<MidasConfig> costs = Game.MidasConfigList;
            MidasConfig cost = costs.Find(c => c.times == Math.Min(times + 1, costs[costs.Count - 1].times));
            int[] coins = Game.MidasCoinConfigList;
            if (times >= reply.midas_max_times)
                reply.result = 6;
            else if (!st.Pay(2, cost.gold))
                reply.result = 3;
            else
            {
                st.Count("midas");
                reply.result = 1;
                reply.midas_times = times + 1;
                reply.multiple = st.Random.Next(5) == 0 ? 2 : 1;
                reply.coin = coins[Math.Min(st.player.level, coins.Length) - 1] * reply.multiple;
                st.player.coin += reply.coin;
                reply.player.Add(st.player);
            }
            s.Reply(PacketType.MidasClick, reply);
        }

        [Handles(PacketType.PlayerEnergyBuy)]
        static void EnergyBuy(Session s)
        {
            State st = s.State;
            st.NewDay();
            st.RegenEnergy();
            VipConfig vip = Game.VipConfigList.Find(v => v.level == st.player.vip_level);
            List<EnergyBuyRule> rules = Game.BuyEnergyCost;
            EnergyBuyRule rule = rules[Math.Min(st.energy_buy_times, rules.Count - 1)];
            m_player_energy_buy_toc reply = new m_player_energy_buy_toc();
            if (st.energy_buy_times >= (vip != null ? vip.buy_power_times : 1))
                reply.result = 6;
            else if (!st.Pay(2, rule.gold))
                reply.result = 3;
            else
            {
                st.energy_buy_times++;
                st.Count("energy");
                st.player.energy += rule.power;
                reply.result = 1;
                reply.player.Add(st.player);
            }
            reply.buy_times = st.energy_buy_times;
            reply.last_refresh_time = st.energy_time;
            s.Reply(PacketType.PlayerEnergyBuy, reply);
        }

        [Handles(PacketType.PlayerChangeName)]
        static void ChangeName(Session s, m_player_change_name_tos request)
        {
            State st = s.State;
            string name = (request.name ?? "").Trim();
            bool rename = !string.IsNullOrEmpty(st.player.name);
            m_player_change_toc reply = new m_player_change_toc();
            if (name.Length == 0 || name == st.player.name)
                reply.result = 0;
            else if (st.names_taken.Contains(name))
                reply.result = 9;
            else if (rename && !st.Pay(2, st.rename_cost))
                reply.result = 3;
            else
            {
                st.player.name = name;
                reply.result = 1;
                reply.player.Add(st.player);
            }
            s.Reply(PacketType.PlayerChangeName, reply);
        }

        /// <summary>An avatar of the basic list, or the icon of an owned hero of 3 stars or more.</summary>
        [Handles(PacketType.PlayerChangeAvatar)]
        static void ChangeAvatar(Session s, m_player_change_avatar_tos request)
        {
            State st = s.State;
            int[] basic = LitJson.JsonMapper.ToObject<int[]>(Game.GameConfigs["role_create_avatar_list"].Replace("\"", ""));
            bool ok = Array.IndexOf(basic, request.avatar) >= 0;
            foreach (p_hero hero in st.heroes)
            {
                HeroConfig config = Configs.Get<HeroConfigCollection>("heroes").HeroConfigList.Find(h => h.id == hero.hero_tid);
                ok |= hero.star >= 3 && config != null && config.icon == request.avatar;
            }
            m_player_change_toc reply = new m_player_change_toc { result = ok ? 1 : 0 };
            if (ok)
            {
                st.player.head = request.avatar;
                reply.player.Add(st.player);
            }
            s.Reply(PacketType.PlayerChangeAvatar, reply);
        }

        static m_player_sign_state_toc SignState(State st)
        {
            int month = GameUtility.GetDateTime(State.Now).Month;
            if (st.sign_month != month)
            {
                st.sign_month = month;
                st.sign_times = 0;
            }
            return new m_player_sign_state_toc
            {
                month = month,
                sign_times = st.sign_times,
                has_sign = st.sign_day == State.Today ? 1 : 0,
                has_got_vip = st.sign_vip_day == State.Today ? 1 : 0,
            };
        }

        [Handles(PacketType.PlayerSignInfo)]
        static void SignInfo(Session s)
        {
            s.Reply(PacketType.PlayerSignInfo, SignState(s.State));
        }

        /// <summary>The first sign of the day takes the next cell; a second one on the same day takes the cell's VIP award.</summary>
        [Handles(PacketType.PlayerSignClick)]
        static void SignClick(Session s)
        {
            State st = s.State;
            m_player_sign_state_toc state = SignState(st);
            int day = state.has_sign == 0 ? state.sign_times + 1 : state.sign_times;
            SignConfig config = Game.SignConfigList.Find(c => c.month == state.month && c.day == day);
            m_player_sign_toc reply = new m_player_sign_toc();
            if (config == null)
                reply.result = 6;
            else if (state.has_sign == 0)
            {
                st.sign_times++;
                st.sign_day = State.Today;
                st.Count("sign");
                st.Grant(config.goods_tid, config.num);
                reply.result = 1;
            }
            else if (config.vip == 0 || state.has_got_vip != 0)
                reply.result = 10;
            else if (config.vip > st.player.vip_level)
                reply.result = 0;
            else
            {
                st.sign_vip_day = State.Today;
                st.Grant(config.goods_tid, config.vip_num);
                reply.result = 1;
            }
            reply.sign_state.Add(SignState(st));
            if (reply.result == 1)
                reply.player.Add(st.player);
            s.Reply(PacketType.PlayerSignClick, reply);
        }
    }
}
