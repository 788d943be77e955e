using System;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Charge: buy counts, cumulative awards (by acc_charge_need), consecutive awards (by days with a charge),
    /// the daily VIP gift (GiftConfig 100 + VIP level), the first-charge gift. Nothing is ever paid here: only Pay, which a
    /// test calls itself, credits a purchase (what the billing SDK's server would report) and pushes 11014.</summary>
    public static class Charge
    {
        static GameConfigCollection Game { get { return Configs.Get<GameConfigCollection>("game"); } }

        public static t_charge_state StateOf(State st)
        {
            t_charge_state state = new t_charge_state { acc_charge = st.acc_charge, cont_charge_times = st.cont_charge_times };
            foreach (ChargeAccConfig c in Game.ChargeAccConfigList)
            {
                int need;
                bool reached = st.acc_charge_need.TryGetValue(c.id, out need) && st.acc_charge >= need;
                state.acc_awards.Add(new t_charge_award_state { id = c.id, state = st.acc_claimed.Contains(c.id) ? 2 : reached ? 1 : 0 });
            }
            foreach (ChargeContConfig c in Game.ChargeContConfigList)
                state.cont_awards.Add(new t_charge_award_state { id = c.id, state = st.cont_claimed.Contains(c.id) ? 2 : c.day <= st.cont_charge_times ? 1 : 0 });
            state.vip_gift = st.player.vip_level == 0 ? 0 : st.vip_gift_day == GameServer.State.Today ? 2 : 1;
            return state;
        }

        [Handles(PacketType.ChargeShopInfo)]
        static void ShopInfo(Session s)
        {
            m_charge_shop_info_toc reply = new m_charge_shop_info_toc();
            reply.buy_times.AddRange(s.State.charge_buy_times);
            s.Reply(PacketType.ChargeShopInfo, reply);
        }

        [Handles(PacketType.ChargeState)]
        static void ChargeState(Session s)
        {
            s.Reply(PacketType.ChargeState, new m_charge_state_toc { state = StateOf(s.State) });
        }

        static void Award(Session s, PacketType type, int id, int state, int[] tids, int[] nums, Action claim)
        {
            m_charge_award_toc reply = new m_charge_award_toc { id = id, result = state == 1 ? 1 : state == 2 ? 10 : 0 };
            if (reply.result == 1)
            {
                claim();
                s.State.Grant(0, 0, 0, 0, tids, nums);
                reply.player.Add(s.State.player);
            }
            reply.state = StateOf(s.State);
            s.Reply(type, reply);
        }

        [Handles(PacketType.ChargeAccAward)]
        static void AccAward(Session s, m_charge_award_tos request)
        {
            ChargeAccConfig c = Game.ChargeAccConfigList.Find(x => x.id == request.id);
            t_charge_award_state st = StateOf(s.State).acc_awards.Find(x => x.id == request.id);
            Award(s, PacketType.ChargeAccAward, request.id, st != null ? st.state : 0, c != null ? c.goods_tid : null, c != null ? c.goods_num : null,
                () => s.State.acc_claimed.Add(request.id));
        }

        [Handles(PacketType.ChargeContAward)]
        static void ContAward(Session s, m_charge_award_tos request)
        {
            ChargeContConfig c = Game.ChargeContConfigList.Find(x => x.id == request.id);
            t_charge_award_state st = StateOf(s.State).cont_awards.Find(x => x.id == request.id);
            Award(s, PacketType.ChargeContAward, request.id, st != null ? st.state : 0, c != null ? c.goods_tid : null, c != null ? c.goods_num : null,
                () => s.State.cont_claimed.Add(request.id));
        }

        [Handles(PacketType.PlayerGetVipGift)]
        static void VipGift(Session s)
        {
            GiftConfig gift = Game.GiftConfigList.Find(g => g.id == 100 + s.State.player.vip_level);
            int state = gift == null ? 0 : StateOf(s.State).vip_gift;
            Award(s, PacketType.PlayerGetVipGift, 0, state, gift != null ? gift.goods_id : null, gift != null ? gift.goods_num : null,
                () => { s.State.vip_gift_day = GameServer.State.Today; s.State.Count("vipgift"); });
        }

        [Handles(PacketType.ChargeFirstState)]
        static void FirstState(Session s)
        {
            s.Reply(PacketType.ChargeFirstState, new m_charge_first_state_toc { state = s.State.first_charge_state });
        }

        [Handles(PacketType.ChargeGetFirstAward)]
        static void FirstAward(Session s)
        {
            State st = s.State;
            m_charge_first_award_toc reply = new m_charge_first_award_toc { result = st.first_charge_state == 1 ? 1 : st.first_charge_state == 2 ? 10 : 0 };
            if (reply.result == 1)
            {
                GiftConfig gift = Game.GiftConfigList.Find(g => g.id == int.Parse(Game.GameConfigs["first_charge_gift_id"]));
                st.Grant(0, 0, 0, 0, gift.goods_id, gift.goods_num);
                st.first_charge_state = 2;
                reply.player.Add(st.player);
            }
            reply.state = st.first_charge_state;
            s.Reply(PacketType.ChargeGetFirstAward, reply);
            if (reply.result == 1)
                Notices.System(s.Host, 2, st.player.name);
        }

        /// <summary>Credits a paid purchase of a product (10 gold a unit of price, doubled on the first buy of a doubled
        /// item; a month card adds its days), as the billing SDK's server would report it. Only tests call this.</summary>
        public static void Pay(ServerHost host, string productId)
        {
            State st = host.State;
            ChargeShopConfig c = Game.ChargeShopConfigList.Find(x => x.product_id == productId);
            t_charge_shop_buy_times times = st.charge_buy_times.Find(x => x.id == c.id);
            if (times == null)
                st.charge_buy_times.Add(times = new t_charge_shop_buy_times { id = c.id });
            int gold = c.price * 10;
            if (c.month_card_day != 0)
                st.player.month_card_end_time = Math.Max(st.player.month_card_end_time, GameServer.State.Now) + c.month_card_day * 86400;
            else
                st.player.gold += c.is_double != 0 && times.times == 0 ? gold * 2 : gold;
            times.times++;
            st.acc_charge += gold;
            if (st.cont_charge_day != GameServer.State.Today)
            {
                st.cont_charge_day = GameServer.State.Today;
                st.cont_charge_times++;
            }
            if (st.first_charge_state == 0)
                st.first_charge_state = 1;
            st.player.vip_exp += gold;
            foreach (VipConfig v in Game.VipConfigList)
                if (st.player.vip_exp >= v.exp && v.level > st.player.vip_level)
                    st.player.vip_level = v.level;
            m_charge_shop_buy_toc reply = new m_charge_shop_buy_toc { result = 1, state = StateOf(st) };
            reply.buy_times.AddRange(st.charge_buy_times);
            reply.player.Add(st.player);
            host.Push(PacketType.ChargeShopBuy, reply);
        }
    }
}
