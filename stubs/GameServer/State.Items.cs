using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using proto;

namespace GameServer
{
    /// <summary>items' part: heroes and goods (fields in State.cs), the rules that derive a hero's values, and the goods helpers.</summary>
    public partial class State
    {
        public static GoodsConfigCollection GoodsConfigs { get { return Configs.Get<GoodsConfigCollection>("goods"); } }
        public static HeroConfigCollection HeroConfigs { get { return Configs.Get<HeroConfigCollection>("heroes"); } }

        public static GoodsConfig GoodsConfig(int tid) { return GoodsConfigs.GoodsConfigList.Find(c => c.id == tid); }
        public static HeroConfig HeroConfig(int tid) { return HeroConfigs.HeroConfigList.Find(c => c.id == tid); }

        /// <summary>The seed holds a hero's id, type, level, star, exp and skills; the rest is derived after each seed file.</summary>
        [OnDeserialized]
        void ItemsLoaded(StreamingContext context)
        {
            foreach (p_hero hero in heroes)
                RefreshHero(hero);
        }

        public p_goods_goods_info Goods(int id) { return goods.Find(g => g.goods_id == id); }
        public p_hero Hero(int id) { return heroes.Find(h => h.id == id); }

        public int CountGoods(int tid)
        {
            int n = 0;
            foreach (p_goods_goods_info g in goods)
                if (g.goods_tid == tid && g.hero_id == 0)
                    n += g.num;
            return n;
        }

        // a goods id is never given twice, as the client keeps a record's type by its id
        int _lastGoodsId;

        /// <summary>Adds goods: equipment and hero cards one record each, the rest stacked up to max_overlap. Returns the new or changed records.</summary>
        public List<p_goods_goods_info> AddGoods(int tid, int num)
        {
            List<p_goods_goods_info> changed = new List<p_goods_goods_info>();
            GoodsConfig config = GoodsConfig(tid);
            int max = config == null || config.max_overlap <= 0 ? 999 : config.max_overlap;
            foreach (p_goods_goods_info g in goods)
            {
                if (num <= 0 || max <= 1)
                    break;
                if (g.goods_tid == tid && g.hero_id == 0 && g.num < max)
                {
                    int add = Math.Min(num, max - g.num);
                    g.num += add;
                    num -= add;
                    changed.Add(g);
                }
            }
            while (num > 0)
            {
                foreach (p_goods_goods_info x in goods)
                    _lastGoodsId = Math.Max(_lastGoodsId, x.goods_id);
                p_goods_goods_info g = new p_goods_goods_info { goods_id = ++_lastGoodsId, goods_tid = tid, num = Math.Min(num, max), star = 1 };
                num -= g.num;
                goods.Add(g);
                changed.Add(g);
            }
            return changed;
        }

        /// <summary>Takes num of one record; the record goes when none is left. Returns what is left.</summary>
        public int TakeGoods(p_goods_goods_info g, int num)
        {
            g.num = Math.Max(0, g.num - num);
            if (g.num == 0)
                goods.Remove(g);
            return g.num;
        }

        /// <summary>Takes num goods of a type from the backpack, across its records; false (nothing taken) if short.</summary>
        public bool TakeGoodsByType(int tid, int num, List<p_goods_list> changes)
        {
            if (CountGoods(tid) < num)
                return false;
            foreach (p_goods_goods_info g in goods.FindAll(x => x.goods_tid == tid && x.hero_id == 0))
            {
                if (num <= 0)
                    break;
                int take = Math.Min(num, g.num);
                num -= take;
                changes.Add(new p_goods_list { goods_id = g.goods_id, num = TakeGoods(g, take) });
            }
            return true;
        }

        public static HeroGrowthConfig Growth(HeroColor color, int level)
        {
            return HeroConfigs.HeroGrowthConfigList.Find(g => g.color == color && g.lv == level);
        }

        public int HeroLevelCap { get { return Math.Max(1, player.hero_level); } }

        public p_hero NewHero(int tid)
        {
            int id = 101;
            foreach (p_hero h in heroes)
                id = Math.Max(id, h.id + 1);
            p_hero hero = new p_hero { id = id, hero_tid = tid, level = 1, star = HeroConfig(tid).star };
            heroes.Add(hero);
            return RefreshHero(hero);
        }

        /// <summary>Adds experience; a level takes its growth row's exp, up to the hero level cap (exp stops at the cap's exp_max).</summary>
        public void AddHeroExp(p_hero hero, int exp)
        {
            HeroConfig config = HeroConfig(hero.hero_tid);
            hero.exp += exp;
            HeroGrowthConfig growth;
            while ((growth = Growth(config.color, hero.level)) != null && hero.exp >= growth.exp && hero.level < HeroLevelCap && Growth(config.color, hero.level + 1) != null)
            {
                hero.exp -= growth.exp;
                hero.level++;
            }
            growth = Growth(config.color, hero.level);
            if (growth != null && hero.exp > growth.exp)
                hero.exp = growth.exp;
            RefreshHero(hero);
        }

