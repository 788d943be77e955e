/*
 * Tests the hero, goods and blacksmith screens end to end: they change the in-process server's
 * state, let the client fetch it again, tap through the screens by object path, and check both
 * sides. The constructor enters the town, ends tutorials, closes screens and saves the server's
 * player, heroes and goods as JSON. Dispose writes that snapshot back to the server and the
 * client, so each test starts from the same data. Every change to the server state is made under
 * SState.Lock. Sync must follow any change to heroes or goods, and SetPlayer writes the client's
 * PlayerInfo directly because Sync does not fetch the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using proto;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using SState = GameServer.State;
using static Screens;

/// <summary>Heroes, goods and the blacksmith (issues 7, 8, 9): each job from the town's menu or building, on the shipped data.</summary>
public class ItemsTests : IDisposable
{
    /// <summary>
    /// Read on each use, so it always refers to the state of the current server host, even after
    /// Game.RestartServer has replaced it.
    /// </summary>
    static SState St { get { return Game.Server.State; } }
    static MyHeroManager Heroes { get { return mySingleton<MyHeroManager>.Instance; } }
    static MyGoodsManager Goods { get { return mySingleton<MyGoodsManager>.Instance; } }
    static PlayerInfo Me { get { return mySingleton<PlayerInfo>.Instance; } }

    /// <summary>
    /// JSON array of the server's player, heroes and goods, taken once per test in the constructor
    /// and read back in Dispose.
    /// </summary>
    readonly string _saved;

    public ItemsTests()
    {
        Game.EnterTown();
        Game.EndTutorials();
        CloseAll();
        lock (SState.Lock)
        {
            // hero cards drawn from chests by other tests would show their reveal at each goods list
            St.goods.RemoveAll(g => Goods.GetGoodsConfig(g.goods_tid).type == GoodsType.HeroCard);
            // The snapshot is taken after the hero cards are removed, so Dispose never puts them
            // back.
            _saved = JsonConvert.SerializeObject(new object[] { St.player, St.heroes, St.goods });
        }
    }

    /// <summary>Closes what the test opened and gives the player back the state it had (money, level, heroes, goods).</summary>
    public void Dispose()
    {
        Game.EndTutorials();
        CloseAll();
        // The saved array keeps the constructor's order: player at 0, heroes at 1, goods at 2.
        JArray saved = JArray.Parse(_saved);
        lock (SState.Lock)
        {
            St.player = saved[0].ToObject<p_player>();
            St.heroes = saved[1].ToObject<List<p_hero>>();
            St.goods = saved[2].ToObject<List<p_goods_goods_info>>();
        }
        // The client's player is set by hand here because Sync only asks for heroes and goods
        // again.
        Me.SetData(saved[0].ToObject<p_player>());
        Sync();
    }

    /// <summary>Closes every open screen as its close button would, top first.</summary>
    static void CloseAll()
    {
        Game.CloseScreens();
        // The main menu is folded as well, so Open has to tap it open again before it can reach a
        // MainMenu/ button.
        mySingleton<MyUIManager>.Instance.UI_MainMenu.Show = false;
        Player.Wait(0.3f);
    }

    // ---- driving the screens ----

    static void Ok(string expected = null)
    {
        // Waits for the message box, optionally checks its content text against the expected
        // string, then taps OK.
        Assert.True(Game.Until(() => Shown("MessageBox/ButtonOK")), "the message box shows");
        if (expected != null)
            Assert.Equal(expected, Text("MessageBox/Content"));
        Tap("MessageBox/ButtonOK");
    }

    /// <summary>
    /// Cast throws if the grid holds an item of another type, so each caller has to name the grid's
    /// real item type.
    /// </summary>
    static IEnumerable<T> Items<T>(GridLayout grid) where T : UIGridItem { return grid.Items.Cast<T>(); }

    // ---- the server's state and the client's copy ----

    static p_goods_goods_info Free(int tid, int atLeast = 1)
    {
        // Tops the count of tid up to atLeast (a count of 2 with atLeast 5 adds 3), then returns
        // the first entry with hero_id 0, meaning one not worn by a hero.
        lock (SState.Lock)
            if (St.CountGoods(tid) < atLeast)
                St.AddGoods(tid, atLeast - St.CountGoods(tid));
        return St.goods.First(g => g.goods_tid == tid && g.hero_id == 0);
    }

    /// <summary>
    /// Replaces every entry of tid with a fresh stack of num. A num of zero leaves none.
    /// </summary>
    static void SetStones(int tid, int num)
    {
        lock (SState.Lock)
        {
            St.goods.RemoveAll(g => g.goods_tid == tid);
            if (num > 0)
                St.AddGoods(tid, num);
        }
    }

    /// <summary>
    /// True only when the client holds as many goods entries as the server and every server good
    /// and hero matches its client copy by id. Goods must match in count, wearer, strengthen and
    /// star; heroes must match in level, exp and star.
    /// </summary>
    static bool InSync()
    {
        int n = 0;
        Goods.ForEach(g => n++);
        lock (SState.Lock)
            return n == St.goods.Count
                && St.goods.All(g => { GoodsNode c = Goods.Get(g.goods_id); return c != null && c.Number == g.num && c.HeroID == g.hero_id && c.Strengthen == g.stren && c.Star == g.star; })
                && St.heroes.All(h => { HeroInfo c = Heroes.getHeroInfo(h.id); return c != null && c.heroData.level == h.level && c.heroData.exp == h.exp && c.heroData.star == h.star; });
    }

    /// <summary>
    /// Counts the stars whose OnState object is active in the hierarchy.
    /// </summary>
    static int LitStars(UIStars stars)
    {
        return stars.GetComponentsInChildren<UIStarItem>().Count(star => star.OnState.gameObject.activeInHierarchy);
    }

    /// <summary>After the test changed the server's state: the client asks for its heroes and goods again.</summary>
    static void Sync()
    {
        // Runs the state's RefreshHero on each hero before the client asks, so the replies carry
        // the refreshed heroes. It then waits for the net buffer to empty and for InSync, plus two
        // frames for the screens.
        lock (SState.Lock)
            foreach (p_hero h in St.heroes)
                St.RefreshHero(h);
        MyNetManager.Instance.heroController.GetHeroList();
        MyNetManager.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
        Assert.True(Game.Until(() => MyNetManager.Instance.BufferIsEmpty && InSync()), "the client has the server's heroes and goods");
        Player.Frames(2);
    }

    /// <summary>
    /// Writes level, hero level, vip and coin to both the server and the client, then asks the
    /// feature manager to update its features for the new values.
    /// </summary>
    static void SetPlayer(int level, int vip, int coin = 100000)
    {
        lock (SState.Lock)
        {
            St.player.level = St.player.hero_level = Me.level = Me.hero_level = level;
            St.player.vip_level = Me.vip_level = vip;
            St.player.coin = Me.coin = coin;
        }
        mySingleton<MyFeatureManager>.Instance.UpdateFeatures();
    }

    /// <summary>The hero list that the goods detail's use button opened, at the given hero.</summary>
    static UIConsumeableHeroListItem HeroToUseOn(int heroId)
    {
        UIConsumeableHeroListItem item = null;
        // Waits for the consumable hero list to exist and for the hero's row to be active. The
        // short wait afterwards lets the list settle before taps.
        Assert.True(Game.Until(() => UIConsumableHerolist.Instance != null
            && (item = Items<UIConsumeableHeroListItem>(UIConsumableHerolist.Instance.Content).FirstOrDefault(i => i.Hero.id == heroId)) != null
            && item.gameObject.activeInHierarchy), "the hero list opens");
        Player.Wait(0.3f);
        return item;
    }

    /// <summary>
    /// Looks up the owned hero by config id. First throws if no hero of that id is owned.
    /// </summary>
    static HeroInfo Hero(int tid) { return Heroes.HeroMap.Values.First(h => h.heroConfig.id == tid); }

    static UIHeroDetails OpenDetails(int tid)
    {
        UIHeroes list = Open<UIHeroes>("MainMenu/ui_Heroes");
        Assert.True(Game.Until(() => list.Collected.Items.Count > 0));
        // Taps the owned hero of that config id (its heroData is set) in the Collected grid.
        Tap(Items<UIHeroListItem>(list.Collected).First(i => i.HeroInfo.heroConfig.id == tid && i.HeroInfo.heroData != null).UIItem);
        UIHeroDetails details = null;
        Assert.True(Game.Until(() => (details = UIHeroDetails.Instance) != null && details.IsActived), "the details open");
        Player.Wait(0.4f);
        return details;
    }

    // ---- heroes (issue 7) ----

    [Fact]
    public void Roster_OwnedAndSummonableThenTheRest_SortedByLevelAndStones_TabsFilterByRow()
    {
        // Three stones of 505 for hero 5, shown as "3/10" below.
        SetStones(505, 3);
        Sync();
        UIHeroes ui = Open<UIHeroes>("MainMenu/ui_Heroes");
        Assert.True(Game.Until(() => ui.Collected.Items.Count > 0));
        List<HeroInfo> collected = Items<UIHeroListItem>(ui.Collected).Select(i => i.HeroInfo).ToList();
        List<HeroInfo> rest = Items<UIHeroListItem>(ui.Uncollected).Select(i => i.HeroInfo).ToList();

        // Every configured hero appears in exactly one of the two grids. Uncollected holds only
        // heroes that are not owned and that lack the stones to be summoned.
        Assert.Equal(Heroes.HeroConfigMap.Count, collected.Count + rest.Count);
        Assert.All(rest, h => Assert.True(h.heroData == null && h.MaterialCurrent < h.MaterialNeeded));
        List<HeroInfo> owned = collected.Where(h => h.heroData != null).ToList();
        Assert.Equal(St.heroes.Count, owned.Count);
        // The heroes that are not yet owned in Collected, the summonable ones, must all come
        // before any owned hero.
        Assert.True(collected.TakeWhile(h => h.heroData == null).Count() == collected.Count - owned.Count, "summonable heroes lead the list");
        // Owned heroes are sorted by level, highest first, and by config id on equal levels. The
        // rest are sorted by stones held, most first, then by id.
        Assert.Equal(owned.OrderByDescending(h => h.heroData.level).ThenBy(h => h.heroConfig.id), owned);
        Assert.Equal(rest.OrderByDescending(h => h.MaterialCurrent).ThenBy(h => h.heroConfig.id), rest);
        Assert.Equal("3/10", Items<UIHeroListItem>(ui.Uncollected).First(i => i.HeroInfo.heroConfig.id == 5).FragmentCount.text);
        Assert.All(Items<UIHeroListItem>(ui.Collected).Where(i => i.HeroInfo.heroData != null), i => Assert.Equal(i.HeroInfo.heroData.star, LitStars(i.Stars)));

        // The Rear tab keeps only heroes whose config row is 3, in both grids.
        Tap("ui_Heroes/Tabs/Rear");
        Player.Frames(3);
        Assert.NotEmpty(ui.Collected.Items);
        Assert.All(Items<UIHeroListItem>(ui.Collected).Concat(Items<UIHeroListItem>(ui.Uncollected)), i => Assert.Equal(3, i.HeroInfo.heroConfig.row));
    }

    [Fact]
    public void Details_MainPropertyAndSkillTabsShowTheHero()
    {
        Sync();
        HeroInfo hero = Hero(1);
        OpenDetails(1);
        Assert.Equal(hero.heroConfig.name, Text("Main/Text_HeroName"));
        Assert.Equal(hero.heroData.level.ToString(), Text("Main/Text_Level"));
        Assert.Equal(hero.heroData.battle_force.ToString(), Text("Main/Text_Score"));

        Tap("Main/Tabs/Property");
        Assert.True(Game.Until(() => Shown("ui_HeroDetail/Property")));
        // Attribute 0 is HP: the property text shows the hero's own HP (its total minus equipment)
        // and the equipment's share apart.
        int hpEquip = hero.EquipAttrs.attr_value[0];
        Assert.StartsWith(Lang("herodetail_attr_append", Lang("attr_1"), hero.heroData.hp - hpEquip, hpEquip), Text("Property_Content"));

        Tap("Main/Tabs/Skill");
        Assert.True(Game.Until(() => Shown("ui_HeroDetail/Skill")));
        UIHeroDetails_Skill skill = UnityEngine.Object.FindObjectOfType<UIHeroDetails_Skill>();
        List<UIHeroSkillItem> items = Items<UIHeroSkillItem>(skill.Content).ToList();
        // The skill tab lists every configured skill but the first. Its first row shows the hero's
        // skill at index 1.
        Assert.Equal(hero.heroConfig.skills.Length - 1, items.Count);
        Assert.Equal(mySingleton<MySkillManager>.Instance.GetSkillConfig(hero.heroData.skills[1].skill_id).config.name, items[0].Name.text);
    }

    [Fact]
    public void Equip_OnAndOffChangeTheHerosAttributesAndTheBackpack()
    {
        // Takes off any subtype 13 item the hero with id 101 wears, so that slot is empty before a
        // free 104 is put on.
        lock (SState.Lock)
            St.goods.Where(g => g.hero_id == 101 && SState.GoodsConfig(g.goods_tid).subtype == 13).ToList().ForEach(g => g.hero_id = 0);
        p_goods_goods_info shoes = Free(104);
        Sync();
        HeroInfo hero = Hero(1);
        int hp = hero.heroData.hp;
        OpenDetails(1);

        Tap("Main/Equip13/UIItem");
        UIHeroEquipList list = null;
        Assert.True(Game.Until(() => (list = UIHeroEquipList.Instance) != null && list.Goods.Items.Count > 0), "the shoes list opens");
        Tap(Items<UIHeroEquipListItem>(list.Goods).First(i => i.GoodsData.Id == shoes.goods_id).UIItem);
        Assert.Equal(Lang("heroequip_on"), Text("ui_HeroEquipList/Detail/ButtonText"));
        Tap("ui_HeroEquipList/Detail/Button");
        // In this test the subtype 13 item sits at equips[3]. Putting it on adds its first final
        // attribute to HP, and taking it off restores the old HP and sets the item's HeroID back
        // to 0.
        Assert.True(Game.Until(() => Hero(1).heroData.equips[3].id == shoes.goods_id), "the hero wears the shoes");
        Assert.Equal(hp + Goods.Get(shoes.goods_id).FinalAttrs.attr_value[0], Hero(1).heroData.hp);
        Assert.Equal(101, Goods.Get(shoes.goods_id).HeroID);
        Assert.True(Game.Until(() => !Shown("ui_HeroEquipList")), "the list closes");

        Tap("Main/Equip13/UIItem");
        Assert.True(Game.Until(() => Shown("ui_HeroEquipList/Detail/Button")));
        Assert.Equal(Lang("heroequip_off"), Text("ui_HeroEquipList/Detail/ButtonText"));
        Tap("ui_HeroEquipList/Detail/Button");
        Assert.True(Game.Until(() => Hero(1).heroData.equips[3].id == 0), "the shoes come off");
        Assert.Equal(hp, Hero(1).heroData.hp);
        Assert.Equal(0, Goods.Get(shoes.goods_id).HeroID);
    }

    [Fact]
    public void StarUp_EnoughStonesRaiseTheStar_TooFewShowTheDropQuery()
    {
        // Keeps level and vip and resets coin to 100000, the base of the coin check below.
        SetPlayer(St.player.level, St.player.vip_level);
        HeroConfig knight = Heroes.GetHeroConfig(1);
        lock (SState.Lock)
            St.Hero(101).star = 1;
        // 25 stones of 501 for the knight at star 1. The message box names materials[1], the count
        // needed for star 2. With 502 at 5 and 504 at 0, the test expects the heroes dot to go
        // once the knight has spent its stones, and hero 2 to lack stones for its star up.
        SetStones(501, 25);
        SetStones(502, 5);
        SetStones(504, 0);
        Sync();
        GameObject dot = Player.FindPath("City/HUD/MainMenu/ui_Heroes/RedDot");
        Assert.True(Game.Until(() => dot.activeSelf), "the heroes dot shows a hero to star up");
        OpenDetails(1);
        Tap("Main/Btn_Evolve");
        Ok(Lang("hero_starup_tint", knight.materials[1], knight.name));
        Assert.True(Game.Until(() => Hero(1).heroData.star == 2), "the star rises");
        Assert.True(Game.Until(() => !dot.activeSelf), "the heroes dot goes with the stones");
        Assert.Equal(25 - knight.materials[1], Goods.GetCountByTypeID(501));
        // The coin spent on the star up is the value of upgrade config 1.
        Assert.Equal(100000 - Heroes.GetUpgradeConfig(1).value, Me.coin);

        CloseAll();
        OpenDetails(2);
        Tap("Main/Btn_Evolve");
        Assert.Equal(Lang("hero_starup_material_tint"), Text("TextTint/Text"));
        Assert.Equal(1, Hero(2).heroData.star);
        Tap("Main/Btn_AddStones");
        Assert.True(Game.Until(() => Shown("ui_DropQuery")), "the drop query shows");
    }

    [Fact]
    public void Skill_UpgradeSpendsAPointAndCoin_WithNoPointsTheBoxBuysThem()
    {
        // Level 10, no learned skills on hero 101, 5 skill points with the refill time set to now,
        // and 100 gold. One upgrade should take the points to 4 and the coin down by the next
        // level's cost.
        SetPlayer(10, St.player.vip_level);
        lock (SState.Lock)
        {
            St.Hero(101).skills.Clear();
            St.player.skill_point = Me.skill_point = 5;
            St.player.skill_point_last_time = Me.skill_point_last_time = ServerTime.Time;
            St.player.gold = Me.gold = 100;
        }
        Sync();
        OpenDetails(1);
        Tap("Main/Tabs/Skill");
        UIHeroDetails_Skill tab = UnityEngine.Object.FindObjectOfType<UIHeroDetails_Skill>();
        UIHeroSkillItem first = Items<UIHeroSkillItem>(tab.Content).First();
        SkillLvConfigInfo next = mySingleton<MySkillManager>.Instance.GetSkillConfig(first.SkillItem.skill_config.next_id);
        Tap(first.Button);
        Assert.True(Game.Until(() => Hero(1).heroData.skills[1].skill_id == next.id), "the skill goes up a level");
        Assert.Equal(4, Me.skill_point);
        Assert.Equal(100000 - next.coin, Me.coin);
        Assert.True(Game.Until(() => Items<UIHeroSkillItem>(tab.Content).First().Level.text == "Lv." + next.lv));

        lock (SState.Lock)
        {
            // With no points left, tapping upgrade opens a box offering 10 points for 10 gold.
            // Accepting takes gold from 100 to 90.
            St.player.skill_point = Me.skill_point = 0;
            St.player.skill_point_last_time = Me.skill_point_last_time = ServerTime.Time;
        }
        Tap(Items<UIHeroSkillItem>(tab.Content).First().Button);
        Ok(Lang("skill_buypoint", 10, 10));
        Assert.True(Game.Until(() => Me.skill_point == 10), "the points are bought");
        Assert.Equal(90, Me.gold);
    }

    [Fact]
    public void Summon_EnoughStonesComposeTheCard_ItsRevealUsesItAndAddsTheHero()
    {
        lock (SState.Lock)
        {
            // Removes hero 5 and its card 605 from the server, so summoning creates both anew.
            St.heroes.RemoveAll(h => h.hero_tid == 5);
            St.goods.RemoveAll(g => g.goods_tid == 605);
        }
        // 12 stones and a summon cost of 10 (from the message text) leave 2 after the card is
        // composed.
        SetStones(505, 12);
        // The task list is requested before the summon so the task manager already holds task 4
        // when the server pushes its progress.
        mySingleton<MyTaskManager>.Instance.GetTaskList();
        Sync();
        UIHeroes ui = Open<UIHeroes>("MainMenu/ui_Heroes");
        Assert.True(Game.Until(() => ui.Collected.Items.Count > 0));
        Tap(Items<UIHeroListItem>(ui.Collected).First(i => i.HeroInfo.heroConfig.id == 5).UIItem);
        Ok(Lang("hero_summon_tint", 10, Heroes.GetHeroConfig(5).name));

        Assert.True(Game.Until(() => Shown("ui_CardAcquired/SimulateItem")), "the card turns up");
        Assert.Equal(605, UnityEngine.Object.FindObjectOfType<UICardAcquired>().Current.TypeId);
        Tap("ui_CardAcquired/SimulateItem");
        Assert.True(Game.Until(() => Shown("ui_CardAcquired/HeroContainer")), "the hero shows");
        Assert.Contains(Heroes.HeroMap.Values, h => h.heroConfig.id == 5);
        Assert.Equal(2, Goods.GetCountByTypeID(505));
        Tap("ui_CardAcquired/Button");
        Assert.True(Game.Until(() => !Shown("ui_CardAcquired")), "the reveal closes");
        int heroes;
        lock (SState.Lock)
        {
            Assert.Single(St.heroes, h => h.hero_tid == 5);
            heroes = St.heroes.Count;
        }
        // 兵强马壮 counts the heroes: the server pushes its progress
        Assert.True(Game.Until(() => mySingleton<MyTaskManager>.Instance.GetTaskList().Exists(t => t != null && t.taskData.task_id == 4
            && t.taskData.content[0].now_num == Math.Min(heroes, 4) && t.taskData.state == (heroes >= 4 ? 1 : 0))), "the task shows the new hero");
    }

    [Fact]
    public void HeroCard_OfAnOwnedHeroArrivingInTheBackpackTurnsIntoItsSummoningStones()
    {
        HeroConfig knight = Heroes.GetHeroConfig(1);
        // No knight stones and one card 601 of the owned knight. Opening the card turns it into
        // materials[star - 1] stones and removes the card.
        SetStones(knight.star_goods, 0);
        SetStones(601, 1);
        Sync();
        Assert.True(Game.Until(() => Shown("ui_CardAcquired/SimulateItem")), "the card reveal shows by itself");
        Tap("ui_CardAcquired/SimulateItem");
        Assert.True(Game.Until(() => Shown("ui_CardAcquired/StoneContainer")), "the stones show");
        Assert.Equal(Lang("card_acquired_desc", knight.star, knight.materials[knight.star - 1]), Text("ui_CardAcquired/StoneDesc"));
        Player.Wait(0.3f);
        Tap("ui_CardAcquired/UIItem");
        Assert.True(Game.Until(() => !Shown("ui_CardAcquired")), "a tap closes it");
        Sync();
        Assert.Equal(knight.materials[knight.star - 1], Goods.GetCountByTypeID(knight.star_goods));
        Assert.Equal(0, Goods.GetCountByTypeID(601));
    }

    [Fact]
    public void SkillUnlock_AnExpPotionThatReachesTheUnlockLevelShowsThePopup()
    {
        SetPlayer(10, St.player.vip_level);
        // Config for skill slot 2. The ranger starts one level below its unlock level (at least
        // 1), with zero exp and no skills.
        SkillUnlockConfig slot = mySingleton<MyConfigManager>.Instance.GetCollection<SkillConfigCollection>("skills").SkillUnlockConfigList.First(u => u.slot == 2);
        lock (SState.Lock)
        {
            p_hero ranger = St.Hero(102);
            ranger.level = Math.Max(1, slot.hero_lv - 1);
            ranger.exp = 0;
            ranger.skills.Clear();
        }
        Free(301, 5);
        Sync();
        Assert.Equal(0, Hero(2).heroData.skills[2].skill_id);
        UIBackpack bag = Open<UIBackpack>("MainMenu/ui_Backpack");
        Tap("ui_Backpack/Tabs/Consumable");
        Tap(Items<UIGoodsItem>(bag.Goods).First(i => i.GoodsData.TypeId == 301).UIItem);
        Tap("ui_Backpack/Detail/ButotnRight");
        UIConsumeableHeroListItem ranger2 = HeroToUseOn(102);
        // Taps until the potions' exp reaches the exp of the level below the unlock level: with
        // need 250 and potion exp 100, i = 0, 1, 2 gives three taps.
        int need = Heroes.GetGrowthConfig(HeroColor.Green, slot.hero_lv - 1).exp;
        for (int i = 0; i * Goods.GetGoodsConfig(301).exp < need; i++)
            Tap(ranger2.UIItem);
        Tap("ui_ConsumableHeroList/ButtonClose");
        Assert.True(Game.Until(() => Hero(2).heroData.level == slot.hero_lv), "the ranger levels up");
        Player.Wait(0.5f);
        // The unlock popup waits until the backpack is left, then shows once Back is tapped.
        Assert.False(Shown("ui_HeroSkillUnlock"), "not over the backpack");
        Tap("HUD/Back");

        Assert.True(Game.Until(() => Shown("ui_HeroSkillUnlock")), "the unlock popup shows");
        Assert.Equal(mySingleton<MySkillManager>.Instance.GetSkillConfig(Hero(2).heroConfig.skills[2]).config.name, Text("ui_HeroSkillUnlock/UnlockItem/SkillName"));
        Tap("ui_HeroSkillUnlock");
        Assert.True(Game.Until(() => !Shown("ui_HeroSkillUnlock")), "a tap closes it");
    }

    [Fact]
    public void Rules_HeroAttributesAreStarScaledBaseAndGrowthPlusEquipment_SummonNeedsTheFirstStarsStones()
    {
        Sync();
        foreach (HeroInfo hero in Heroes.HeroMap.Values)
        {
            HeroConfig c = hero.heroConfig;
            HeroGrowthConfig growth = Heroes.GetGrowthConfig(c.color, hero.heroData.level);
            Assert.True(growth != null, c.id + " " + c.color + " " + hero.heroData.level + " " + Heroes.HeroGrowthConfigMap.Count);
            // Star factor in percent: star 3 gives 120. Each own value is (base + growth) * f /
            // 100 in integer math, so (50 + 30) * 120 / 100 = 96.
            int f = 100 + 10 * (hero.heroData.star - 1);
            // The own values follow attr_value order: HP, physical attack, magic attack, physical
            // defence. An attack is 0 when the config has none.
            int[] own = { (c.hp + growth.hp) * f / 100, c.phy_att > 0 ? (c.phy_att + growth.att) * f / 100 : 0, c.mag_att > 0 ? (c.mag_att + growth.att) * f / 100 : 0, c.phy_def * f / 100 };
            for (int i = 0; i < own.Length; i++)
                Assert.Equal(own[i] + hero.EquipAttrs.attr_value[i], hero.FinalAttrs.attr_value[i]);
            Assert.Equal(growth.exp, hero.heroData.exp_max);
        }

        // An unowned priest, built with a negative id, for DetectHeroSummon. One stone below
        // materials[0] must be false and exactly materials[0] must be true.
        HeroInfo priest = new HeroInfo { id = -5, heroConfig = Heroes.GetHeroConfig(5) };
        SetStones(505, priest.heroConfig.materials[0] - 1);
        Sync();
        Assert.False(Heroes.DetectHeroSummon(priest));
        SetStones(505, priest.heroConfig.materials[0]);
        Sync();
        Assert.True(Heroes.DetectHeroSummon(priest));

        // Loads a one-entry growth collection at the max hero level and expects GetGrowthConfig to
        // return that same entry.
        HeroGrowthConfig top = new HeroGrowthConfig { color = HeroColor.Green, lv = MyHeroManager.MAX_HERO_LEVEL, exp = 1 };
        Heroes.InitHeroGrowthConfig(new HeroConfigCollection { HeroGrowthConfigList = new List<HeroGrowthConfig> { top } });
        HeroGrowthConfig atMax = Heroes.GetGrowthConfig(HeroColor.Green, MyHeroManager.MAX_HERO_LEVEL);
        Heroes.HeroGrowthConfigMap[HeroColor.Green][MyHeroManager.MAX_HERO_LEVEL] = null;
        Assert.Same(top, atMax);
    }

    // ---- goods (issue 8) ----

    [Fact]
    public void Backpack_AndFragments_TabsFilterByTypeAndSortByTypeIdDown()
    {
        Free(401);
        Free(201);
        Sync();
        Func<GridLayout, List<int>> tids = g => Items<UIGoodsItem>(g).Select(i => i.GoodsData.TypeId).ToList();
        // Expected grid: the type ids of unworn goods of the given types, highest first, with one
        // entry per goods stack.
        Func<GoodsType[], List<int>> expected = types => St.goods.Where(g => g.hero_id == 0 && types.Contains(SState.GoodsConfig(g.goods_tid).type))
            .Select(g => g.goods_tid).OrderByDescending(t => t).ToList();
        UIBackpack bag = Open<UIBackpack>("MainMenu/ui_Backpack");
        // By default the backpack shows scrolls and consumables, and the fragments screen shows
        // equipment and fragments.
        Assert.Equal(expected(new[] { GoodsType.Scrolls, GoodsType.Consumable }), tids(bag.Goods));
        Tap("ui_Backpack/Tabs/Scrolls");
        Assert.Equal(expected(new[] { GoodsType.Scrolls }), tids(bag.Goods));
        Tap("ui_Backpack/Tabs/Consumable");
        Assert.Equal(expected(new[] { GoodsType.Consumable }), tids(bag.Goods));

        CloseAll();
        UIFragments fragments = Open<UIFragments>("MainMenu/ui_Fragments");
        Assert.Equal(expected(new[] { GoodsType.Equip, GoodsType.Fragments }), tids(fragments.Goods));
        Tap("ui_Fragments/Tabs/Fragments");
        Assert.Equal(expected(new[] { GoodsType.Fragments }), tids(fragments.Goods));
    }

    [Fact]
    public void GoodsDetail_ButtonsFollowTheGoodsType()
    {
        Free(304);
        Free(301);
        Free(201);
        Free(104);
        Sync();
        Action<GridLayout, int, string, string[]> check = (grid, tid, ui, labels) =>
        {
            Tap(Items<UIGoodsItem>(grid).First(i => i.GoodsData.TypeId == tid).UIItem);
            Assert.Equal(Goods.GetGoodsConfig(tid).name, Text(ui + "/Detail/Name"));
            // Collects the labels of the detail buttons that are shown, in the order single, left,
            // right, to compare with the expected language keys.
            string[] shown = new[] { "ButtonSingle", "ButtonLeft", "ButotnRight" }.Where(b => Shown(ui + "/Detail/" + b)).Select(b => Text(ui + "/Detail/" + b)).ToArray();
            Assert.Equal(labels.Select(k => Lang(k)), shown);
        };
        UIBackpack bag = Open<UIBackpack>("MainMenu/ui_Backpack");
        check(bag.Goods, 304, "ui_Backpack", new[] { "backpack_sell" });
        check(bag.Goods, 301, "ui_Backpack", new[] { "backpack_sell", "backpack_use_consumable" });
        CloseAll();
        UIFragments fragments = Open<UIFragments>("MainMenu/ui_Fragments");
        check(fragments.Goods, 201, "ui_Fragments", new[] { "backpack_sell", "backpack_compose" });
        check(fragments.Goods, 104, "ui_Fragments", new[] { "backpack_sell", "backpack_equip" });
    }

    [Fact]
    public void Sell_OneThenTheMost_TheCountStaysWithinOneAndWhatIsOwned()
    {
        // Four of 302 and 1000 coin. The sell count cannot drop below 1 ("1/4" after a minus tap)
        // or rise above what is owned ("3/3" after max then plus).
        SetStones(302, 4);
        SetPlayer(St.player.level, St.player.vip_level, 1000);
        Sync();
        int price = Goods.GetGoodsConfig(302).price;
        UIBackpack bag = Open<UIBackpack>("MainMenu/ui_Backpack");
        Tap(Items<UIGoodsItem>(bag.Goods).First(i => i.GoodsData.TypeId == 302).UIItem);
        Tap("ui_Backpack/Detail/ButtonLeft");
        Assert.True(Game.Until(() => Shown("ui_GoodsSell/ButtonSell")));
        Tap("ui_GoodsSell/ButtonLeft");
        Assert.Equal("1/4", Text("ui_GoodsSell/Text_SellNumber"));
        Tap("ui_GoodsSell/ButtonSell");
        Assert.True(Game.Until(() => Goods.GetCountByTypeID(302) == 3 && !Shown("ui_GoodsSell")), "one is sold");
        Assert.Equal(1000 + price, Me.coin);

        Tap("ui_Backpack/Detail/ButtonLeft");
        Assert.True(Game.Until(() => Shown("ui_GoodsSell/ButtonSell")));
        Tap("ui_GoodsSell/ButtonMax");
        Tap("ui_GoodsSell/ButtonRight");
        Assert.Equal("3/3", Text("ui_GoodsSell/Text_SellNumber"));
        Assert.Equal((3 * price).ToString(), Text("ui_GoodsSell/Text_PriceTotal"));
        Tap("ui_GoodsSell/ButtonSell");
        Assert.True(Game.Until(() => Goods.GetCountByTypeID(302) == 0), "the rest is sold");
        // Both sales together earn four times the price.
        Assert.Equal(1000 + 4 * price, Me.coin);
    }

    [Fact]
    public void UseExp_OnAHeroThroughTheHeroList_RaisesItsExperience()
    {
        SetPlayer(10, St.player.vip_level);
        lock (SState.Lock)
        {
            // Hero 103 at level 5 with zero exp. Two potions of 301 must add exactly twice the
            // potion's exp without a level up, leaving one of the three potions.
            St.Hero(103).level = 5;
            St.Hero(103).exp = 0;
        }
        SetStones(301, 3);
        Sync();
        UIBackpack bag = Open<UIBackpack>("MainMenu/ui_Backpack");
        Tap(Items<UIGoodsItem>(bag.Goods).First(i => i.GoodsData.TypeId == 301).UIItem);
        Tap("ui_Backpack/Detail/ButotnRight");
        UIConsumeableHeroListItem mage = HeroToUseOn(103);
        Tap(mage.UIItem);
        Tap(mage.UIItem);
        Assert.Equal("x2", mage.UsedCount.text);
        Tap("ui_ConsumableHeroList/ButtonClose");
        Assert.True(Game.Until(() => Hero(3).heroData.exp == 2 * Goods.GetGoodsConfig(301).exp), "the mage gains the potions' exp");
        Assert.Equal(1, Goods.GetCountByTypeID(301));
        Assert.Equal(5, Hero(3).heroData.level);
    }

    [Fact]
    public void Compose_EnoughFragmentsMakeTheItem_TooFewShowTheTint()
    {
        SetPlayer(St.player.level, St.player.vip_level, 5000);
        // Seven of 201 and nine of 202. The compose configs allow one sword and no mail. Making
        // the sword takes 201 from 7 to 2 and costs sword.coin.
        SetStones(201, 7);
        SetStones(202, 9);
        Sync();
        int swords = Goods.GetCountByTypeID(107);
        ComposeConfig sword = Goods.GetComposeConfigByMaterialId(201), mail = Goods.GetComposeConfigByMaterialId(202);
        Assert.Equal(1, sword.max_count);
        Assert.Equal(0, mail.max_count);
        UIFragments ui = Open<UIFragments>("MainMenu/ui_Fragments");
        Tap(Items<UIGoodsItem>(ui.Goods).First(i => i.GoodsData.TypeId == 201).UIItem);
        Tap("ui_Fragments/Detail/ButotnRight");
        Assert.True(Game.Until(() => Goods.GetCountByTypeID(107) == swords + 1 && Goods.GetCountByTypeID(201) == 2), "the sword is made");
        Assert.Equal(5000 - sword.coin, Me.coin);

        Tap(Items<UIGoodsItem>(ui.Goods).First(i => i.GoodsData.TypeId == 202).UIItem);
        Tap("ui_Fragments/Detail/ButotnRight");
        Assert.Equal(Lang("compose_material_notenough"), Text("TextTint/Text"));
        Player.Wait(0.5f);
        Assert.Equal(9, Goods.GetCountByTypeID(202));

        // A stack of 1000 has to reach the client with its full count.
        SetStones(202, 1000);
        Sync();
        Assert.Equal(1000, Goods.GetCountByTypeID(202));
    }

    [Fact]
    public void GoodsTip_ShowsWhileAGoodsIsHeld()
    {
        // The tip is registered on a fresh item. It stays hidden until the item is pressed, shows
        // the goods' name and attributes while held, and hides on release. Both objects are
        // destroyed whatever the outcome.
        GoodsTips tip = UIFactory.Instance.CreateTipInstance<GoodsTips>(TipsType.tip_Goods);
        tk2dUIItem item = new GameObject("Held").AddComponent<tk2dUIItem>();
        try
        {
            tip.Register(item);
            tip.SetData(Goods.GetGoodsConfig(101));
            Assert.False(tip.gameObject.activeSelf);
            item.SimulateDown();
            Assert.True(tip.gameObject.activeSelf);
            Assert.Equal("铁剑", tip.TextName.text);
            Assert.Equal(Lang("attr_2") + "+30\n" + Lang("attr_8") + "+5", tip.TextDesc.text);
            item.SimulateUp();
            Assert.False(tip.gameObject.activeSelf);
        }
        finally
        {
            UnityEngine.Object.Destroy(tip.gameObject);
            UnityEngine.Object.Destroy(item.gameObject);
        }
    }

    // ---- blacksmith (issue 9) ----

    static UIBlacksmith OpenBlacksmith(int tab, int goodsId)
    {
        // Tab 0 is strengthen with SubPanels[0]; tab 1 is star up with SubPanels[1]. The goods is
        // picked by its id from the panel's equipment grid.
        UIBlacksmith ui = Open<UIBlacksmith>("Earth/ui_Blacksmith");
        if (tab == 1)
            Tap("ui_Blacksmith/Tabs/Upgrade");
        GridLayout list = tab == 0 ? ((UIEquipStrengthen)ui.SubPanels[0]).EquipList : ((UIEquipUpgrade)ui.SubPanels[1]).EquipList;
        Assert.True(Game.Until(() => list.Items.Count > 0));
        Tap(Items<UIBlacksmithEquipItem>(list).First(i => i.GoodsNode.Id == goodsId).UIItem);
        Player.Wait(0.4f);
        return ui;
    }

    /// <summary>
    /// A newly added 102, returned as the single entry that AddGoods gives back.
    /// </summary>
    static p_goods_goods_info FreshArmor()
    {
        lock (SState.Lock)
            return St.AddGoods(102, 1)[0];
    }

    /// <summary>
    /// Strengthen cost at a level for subtype 11, green, as used by the armor 102.
    /// </summary>
    static int StrenCoin(int level) { return mySingleton<MyAttributesManager>.Instance.GetStrengthenNode(11, GoodsColor.Green, level).coin; }

    [Fact]
    public void Strengthen_OneLevelSpendsItsCoin_OneKeyGoesToThePlayersLevelOrOffersCharge()
    {
        p_goods_goods_info armor = FreshArmor();
        // Player level 4, vip 0, 10000 coin. The one-key cost shown is the sum for levels 1 to 4,
        // up to the player's level.
        SetPlayer(4, 0, 10000);
        Sync();
        OpenBlacksmith(0, armor.goods_id);
        Assert.Equal(StrenCoin(1).ToString(), Text("Strengthen/Cost_OneTime"));
        Assert.Equal((StrenCoin(1) + StrenCoin(2) + StrenCoin(3) + StrenCoin(4)).ToString(), Text("Strengthen/Cost_OneKey"));
        Tap("Strengthen/Button_Strength");
        Assert.True(Game.Until(() => Goods.Get(armor.goods_id).Strengthen == 1), "one level up");
        Assert.Equal(10000 - StrenCoin(1), Me.coin);

        Tap("Strengthen/Button_Onekey");
        // At vip 0 one-key strengthen opens the charge box, naming the vip level that
        // stren_one_action needs. With vip 3 it then takes the armor from 1 to 4.
        Ok(Lang("charge_vip_tint", Lang("vip_tint_stren_onkey"), mySingleton<MyChargeManager>.Instance.GetVipConfigForFunc("stren_one_action", 1).level));
        Assert.True(Game.Until(() => Shown("ui_Charge")), "the charge screen opens");
        CloseAll();

        SetPlayer(4, 3, Me.coin);
        OpenBlacksmith(0, armor.goods_id);
        Tap("Strengthen/Button_Onekey");
        Assert.True(Game.Until(() => Goods.Get(armor.goods_id).Strengthen == 4), "up to the player's level");
        Assert.Equal(10000 - StrenCoin(1) - StrenCoin(2) - StrenCoin(3) - StrenCoin(4), Me.coin);
    }

    [Fact]
    public void StarUp_ChosenMaterialsShowExpAndCost_ThenRaiseExpAndStars()
    {
        p_goods_goods_info armor = FreshArmor(), helmet = Free(103);
        SetPlayer(10, 0, 10000);
        SetStones(303, 3);
        SetStones(201, 1);
        Sync();
        UIEquipUpgrade up = (UIEquipUpgrade)OpenBlacksmith(1, armor.goods_id).SubPanels[1];
        Func<int, UIBlacksmithUpgradeItem> stone = tid => Items<UIBlacksmithUpgradeItem>(up.Materials).First(i => i.GoodsData.Goods.TypeId == tid);
        Tap(stone(303).UIItem);
        Tap(stone(303).UIItem);
        Tap(stone(303).UIItem);
        // The item's own button removes one, so three taps and one removal leave "2/3".
        Tap(stone(303).ButtonUIItem);
        Assert.Equal("2/3", stone(303).Count.text);
        Tap(Items<UIBlacksmithUpgradeItem>(up.Materials).First(i => i.GoodsData.Goods.Id == helmet.goods_id).UIItem);
        string progress = up.ProgressText.text;
        Tap(stone(201).UIItem);
        Assert.NotEqual(progress, up.ProgressText.text);

        MyAttributesManager attrs = mySingleton<MyAttributesManager>.Instance;
        // Total exp: two of 303, one of 201 and the green star-1 upgrade num. It must land at star
        // 2 with less than three.num left over: with two.num 100, three.num 200 and exp 150,
        // progress shows "50/200".
        int exp = 2 * Goods.GetGoodsConfig(303).exp + Goods.GetGoodsConfig(201).exp + attrs.GetGoodsUpgradeConfig(GoodsColor.Green, 1).num;
        GoodsUpgradeConfig two = attrs.GetGoodsUpgradeConfig(GoodsColor.Green, 2), three = attrs.GetGoodsUpgradeConfig(GoodsColor.Green, 3);
        Assert.True(exp >= two.num && exp - two.num < three.num);
        Assert.Equal(two.consume_value.ToString(), up.CostText.text);
        Assert.Equal((exp - two.num) + "/" + three.num, up.ProgressText.text);

        Tap("Upgrade/ButtonUpgrade");
        Assert.True(Game.Until(() => Goods.Get(armor.goods_id).Star == 2), "the armor gains a star");
        Assert.Equal(exp - two.num, Goods.Get(armor.goods_id).Exp);
        // The helmet used as material is gone from the client, and the coin falls by the star-2
        // consume value.
        Assert.Null(Goods.Get(helmet.goods_id));
        Assert.Equal(1, Goods.GetCountByTypeID(303));
        Assert.Equal(0, Goods.GetCountByTypeID(201));
        Assert.Equal(10000 - two.consume_value, Me.coin);
        Player.Frames(3);
        // After a few frames the equipment icon lights one star.
        Assert.Equal(1, LitStars(up.EquipIcon.Stars));
    }

    [Fact]
    public void StarUpTab_HiddenWhileItsFeatureIsLocked()
    {
        // Reads the static _instance of the feature manager singleton by reflection and keeps it
        // to restore later.
        System.Reflection.FieldInfo field = typeof(mySingleton<MyFeatureManager>).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        object unlocked = field.GetValue(null);
        int level = Me.level;
        try
        {
            Me.level = 1;
            // With the field cleared and level 1, the Instance reads that follow work on a new
            // manager that is initialised while the feature is locked.
            field.SetValue(null, null);
            mySingleton<MyFeatureManager>.Instance.Initialize();
            mySingleton<MyFeatureManager>.Instance.InitFeatures();
            Open<UIBlacksmith>("Earth/ui_Blacksmith");
            Assert.False(Shown("ui_Blacksmith/Tabs/Upgrade"));
            Assert.True(Shown("ui_Blacksmith/Tabs/Strengthen"));
        }
        finally
        {
            // The saved manager and level are put back even when an assertion fails.
            field.SetValue(null, unlocked);
            Me.level = level;
        }
    }
}
