using System;
using System.Collections.Generic;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Shops: each offers shop_goods_count sellable goods (is_sell) at their price in the shop's coin (arena coin,
    /// tower coin); the stock changes at the shop's refresh hours or, for a cost that grows with the day's refreshes, at once.</summary>
    public static class Shop
    {
        static GameConfigCollection Game { get { return Configs.Get<GameConfigCollection>("game"); } }

        static int Money(ShopID id)
        {
            return id == ShopID.Arena ? (int)MoneyType.ArenaCoin : (int)MoneyType.TowerCoin;
        }

        /// <summary>The first of the shop's refresh hours after now (tomorrow's first if none is left today).</summary>
        static int NextRefresh(ShopConfig config)
        {
            DateTime now = GameUtility.GetDateTime(State.Now);
            DateTime next = now.Date.AddDays(1).AddHours(config.refresh_time[0]);
            foreach (int hour in config.refresh_time)
                if (now.Date.AddHours(hour) > now)
                {
                    next = now.Date.AddHours(hour);
                    break;
                }
            return (int)new DateTimeOffset(next).ToUnixTimeSeconds();
        }

        static void Restock(State st, t_goods_shop_info shop, ShopConfig config)
        {
            List<GoodsConfig> sellable = Configs.Get<GoodsConfigCollection>("goods").GoodsConfigList.FindAll(g => g.is_sell != 0 && g.id > 5);
            shop.shop_goods.Clear();
            for (int i = 0; i < st.shop_goods_count && sellable.Count > 0; i++)
            {
                GoodsConfig goods = sellable[st.Random.Next(sellable.Count)];
                int num = goods.type == GoodsType.Equip ? 1 : 1 + st.Random.Next(5);
                shop.shop_goods.Add(new p_shop_goods { shop_goods_id = i + 1, goods_tid = goods.id, num = num, price = Math.Max(1, goods.price) * num, price_type = Money(config.id) });
            }
            shop.refresh_time = NextRefresh(config);
            shop.refresh_cost = config.refresh_cost[Math.Min(shop.refresh_times, config.refresh_cost.Length - 1)];
        }

        static t_goods_shop_info Get(State st, int id)
        {
            ShopConfig config = Game.ShopConfigList.Find(c => (int)c.id == id);
            if (config == null)
                return null;
            st.NewDay();
            t_goods_shop_info shop = st.shops.Find(x => x.shop_id == id);
            if (shop == null)
                st.shops.Add(shop = new t_goods_shop_info { shop_id = id });
            if (shop.refresh_time <= State.Now)
                Restock(st, shop, config);
            shop.refresh_cost = config.refresh_cost[Math.Min(shop.refresh_times, config.refresh_cost.Length - 1)];
            return shop;
        }

        [Handles(PacketType.Goods_ShopInfo)]
        static void Info(Session s, m_goods_shop_info_tos request)
        {
            t_goods_shop_info shop = Get(s.State, request.shop_id);
            m_goods_shop_info_toc reply = new m_goods_shop_info_toc { result = shop != null ? 1 : 0 };
            if (shop != null)
                reply.shop_info.Add(shop);
            s.Reply(PacketType.Goods_ShopInfo, reply);
        }

        /// <summary>Buys a whole slot: pays its price, adds its goods, and the slot is sold out.</summary>
        [Handles(PacketType.Goods_ShopBuy)]
        static void Buy(Session s, m_goods_shop_buy_tos request)
        {
            t_goods_shop_info shop = Get(s.State, request.shop_id);
            p_shop_goods slot = shop == null ? null : shop.shop_goods.Find(g => g.shop_goods_id == request.shop_goods_id && g.goods_tid == request.goods_tid);
            m_goods_shop_change_toc reply = new m_goods_shop_change_toc();
            if (slot == null || slot.num == 0)
                reply.result = 0;
            else if (!s.State.Pay(slot.price_type, slot.price))
                reply.result = slot.price_type == 1 ? 2 : slot.price_type == 2 ? 3 : slot.price_type == 4 ? 11 : 12;
            else
            {
                s.State.Grant(slot.goods_tid, slot.num);
                slot.num = 0;
                s.State.Count(request.shop_id == (int)ShopID.Arena ? "shop" : "shop_tower");
                reply.result = 1;
                reply.player.Add(s.State.player);
            }
            if (shop != null)
                reply.shop_info.Add(shop);
            s.Reply(PacketType.Goods_ShopBuy, reply);
        }

        [Handles(PacketType.Goods_ShopRefresh)]
        static void Refresh(Session s, m_goods_shop_refresh_tos request)
        {
            t_goods_shop_info shop = Get(s.State, request.shop_id);
            ShopConfig config = Game.ShopConfigList.Find(c => (int)c.id == request.shop_id);
            m_goods_shop_change_toc reply = new m_goods_shop_change_toc();
            if (shop == null)
                reply.result = 0;
            else if (!s.State.Pay((int)config.refresh_cost_type, shop.refresh_cost))
                reply.result = config.refresh_cost_type == MoneyType.Gold ? 3 : 2;
            else
            {
                shop.refresh_times++;
                Restock(s.State, shop, config);
                reply.result = 1;
                reply.player.Add(s.State.player);
            }
            if (shop != null)
                reply.shop_info.Add(shop);
            s.Reply(PacketType.Goods_ShopRefresh, reply);
        }
    }
}