        /// <summary>The final attributes of an equipment (as the client's GoodsNode): base and strengthened values by the star's multiple.</summary>
        public static AttributePairs EquipAttrs(p_goods_goods_info g)
        {
            GoodsConfig config = GoodsConfig(g.goods_tid);
            AttributePairs final = new AttributePairs();
            if (config == null || config.attr_type == null)
                return final;
            GoodsUpgradeConfig upgrade = GoodsConfigs.GoodsUpgradeConfigList.Find(u => u.color == config.color && u.star == g.star);
            int multiple = upgrade != null ? upgrade.multiple : 1000;
            final.attr_type = config.attr_type.ToArray();
            final.attr_value = config.attr_value.ToArray();
            final.Multiple(multiple, 3, 1);
            StrengthenNode node = GoodsConfigs.StrengthenConfigList.Find(n => n.subtype == config.subtype && n.color == config.color && n.level == g.stren);
            if (node != null)
            {
                AttributePairs stren = new AttributePairs { attr_type = config.attr_type.ToArray(), attr_value = new int[config.attr_value.Count] };
                for (int i = 0; i < stren.attr_value.Length; i++)
                    if (config.attr_value[i] > 0)
                        stren.attr_value[i] = Math.Max(1, (int)((long)config.attr_value[i] * node.rate / 1000));
                stren.Multiple(multiple, 3, 1);
                final.Add(stren);
            }
            return final;
        }

        /// <summary>
        /// Derives a hero's values: attributes = (config + level growth) x (100 + 10 per star above 1)% + its equipment's attributes;
        /// battle force = hp/10 + the other attributes; exp_max = the growth row's exp; six equipment slots (subtype 10+i);
        /// skill slot k (k >= 1) is learned once the player's and the hero's levels reach its unlock row.
        /// </summary>
        public p_hero RefreshHero(p_hero hero)
        {
            HeroConfig c = HeroConfig(hero.hero_tid);
            if (c == null)
                return hero;
            HeroGrowthConfig growth = Growth(c.color, hero.level) ?? new HeroGrowthConfig();
            int star = Math.Max(1, hero.star);
            Func<int, int> f = v => v * (100 + 10 * (star - 1)) / 100;
            hero.name = c.name;
            hero.avatar = c.icon;
            hero.color = (int)c.color;
            hero.row = c.row;
            hero.seq = c.seq;
            hero.exp_max = growth.exp;
            hero.hp = f(c.hp + growth.hp);
            hero.phy_att = c.phy_att > 0 ? f(c.phy_att + growth.att) : 0;
            hero.mag_att = c.mag_att > 0 ? f(c.mag_att + growth.att) : 0;
            hero.phy_def = f(c.phy_def);
            hero.mag_def = f(c.mag_def);
            hero.phy_break = f(c.phy_break);
            hero.mag_break = f(c.mag_break);
            hero.crit = f(c.crit);
            hero.crit_avoid = f(c.crit_avoid);
            hero.dodge = f(c.dodge);
            hero.hit = f(c.hit);
            hero.hp_recover = f(c.hp_recover);
            hero.energy_recover = c.energy_recover;
            hero.att_speed = c.att_speed;
            hero.speed = c.speed;

            hero.equips.Clear();
            for (int i = 0; i < 6; i++)
                hero.equips.Add(new p_hero_equip());
            AttributePairs sum = new AttributePairs();
            foreach (p_goods_goods_info g in goods)
            {
                GoodsConfig gc = g.hero_id == hero.id ? GoodsConfig(g.goods_tid) : null;
                if (gc == null || gc.subtype < 10 || gc.subtype > 15)
                    continue;
                hero.equips[gc.subtype - 10] = new p_hero_equip { id = g.goods_id, tid = g.goods_tid };
                sum.Add(EquipAttrs(g));
            }
            for (int i = 0; i < sum.attr_type.Length; i++)
                AddAttr(hero, sum.attr_type[i], sum.attr_value[i]);
            hero.battle_force = hero.hp / 10 + hero.phy_att + hero.mag_att + hero.phy_def + hero.mag_def + hero.phy_break + hero.mag_break
                + hero.crit + hero.crit_avoid + hero.dodge + hero.hit;

            SkillConfigCollection skills = Configs.Get<SkillConfigCollection>("skills");
            List<p_hero_skill> old = hero.skills;
            hero.skills = new List<p_hero_skill>();
            for (int k = 0; k < c.skills.Length; k++)
            {
                SkillUnlockConfig unlock = skills.SkillUnlockConfigList == null ? null : skills.SkillUnlockConfigList.Find(u => u.slot == k);
                bool learned = k == 0 || unlock == null || (player.level >= unlock.player_lv && hero.level >= unlock.hero_lv);
                int current = k < old.Count ? old[k].skill_id : 0;
                hero.skills.Add(new p_hero_skill { skill_id = learned ? (current > 0 ? current : c.skills[k]) : 0 });
            }
            return hero;
        }

        static void AddAttr(p_hero h, int type, int value)
        {
            switch (type)
            {
                case 1: h.hp += value; break;
                case 2: h.phy_att += value; break;
                case 3: h.mag_att += value; break;
                case 4: h.phy_def += value; break;
                case 5: h.mag_def += value; break;
                case 6: h.phy_break += value; break;
                case 7: h.mag_break += value; break;
                case 8: h.crit += value; break;
                case 9: h.crit_avoid += value; break;
                case 10: h.dodge += value; break;
                case 11: h.hit += value; break;
                case 12: h.hp_recover += value; break;
                case 13: h.energy_recover += value; break;
            }
        }
    }
}
