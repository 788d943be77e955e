using System;
using System.Collections.Generic;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Heroes, goods and the blacksmith. Results: 1 ok, 0 failed (a request naming what the player has not),
    /// 2 coin, 3 gold, 5 materials, 7 level (system.json SystemErrorList).</summary>
    static class Items
    {
        static List<p_player> Player(State st) { return new List<p_player> { st.player }; }

        [Handles(PacketType.HeroEquipOn)]
        static void EquipOn(Session s, m_hero_equip_tos q)
        {
            State st = s.State;
            p_hero hero = st.Hero(q.hero_id);
            p_goods_goods_info g = st.Goods(q.goods_id);
            GoodsConfig c = g == null ? null : State.GoodsConfig(g.goods_tid);
            m_hero_equip_toc r = new m_hero_equip_toc();
            if (hero == null || c == null || c.type != GoodsType.Equip || c.subtype < 10 || c.subtype > 15 || (g.hero_id != 0 && g.hero_id != hero.id))
            {
                s.Reply(PacketType.HeroEquipOn, r);
                return;
            }
            p_goods_goods_info old = st.Goods(hero.equips[c.subtype - 10].id);
            if (old != null && old != g)
            {
                old.hero_id = 0;
                r.equip_change.Add(old);
            }
            g.hero_id = hero.id;
            r.equip_change.Add(g);
            r.hero_new.Add(st.RefreshHero(hero));
            r.result = 1;
            s.Reply(PacketType.HeroEquipOn, r);
        }

        [Handles(PacketType.HeroEquipOff)]
        static void EquipOff(Session s, m_hero_unequip_tos q)
        {
            State st = s.State;
            p_hero hero = st.Hero(q.hero_id);
            p_goods_goods_info g = st.Goods(q.goods_id);
            m_hero_unequip_toc r = new m_hero_unequip_toc();
            if (hero != null && g != null && g.hero_id == hero.id)
            {
                g.hero_id = 0;
                r.equip_change.Add(g);
                r.hero_new.Add(st.RefreshHero(hero));
                r.result = 1;
            }
            s.Reply(PacketType.HeroEquipOff, r);
        }

        /// <summary>Star-up: the hero's materials[star] soul stones and its star's HeroStarUpgradeConfig price.</summary>
        [Handles(PacketType.HeroUpgradeStar)]
        static void UpgradeStar(Session s, m_hero_upgrade_star_tos q)
        {
            State st = s.State;
            p_hero hero = st.Hero(q.hero_id);
            m_hero_upgrade_star_toc r = new m_hero_upgrade_star_toc();
            HeroConfig c = hero == null ? null : State.HeroConfig(hero.hero_tid);
            HeroStarUpgradeConfig price = hero == null ? null : State.HeroConfigs.HeroStarUpgradeConfigList.Find(x => x.star == hero.star);
            if (c == null || hero.star >= c.materials.Length || price == null)
                r.result = 0;
            else if (st.CountGoods(c.star_goods) < c.materials[hero.star])
                r.result = 5;
            else if (!st.Pay((int)price.type, price.value))
                r.result = price.type == MoneyType.Gold ? 3 : 2;
            else
            {
                st.TakeGoodsByType(c.star_goods, c.materials[hero.star], r.goods_change);
                hero.star++;
                r.hero_change.Add(st.RefreshHero(hero));
                r.player_change.AddRange(Player(st));
                r.result = 1;
            }
            s.Reply(PacketType.HeroUpgradeStar, r);
        }

        /// <summary>A hero card gives its hero, or when the hero is owned, the stones of its summoning (materials[star-1]).</summary>
        [Handles(PacketType.HeroUseCard)]
        static void UseCard(Session s, m_hero_use_card_tos q)
        {
            State st = s.State;
            // a card just drawn from a chest is sent without its goods id
            p_goods_goods_info g = q.goods_id != 0 ? st.Goods(q.goods_id) : st.goods.Find(x => x.goods_tid == q.goods_tid && x.hero_id == 0 && x.num > 0);
            GoodsConfig c = g == null ? null : State.GoodsConfig(g.goods_tid);
            m_hero_use_card_toc r = new m_hero_use_card_toc { goods_id = q.goods_id, card_goods_tid = q.goods_tid };
            HeroConfig hc = c == null || c.type != GoodsType.HeroCard ? null : State.HeroConfig(c.other_data);
            if (hc != null)
            {
                st.TakeGoods(g, 1);
                if (st.heroes.Exists(h => h.hero_tid == hc.id))
                {
                    r.goods_tid = hc.star_goods;
                    r.goods_num = hc.materials[hc.star - 1];
                    st.AddGoods(r.goods_tid, r.goods_num);
                }
                else
                    r.hero_change.Add(st.NewHero(hc.id));
                r.result = 1;
            }
            s.Reply(PacketType.HeroUseCard, r);
        }

        /// <summary>A skill goes to its next level for one skill point and the next level's coin, when the hero's level reaches its player_lv.</summary>
        [Handles(PacketType.HeroUpgradeSkill)]
        static void UpgradeSkill(Session s, m_hero_upgrade_skill_tos q)
        {
            State st = s.State;
            p_hero hero = st.Hero(q.hero_id);
            p_hero_skill skill = hero == null ? null : hero.skills.Find(x => x.skill_id == q.skill_id && x.skill_id > 0);
            SkillConfigCollection skills = Configs.Get<SkillConfigCollection>("skills");
            SkillLvConfigInfo now = skill == null ? null : skills.SkillLvConfigList.Find(x => x.id == skill.skill_id);
            SkillLvConfigInfo next = now == null || now.next_id == 0 ? null : skills.SkillLvConfigList.Find(x => x.id == now.next_id);
            m_hero_upgrade_skill_toc r = new m_hero_upgrade_skill_toc();
            RegainSkillPoints(st);
            if (next == null || st.player.skill_point <= 0)
                r.result = 0;
            else if (next.player_lv > hero.level)
                r.result = 7;
            else if (!st.Pay(1, next.coin))
                r.result = 2;
            else
            {
                st.player.skill_point--;
                skill.skill_id = next.id;
                r.hero_change.Add(st.RefreshHero(hero));
                r.player_change.AddRange(Player(st));
                r.result = 1;
            }
            s.Reply(PacketType.HeroUpgradeSkill, r);
        }

        static int GameInt(string key, int value)
        {
            GameConfigCollection game = Configs.Get<GameConfigCollection>("game");
            string text;
            int n;
            return game.GameConfigs != null && game.GameConfigs.TryGetValue(key, out text) && int.TryParse(text, out n) ? n : value;
        }

        static int SkillPointMax { get { return GameInt("skill_point_max", 10); } }

        /// <summary>Skill points come back one per skill_point_interval seconds up to the most (as the client counts them).</summary>
        static void RegainSkillPoints(State st)
        {
            int interval = GameInt("skill_point_interval", 300), max = SkillPointMax;
            p_player p = st.player;
            if (p.skill_point >= max)
                p.skill_point_last_time = State.Now;
            else if (State.Now - p.skill_point_last_time >= interval)
            {
                int points = (State.Now - p.skill_point_last_time) / interval;
                p.skill_point = Math.Min(max, p.skill_point + points);
                p.skill_point_last_time = p.skill_point >= max ? State.Now : p.skill_point_last_time + points * interval;
            }
        }

        /// <summary>Skill points: as the box says, 10 gold fill them up to the most (skill_point_max).</summary>
        [Handles(PacketType.HeroBuySkillPoint)]
        static void BuySkillPoint(Session s)
        {
            State st = s.State;
            m_hero_buy_skill_point_toc r = new m_hero_buy_skill_point_toc();
            RegainSkillPoints(st);
            if (st.player.skill_point >= SkillPointMax)
                r.result = 0;
            else if (!st.Pay(2, 10))
                r.result = 3;
            else
            {
                st.player.skill_point = SkillPointMax;
                st.player.skill_point_last_time = State.Now;
                r.player_change.AddRange(Player(st));
                r.result = 1;
            }
            s.Reply(PacketType.HeroBuySkillPoint, r);
        }

        /// <summary>Consumables: sub-type 11 gives its exp to the hero named, sub-type 10 gives other_data coin each.</summary>
        [Handles(PacketType.Goods_UseConsumables)]
        static void Use(Session s, m_goods_use_tos q)
        {
            State st = s.State;
            m_goods_use_toc r = new m_goods_use_toc { result = 1 };
            foreach (t_goods_use_one one in q.goods_list)
            {
                p_goods_goods_info g = st.Goods(one.goods_id);
                GoodsConfig c = g == null ? null : State.GoodsConfig(g.goods_tid);
                p_hero hero = st.Hero(one.hero_id);
                bool ok = c != null && c.type == GoodsType.Consumable && one.num > 0 && g.num >= one.num
                    && ((c.subtype == 11 && hero != null) || c.subtype == 10);
                if (!ok)
                {
                    r.result = g != null && g.num < one.num ? 5 : 0;
                    continue;
                }
                if (c.subtype == 11)
                {
                    st.AddHeroExp(hero, c.exp * one.num);
                    r.hero_change.RemoveAll(h => h.id == hero.id);
                    r.hero_change.Add(hero);
                }
                else
                    st.player.coin += c.other_data * one.num;
                r.goods_change.RemoveAll(x => x.goods_id == g.goods_id);
                r.goods_change.Add(new p_goods_list { goods_id = g.goods_id, num = st.TakeGoods(g, one.num) });
            }
            r.player_change.AddRange(Player(st));
            s.Reply(PacketType.Goods_UseConsumables, r);
        }

        [Handles(PacketType.Goods_ShopSell)]
        static void Sell(Session s, m_goods_shop_sell_tos q)
        {
            State st = s.State;
            p_goods_goods_info g = st.Goods(q.goods_id);
            GoodsConfig c = g == null ? null : State.GoodsConfig(g.goods_tid);
            m_goods_shop_sell_toc r = new m_goods_shop_sell_toc();
            if (c == null || c.is_sell == 0 || g.hero_id != 0 || q.num <= 0)
                r.result = 0;
            else if (g.num < q.num)
                r.result = 5;
            else
            {
                st.player.coin += c.price * q.num;
                r.goods_change.Add(new p_goods_list { goods_id = g.goods_id, num = st.TakeGoods(g, q.num) });
                r.player_change.AddRange(Player(st));
                r.result = 1;
            }
            s.Reply(PacketType.Goods_ShopSell, r);
        }

        /// <summary>Compose: material_num of each material and the coin, times over; the product goes to the backpack.</summary>
        [Handles(PacketType.Goods_Compose)]
        static void Compose(Session s, m_goods_compose_tos q)
        {
            State st = s.State;
            ComposeConfig c = State.GoodsConfigs.ComposeConfigList.Find(x => x.compose_id == q.compose_id);
            int times = Math.Max(1, q.times);
            m_goods_compose_toc r = new m_goods_compose_toc { compose_id = q.compose_id };
            if (c == null)
                r.result = 0;
            else
            {
                r.result = 1;
                for (int i = 0; i < c.material_id.Length && r.result == 1; i++)
                    if (c.material_id[i] != 0 && st.CountGoods(c.material_id[i]) < c.material_num[i] * times)
                        r.result = 5;
                if (r.result == 1 && !st.Pay(1, c.coin * times))
                    r.result = 2;
            }
            if (r.result == 1)
            {
                List<p_goods_list> changes = new List<p_goods_list>();
                for (int i = 0; i < c.material_id.Length; i++)
                    if (c.material_id[i] != 0)
                        st.TakeGoodsByType(c.material_id[i], c.material_num[i] * times, changes);
                List<p_goods_goods_info> made = st.AddGoods(c.goods_tid, times);
                r.goods_id = made[made.Count - 1].goods_id;
                r.player_change.AddRange(Player(st));
            }
            s.Reply(PacketType.Goods_Compose, r);
        }

        /// <summary>Strengthen to the level asked, at most the player's level: each level's StrengthenNode coin; stops at the last level paid for.</summary>
        [Handles(PacketType.Goods_Strengthen)]
        static void Strengthen(Session s, m_goods_strengthen_tos q)
        {
            State st = s.State;
            p_goods_goods_info g = st.Goods(q.goods_id);
            GoodsConfig c = g == null ? null : State.GoodsConfig(g.goods_tid);
            m_goods_strengthen_toc r = new m_goods_strengthen_toc { goods_id = q.goods_id };
            int target = Math.Min(q.level, st.player.level);
            if (c == null || c.type != GoodsType.Equip || q.level <= g.stren)
                r.result = 0;
            else if (target <= g.stren)
                r.result = 7;
            else
            {
                int from = g.stren;
                StrengthenNode node;
                while (g.stren < target && (node = State.GoodsConfigs.StrengthenConfigList.Find(n => n.subtype == c.subtype && n.color == c.color && n.level == g.stren + 1)) != null)
                {
                    if (!st.Pay(1, node.coin))
                        break;
                    g.stren++;
                }
                r.result = g.stren > from ? 1 : State.GoodsConfigs.StrengthenConfigList.Exists(n => n.subtype == c.subtype && n.color == c.color && n.level == g.stren + 1) ? 2 : 0;
                r.stren = g.stren;
            }
            if (r.result == 1)
            {
                p_hero hero = st.Hero(g.hero_id);
                if (hero != null)
                    r.hero_change.Add(st.RefreshHero(hero));
                r.player.AddRange(Player(st));
            }
            s.Reply(PacketType.Goods_Strengthen, r);
        }

        /// <summary>
        /// Equipment star-up: each material gives its exp (an equipment: its star's GoodsUpgradeConfig num plus its own exp;
        /// anything else: its config's exp) per piece; each star reached takes its num of exp and its consume_value of coin.
        /// </summary>
        [Handles(PacketType.Goods_Upgrade)]
        static void Upgrade(Session s, m_goods_upgrade_star_tos q)
        {
            State st = s.State;
            p_goods_goods_info g = st.Goods(q.goods_id);
            GoodsConfig c = g == null ? null : State.GoodsConfig(g.goods_tid);
            m_goods_upgrade_star_toc r = new m_goods_upgrade_star_toc { goods_id = q.goods_id };
            int exp = 0;
            bool valid = c != null && c.type == GoodsType.Equip && q.goods_list.Count > 0;
            foreach (p_goods_list m in q.goods_list)
            {
                p_goods_goods_info mg = st.Goods(m.goods_id);
                GoodsConfig mc = mg == null ? null : State.GoodsConfig(mg.goods_tid);
                if (mc == null || mg == g || mg.hero_id != 0 || m.num <= 0 || mg.num < m.num)
                {
                    valid = false;
                    break;
                }
                exp += (mc.type == GoodsType.Equip ? UpgradeNum(mc.color, mg.star) + mg.exp : mc.exp) * m.num;
            }
            int star = valid ? g.star : 0, left = g == null ? 0 : g.exp + exp, cost = 0;
            GoodsUpgradeConfig next;
            while (valid && (next = State.GoodsConfigs.GoodsUpgradeConfigList.Find(u => u.color == c.color && u.star == star + 1)) != null && left >= next.num)
            {
                left -= next.num;
                cost += next.consume_value;
                star++;
            }
            if (!valid)
                r.result = 0;
            else if (!st.Pay(1, cost))
                r.result = 2;
            else
            {
                foreach (p_goods_list m in q.goods_list)
                    r.goods_change.Add(new p_goods_list { goods_id = m.goods_id, num = st.TakeGoods(st.Goods(m.goods_id), m.num) });
                g.star = star;
                g.exp = left;
                r.star = star;
                r.exp = left;
                p_hero hero = st.Hero(g.hero_id);
                if (hero != null)
                    r.hero_change.Add(st.RefreshHero(hero));
                r.player.AddRange(Player(st));
                r.result = 1;
            }
            s.Reply(PacketType.Goods_Upgrade, r);
        }

        static int UpgradeNum(GoodsColor color, int star)
        {
            GoodsUpgradeConfig u = State.GoodsConfigs.GoodsUpgradeConfigList.Find(x => x.color == color && x.star == star);
            return u == null ? 0 : u.num;
        }
    }
}
