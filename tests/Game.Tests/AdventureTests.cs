/*
 * Drives the game client screen by screen against the server State in the same process, covering
 * dungeons, battles, the tower and treasure chests on the shipped data. Each test seeds the server
 * through Server(...) lambdas and mirrors what the client must hold (SetDungeons, Me.SetData). It
 * then taps objects, waits with Game.Until for the screens to react, and asserts on both the
 * client's widgets and the server's fields, often after Synced(). The constructor and Dispose
 * share one reset, so a test starts in town with no screen, message box or tutorial open and with
 * known energy, coin and gold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using proto;
using UnityEngine;
using Xunit;
using SState = GameServer.State;
using static Screens;

/// <summary>Dungeons, battle, tower and treasure chests (issues 10, 11, 15, 17): each job from the town, on the shipped data.</summary>
public class AdventureTests : IDisposable
{
    /// <summary>
    /// The live server state object; SState.Lock guards it, which is why the hero card test reads
    /// its goods under that lock.
    /// </summary>
    static SState St { get { return Game.Server.State; } }
    static PlayerInfo Me { get { return mySingleton<PlayerInfo>.Instance; } }
    static MyDungeonManager Dungeons { get { return mySingleton<MyDungeonManager>.Instance; } }

    /// <summary>
    /// Runs the shared reset before seeding, so leftovers of an earlier test are cleared even
    /// though this instance's Dispose has not run yet. Energy 60 covers ten six-energy sweeps or
    /// battles, and Me.SetData copies the same player to the client so both sides start equal.
    /// </summary>
    public AdventureTests()
    {
        Game.EnterTown();
        Dispose();
        Server(s => { s.player.energy = 60; s.player.coin = 20000; s.player.gold = 2000; Me.SetData(s.player); });
    }

    public void Dispose()
    {
        Game.EndTutorials();
        // Pausing a battle sets the time scale to 0 (see the pause test), so it is set back here
        // and a test that ends paused does not leave later ones with stopped time.
        Time.timeScale = 1;
        // When a test ends outside town, the loading screen is asked to load the city scene, and
        // BackToTown(null) then only waits for it, since nothing needs tapping.
        if (Application.loadedLevel != GameStart.CityScene)
        {
            (mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(GameStart.CityScene, null);
            BackToTown(null);
        }
        Game.CloseScreens();
        // A message box left open is answered with Cancel, so no confirmation carries over into
        // the next test.
        if (mySingleton<MyUIManager>.Instance.UI_MessageBox.gameObject.activeSelf)
            Start.Tap("MessageBox/ButtonCancel");
        Player.Frames(2);
    }

    // ---- driving the screens ----

    static string Sprite(Component c) { return c.GetComponent<tk2dBaseSprite>().spriteName; }

    /// <summary>
    /// Builds one dungeon state; reset, the count of bought time resets, defaults to 0.
    /// </summary>
    static p_dungeon_state D(int id, int star, int times, int reset = 0) { return new p_dungeon_state { dungeon_id = id, star = star, times = times, reset = reset }; }

    /// <summary>The same dungeon states on the server and the client (the shipped seed unless given).</summary>
    static void SetDungeons(params p_dungeon_state[] states)
    {
        // With no states the shipped seed is used: normal 101, 102 and 104 at three stars and 103
        // at two, and elite 201 at three stars with all three of its times used.
        if (states.Length == 0)
            states = new[] { D(101, 3, 4), D(102, 3, 2), D(103, 2, 1), D(104, 3, 1), D(201, 3, 3) };
        // The server list is replaced, not merged, and battle_dungeon is set back to 0.
        Server(s => { s.dungeons.Clear(); s.dungeons.AddRange(states); s.battle_dungeon = 0; });
        // Every client dungeon of every type loses its state first, so a dungeon missing from the
        // new list does not keep the state set by an earlier call.
        foreach (DungeonType type in Enum.GetValues(typeof(DungeonType)))
            foreach (DungeonState d in Dungeons.GetDungeons(type))
                d.dungeonState = null;
        // The client gets fresh copies made through D, so the server and client lists never share
        // an object and a change on one side cannot show up on the other.
        Dungeons.InitState(states.Select(x => D(x.dungeon_id, x.star, x.times, x.reset)).ToList());
    }

    static UIDungeons OpenDungeons()
    {
        Tap("Earth/ui_Dungeons");
        return Shows<UIDungeons>();
    }

    static UIDungeonEntry OpenEntry(UIDungeonChapterNode_Base node)
    {
        Tap(node.GetComponent<tk2dUIItem>());
        return Shows<UIDungeonEntry>();
    }

    static UIDungeonChapter_Map Map(UIDungeons ui)
    {
        UIDungeonChapter chapter = null;
        // The chapter is built after the screen opens, so this waits for it; the lambda stores
        // what it found so its map can be returned.
        Assert.True(Game.Until(() => (chapter = ui.Container.GetComponentInChildren<UIDungeonChapter>()) != null), "a chapter shows");
        return chapter.Map;
    }

    static BattleSceneObject Battle()
    {
        BattleSceneObject scene = null;
        // Waits up to 30 for the battle scene to be loaded, its scene object to exist and at least
        // one enemy to be placed, so callers can read both teams right away.
        Assert.True(Game.Until(() => Application.loadedLevel == GameStart.BattleScene && (scene = UnityEngine.Object.FindObjectOfType<BattleSceneObject>()) != null
            && MyBattleManager.Instance.rightHeros.Count > 0, 30), "the battle scene loads");
        return scene;
    }

    /// <summary>Goes on wave after wave until a result screen shows.</summary>
    static void FightToEnd()
    {
        // Each pass taps Next Battle when it is shown, so a dungeon of several waves keeps going,
        // and the wait ends once either the success or the failure screen exists; 120 is the
        // longest it waits.
        Assert.True(Game.Until(() =>
        {
            if (Game.Active("BattleScene/NextBattle"))
                Start.Tap("BattleScene/NextBattle");
            return UnityEngine.Object.FindObjectOfType<UIBattleSucc>() != null || UnityEngine.Object.FindObjectOfType<UIBattleFail>() != null;
        }, 120), "the battle ends");
        Player.Wait(0.5f);
    }

    static void BackToTown(tk2dUIItem button)
    {
        // A null button means the caller already started the way back, as Dispose does through the
        // loading screen, so only the wait remains.
        if (button != null)
            Tap(button);
        Assert.True(Game.Until(() => Application.loadedLevel == GameStart.CityScene && Game.Active("City/HUD/Infos"), 30), "the town shows again");
    }

    /// <summary>
    /// True only while the tint popup is visible and shows the server notice for that error code;
    /// the tests look for codes 0, 3 and 4.
    /// </summary>
    static bool Tint(int error) { UITextTint tint = mySingleton<MyUIManager>.Instance.UI_TextTint; return tint.gameObject.activeSelf && tint.Text.text == mySingleton<MyLanguageManager>.Instance.GetServerNotice(error); }

    /// <summary>
    /// Counts goods of a type id in the client's goods manager, not on the server.
    /// </summary>
    static int Bag(int tid) { return mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(tid); }

    // ---- dungeons (issue 10) ----

    [Fact]
    public void Dungeons_MapShowsNodeStatesAndStars_PagesByButtonsSwipeAndTabs()
    {
        SetDungeons();
        UIDungeons ui = OpenDungeons();
        UIDungeonChapter_Map map = Map(ui);
        // With the seed, the furthest normal chapter is chapter_1_2, and it opens first.
        Assert.Equal("chapter_1_2", map.transform.parent.name);
        // In that chapter the first dungeon is passed, the second current and the third locked;
        // the arrow sits on the current node, and only the left page button shows because no later
        // chapter is reached.
        Assert.Equal(new[] { "bone_passed", "bone_current", "key_locked" }, map.Nodes.Select(n => Sprite(n.transform.Find("Body"))));
        Assert.Same(map.Nodes[1].transform, map.Arrow.transform.parent);
        Assert.True(ui.LeftButton.gameObject.activeSelf && !ui.RightButton.gameObject.activeSelf);

        // Paging left reaches chapter_1_1, whose map holds no nested chapter and whose three
        // dungeons are all passed.
        Tap(ui.LeftButton);
        Assert.True(Game.Until(() => Map(ui).transform.parent.name == "chapter_1_1" && Map(ui).GetComponentsInChildren<UIDungeonChapter>().Length == 0));
        map = Map(ui);
        Assert.All(map.Nodes, n => Assert.Equal(UIDungeonChapterNodeState.Passed, n.State));
        // The third node shows two stars, matching D(103, 2, 1) in the seed, and chest 2 of this
        // chapter is still locked.
        Assert.Equal("2Stars", map.Nodes[2].GetComponentInChildren<UIDungenMiniStars>().Stars.Single(s => s.activeSelf).name);
        Assert.Equal(UIDungeonChapterNodeState.Locked, map.Chests.Single(c => c.ID == 2).State);

        // A swipe of -100 in x pages forward, back to chapter_1_2.
        Start.Swipe("SwipeDetector/backgroundUIItem", -100, 0);
        Assert.True(Game.Until(() => Map(ui).transform.parent.name == "chapter_1_2"), "a swipe to the left pages forward");

        // The second tab is the elite list: 201 is passed, the next elite dungeon current and the
        // one after locked.
        Tap(ui.TabButton.ToggleBtns[1].uiItem);
        Assert.True(Game.Until(() => Map(ui).transform.parent.name == "chapter_2_1"), "the elite tab shows the elite chapter");
        Assert.Equal(new[] { UIDungeonChapterNodeState.Passed, UIDungeonChapterNodeState.Current, UIDungeonChapterNodeState.Locked }, Map(ui).Nodes.Select(n => n.State));
    }

    [Fact]
    public void DungeonEntry_ShowsMonstersDropsEnergy_SweepsOnceAndNTimes()
    {
        SetDungeons();
        UIDungeons ui = OpenDungeons();
        Tap(ui.LeftButton);
        Assert.True(Game.Until(() => Map(ui).transform.parent.name == "chapter_1_1"));
        // A copy of the first node made with Instantiate and given the same data must also open an
        // entry titled for 101; the copy is destroyed before the real node is used.
        UIDungeonChapterNode_Base node = Map(ui).Nodes[0], copy = (UIDungeonChapterNode_Base)UnityEngine.Object.Instantiate(node);
        copy.SetNodeData(node.Data);
        UIDungeonEntry entry = OpenEntry(copy);
        Assert.Equal(Dungeons.GetDungeonInfo(101).name, entry.Text_Title.text);
        entry.Close();
        UnityEngine.Object.Destroy(copy.gameObject);
        entry = OpenEntry(node);
        DungeonInfo info = Dungeons.GetDungeonInfo(101);
        Assert.Equal(info.name, entry.Text_Title.text);
        // Dungeon 101 costs 6 energy, lists monsters 101 and 102, and shows one icon named Item
        // plus each drop id; the times row is hidden and the sweep row shown.
        Assert.Equal("6", entry.Text_Energy.text);
        Assert.Equal(new[] { 101, 102 }, entry.MonsterList.Items.Select(i => ((UIDungeonMonsterItem)i).MonsterConfig.id));
        Assert.Equal(info.drops.Select(d => "Item" + d), entry.DropList.Items.Select(i => Sprite(((UIDungeonDropItem)i).Icon)));
        Assert.False(entry.TimesContainer.activeSelf);
        Assert.True(entry.FarmContainer.activeSelf);

        // Snapshot before one sweep: afterwards energy drops by 6, coin rises by the dungeon's
        // award, one scroll of type 304 is used and one goods 201 drops.
        int scrolls = Bag(304), energy = St.player.energy, coin = St.player.coin, drops = Bag(201);
        Tap(entry.ButtonTimes1);
        UIDungeonFarmResult result = Shows<UIDungeonFarmResult>();
        Assert.True(Game.Until(() => result.ButtonClose.gameObject.activeSelf, 30), "the sweep result finishes");
        Assert.Equal(new[] { Lang("dungeonfarm_waves", 1) }, result.GetComponentsInChildren<UIDungeonFarmItem>().Select(i => i.Title.text));
        Synced();
        Assert.Equal(energy - 6, St.player.energy);
        Assert.Equal(coin + info.award, St.player.coin);
        Assert.True(Game.Until(() => Bag(304) == scrolls - 1 && Bag(201) == drops + 1), "the scroll is used, the drops land");
        Tap(result.ButtonClose);

        // The N button offers as many sweeps as scrolls are left, capped at 10: with 15 scrolls
        // before the first sweep, 14 are left and N is 10; with 5 before, N is 4.
        int n = Math.Min(10, scrolls - 1);
        Assert.True(Game.Until(() => entry.ButtonTextNText.text == Lang("dungeonentry_timesn", n)), "N is the scrolls left, at most 10");
        // Energy one short of N sweeps (6N - 1, so 59 for N = 10) is refused with error 4, and
        // nothing is spent.
        Server(s => s.player.energy = 6 * n - 1);
        Tap(entry.ButtonTimesN);
        Assert.True(Game.Until(() => Tint(4)), "too little energy for N sweeps");
        Assert.Equal(6 * n - 1, St.player.energy);
        // Since N is at most 10, 60 energy always covers the N sweeps: energy falls by 6N, the
        // result lists N items and N more scrolls are used.
        Server(s => s.player.energy = 60);
        Tap(entry.ButtonTimesN);
        result = Shows<UIDungeonFarmResult>();
        Assert.True(Game.Until(() => St.player.energy == 60 - 6 * n && result.GetComponentsInChildren<UIDungeonFarmItem>().Length == n, 10), "N sweeps spend N times the energy");
        Assert.True(Game.Until(() => Bag(304) == scrolls - 1 - n), "N more scrolls are used");
        Assert.True(Game.Until(() => result.ButtonClose.gameObject.activeSelf, 20), "the sweep result finishes");
        Synced();

        // SetText on lines that are only blanks leaves the text empty.
        entry.Text_Desc.SetText(" \n ");
        Assert.Equal("", entry.Text_Desc.textMesh.text);
        // With a line narrower than one letter, SetText runs on a worker task that must return
        // within 5000 ms, so a loop that never ends fails the test instead of hanging it.
        entry.Text_Desc.lineWidth = 0.01f;
        Assert.True(System.Threading.Tasks.Task.Run(() => entry.Text_Desc.SetText("ab")).Wait(5000), "a line narrower than a letter still ends");
    }

    [Fact]
    public void DungeonEntry_NoTimesLeft_BuyingTimesResetsThemForGold()
    {
        SetDungeons();
        UIDungeons ui = OpenDungeons();
        Tap(ui.TabButton.ToggleBtns[1].uiItem);
        Assert.True(Game.Until(() => Map(ui).transform.parent.name == "chapter_2_1"));
        // The elite chapter's first node is 201, whose three times are all used in the seed, so 0
        // of 3 are left, the buy button shows, and Enter only shows the no-times tint.
        UIDungeonEntry entry = OpenEntry(Map(ui).Nodes[0]);
        Assert.Equal(Lang("dungeonentry_timesleft", 0, 3), entry.Times.text);
        Assert.True(entry.BuyTimes.gameObject.activeSelf);
        Tap(entry.EnterButton);
        Assert.Equal(Lang("dungeon_notimes"), mySingleton<MyUIManager>.Instance.UI_TextTint.Text.text);

        int gold = St.player.gold;
        // Buying asks first, with a cost of 20 gold and 0 as the message's second value; after OK,
        // 3 of 3 times are back, 20 gold is taken and the server counts reset 1.
        Tap(entry.BuyTimes);
        Assert.True(Game.Until(() => Game.Active("StaticGameUI/MessageBox")));
        Assert.Equal(Lang("dungeon_times_reset_tint", 20, 0), Text("MessageBox/Content"));
        Tap("MessageBox/ButtonOK");
        Assert.True(Game.Until(() => entry.Times.text == Lang("dungeonentry_timesleft", 3, 3) && !entry.BuyTimes.gameObject.activeSelf), "the times come back");
        Synced();
        Assert.Equal(gold - 20, St.player.gold);
        Assert.Equal(1, St.dungeons.Find(d => d.dungeon_id == 201).reset);
    }

    [Fact]
    public void ChapterChest_ReachedOpensAndItsRewardLands_LockedShowsItsRewards()
    {
        SetDungeons();
        // Chest 1 is marked as not yet taken on the server; the client then asks for chest states
        // again and waits until its net buffer is empty, so both sides agree before the map opens.
        Server(s => s.chests_got.Remove(1));
        mySingleton<MyNetManager>.Instance.dungeonController.GetChestState();
        Assert.True(Game.Until(() => MyNetManager.Instance.BufferIsEmpty));
        UIDungeons ui = OpenDungeons();
        Tap(ui.LeftButton);
        Assert.True(Game.Until(() => Map(ui).transform.parent.name == "chapter_1_1"));
        UIDungeonChapterChest locked = Map(ui).Chests.Single(c => c.ID == 2);
        Tap(locked.GetComponent<tk2dUIItem>());
        // The tip panel sits in a private field and is read by reflection; the locked chest 2
        // lists 50 gold among its rewards.
        ChapterChestTips tips = (ChapterChestTips)typeof(UIDungeonChapterChest).GetField("_tips", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(locked);
        Assert.Contains(tips.GetComponentsInChildren<UIAwardItems>(), a => a.type == AwardItemType.awardsmall_gold && a.Count.text == "x50");
        // A copied chest given the same data must also build its tip panel when tapped.
        UIDungeonChapterChest copy = (UIDungeonChapterChest)UnityEngine.Object.Instantiate(locked);
        copy.SetNodeData(locked.Data);
        Tap(copy.UIItem);
        Assert.NotNull(typeof(UIDungeonChapterChest).GetField("_tips", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(copy));
        UnityEngine.Object.Destroy(copy.gameObject);

        // Chest 1 is reached but not taken, so it is current. Opening it shows coin x500, adds 500
        // coin on the server and puts one goods 101 in the backpack, after which the chest shows
        // as passed.
        UIDungeonChapterChest chest = Map(ui).Chests.Single(c => c.ID == 1);
        Assert.Equal(UIDungeonChapterNodeState.Current, chest.State);
        int coin = St.player.coin, equips = Bag(101);
        Tap(chest.GetComponent<tk2dUIItem>());
        UIAwardPanel panel = Shows<UIAwardPanel>();
        Assert.Contains(panel.GetComponentsInChildren<UIAwardItems>(true), a => a.type == AwardItemType.awardsmall_coin && a.Count.text == "x500");
        Synced();
        Assert.Equal(coin + 500, St.player.coin);
        Assert.True(Game.Until(() => Bag(101) == equips + 1), "the equipment lands in the backpack");
        Tap(panel.Button);
        Assert.True(Game.Until(() => Map(ui).Chests.Single(c => c.ID == 1).State == UIDungeonChapterNodeState.Passed), "the chest shows opened");
    }

    [Fact]
    public void WeekdayDungeon_OpensOnlyOnItsDays_ShowsItsDifficulties()
    {
        SetDungeons();
        // DayOfWeek gives 0 for Sunday, so Sunday is turned into 7 before comparing with
        // open_week, while Monday stays 1.
        int week = (int)GameUtility.GetDateTime(ServerTime.Time).DayOfWeek;
        week = week == 0 ? 7 : week;
        UIDungeons ui = OpenDungeons();
        // Exactly one special item must be open today and one closed; Single throws otherwise.
        UIDungeonSpecItem open = ui.GetComponentsInChildren<UIDungeonSpecItem>().Single(i => Dungeons.GetChapter(i.ChapterID, i.Type).Value.First.Value.dungeonConfig.open_week.Contains(week));
        UIDungeonSpecItem closed = ui.GetComponentsInChildren<UIDungeonSpecItem>().Single(i => i != open);
        // Tapping the closed item opens no difficulty screen.
        Tap(closed.UIItem);
        Player.Wait(0.5f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<UIDungeonDifficulty>());

        Tap(open.UIItem);
        UIDungeonDifficulty difficulty = Shows<UIDungeonDifficulty>();
        // The open item lists three difficulties costing 6, 8 and 10 energy, with 2 of 2 times
        // left, and its first difficulty leads to the entry of the chapter's first dungeon.
        Assert.Equal(new[] { "难度1", "难度2", "难度3" }, difficulty.Content.Items.Select(i => ((UIDungeonDifficultyItem)i).TextDifficulty.text));
        Assert.Equal(new[] { "6", "8", "10" }, difficulty.Content.Items.Select(i => ((UIDungeonDifficultyItem)i).TextEnergyCost.text));
        Assert.Equal(Lang("dungeonentry_timesleft", 2, 2), difficulty.Desc.text);
        Tap(((UIDungeonDifficultyItem)difficulty.Content.Items[0]).UIItem);
        UIDungeonEntry entry = Shows<UIDungeonEntry>();
        Assert.Equal(Dungeons.GetChapter(open.ChapterID, DungeonType.Activity).Value.First.Value.dungeonConfig.name, entry.Text_Title.text);
    }

    [Fact]
    public void DropQuery_ListsTheDungeonsThatDropAGoods_AndLeadsToOne()
    {
        SetDungeons();
        // SetData(201, 9) asks where goods 201 drops, with 9 wanted, which shows as (owned/9).
        UIDropQuery query = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_DropQuery) as UIDropQuery;
        query.SetData(201, 9);
        query = Shows<UIDropQuery>();
        Assert.True(Game.Until(() => query.Content.Items.Count == 4));
        // Four dungeons drop it, in this order: 101, 105, 201 and 203. Only the elite 201 shows a
        // times count, 0 of 3 in the seed.
        Assert.Equal(new[] { 101, 105, 201, 203 }, Dungeons.GetDropQuery(201).Select(d => d.dungeonConfig.id));
        Assert.Equal("(" + Bag(201) + "/9)", query.TextCount.text);
        List<UIDropQueryItem> rows = query.Content.Items.Cast<UIDropQueryItem>().ToList();
        Assert.Equal(new[] { "", "", "0/3", "" }, rows.Select(i => i.Count.text));
        Assert.Equal(Lang("dungeon_elite"), rows[3].Type.text);
        // The fourth row, elite 203, is not reached yet, so tapping it only shows the locked tint.
        Tap(rows[3].UIItem);
        Assert.Equal(Lang("drop_query_locked"), mySingleton<MyUIManager>.Instance.UI_TextTint.Text.text);
        // With only 301 known, 201 counts as not reached too; the tint text is emptied first, so
        // the assert sees a new message rather than the previous one.
        SetDungeons(D(301, 1, 1));
        mySingleton<MyUIManager>.Instance.UI_TextTint.Text.text = "";
        Tap(rows[2].UIItem);
        Assert.Equal(Lang("drop_query_locked"), mySingleton<MyUIManager>.Instance.UI_TextTint.Text.text);
        SetDungeons();

        // The first row, 101, opens the dungeon map in its query form, with the hand on the first
        // node.
        Tap(rows[0].UIItem);
        UIDungeons map = Shows<UIDungeons>();
        Assert.Equal(UIConfig.ui_QueryDungeons, map.Name);
        Assert.True(Game.Until(() => Map(map).Hand.gameObject.activeSelf && Map(map).Hand.transform.parent == Map(map).Nodes[0].transform), "the hand points at the dungeon");
    }

    [Fact]
    public void DungeonRules_NodeStatesTimesLeftAndResetCost()
    {
        // With 101 at three stars and 102 at one, 102 is current and 103 next in the normal line,
        // while the elite line starts at 201.
        SetDungeons(D(101, 3, 1), D(102, 1, 1));
        Assert.Equal(103, Dungeons.GetDungeonNext(DungeonType.Normal).Value.dungeonConfig.id);
        Assert.Equal(102, Dungeons.GetDungeonCurrent(DungeonType.Normal).Value.dungeonConfig.id);
        Assert.Equal(201, Dungeons.GetDungeonNext(DungeonType.Elite).Value.dungeonConfig.id);
        // When only 301 is known, the normal line starts again at 101, elite has no next dungeon,
        // and 201 is its current one.
        SetDungeons(D(301, 1, 1));
        Assert.Equal(101, Dungeons.GetDungeonNext(DungeonType.Normal).Value.dungeonConfig.id);
        Assert.Null(Dungeons.GetDungeonNext(DungeonType.Elite));
        Assert.Equal(201, Dungeons.GetDungeonCurrent(DungeonType.Elite).Value.dungeonConfig.id);

        DungeonInfo elite = Dungeons.GetDungeonInfo(201);
        // With one reset already made on 201, the next reset takes reset_cost[1] gold, the entry
        // for the second reset, and the server then counts reset 2.
        SetDungeons(D(101, 3, 1), D(201, 3, 6, 1));

        int gold = St.player.gold;
        mySingleton<MyNetManager>.Instance.dungeonController.ResetTimes(201);
        Assert.True(Game.Until(() => St.dungeons.Find(d => d.dungeon_id == 201).reset == 2));
        Assert.Equal(gold - elite.reset_cost[1], St.player.gold);
        // With 10 gold and two resets made, the reset is refused with error 3 and the count stays
        // 2.
        Server(s => s.player.gold = 10);
        SetDungeons(D(101, 3, 1), D(201, 3, 9, 2));
        mySingleton<MyNetManager>.Instance.dungeonController.ResetTimes(201);
        Assert.True(Game.Until(() => Tint(3)), "not enough gold");
        Assert.Equal(2, St.dungeons.Find(d => d.dungeon_id == 201).reset);
    }

    // ---- battle (issue 11) ----

    [Fact]
    public void Battle_FormationToVictory_WavesUltimateAndBackToTownWithTheDrops()
    {
        SetDungeons();
        // The team 101, 102, 103 is set ahead, so the team screen opens with those three placed.
        mySingleton<MyHeroManager>.Instance.SetHeroFormation(BattleType.Normal, new[] { 101, 102, 103, 0, 0 });
        UIDungeons ui = OpenDungeons();
        // Node 1 of the first-shown chapter is the current dungeon, 105, whose stars are checked
        // after the battle.
        UIDungeonEntry entry = OpenEntry(Map(ui).Nodes[1]);
        Tap(entry.EnterButton);
        UIEmbattle embattle = Shows<UIEmbattle>();
        Assert.Equal(new[] { 101, 102, 103 }, embattle.HeroContainer.GetComponentsInChildren<UIEmbattleHero>().Select(h => h.HeroInfo.id).OrderBy(x => x));
        UIEmbattleHero bucket = embattle.HeroContainer.GetComponentsInChildren<UIEmbattleHero>().First(h => h.HeroInfo.id == 102);
        // Tapping a placed hero takes it off the team, leaving two; tapping it in the list puts it
        // back.
        Tap(bucket.UIItem);
        Assert.Equal(2, embattle.HeroContainer.GetComponentsInChildren<UIEmbattleHero>().Length);
        Tap(embattle.Content.Items.Cast<UIEmbattleHero>().First(h => h.HeroInfo.id == 102).UIItem);
        Assert.True(Game.Until(() => embattle.HeroContainer.GetComponentsInChildren<UIEmbattleHero>().Length == 3));
        int energy = St.player.energy, coin = St.player.coin, frags = Bag(201);
        Tap(embattle.StartButton);

        BattleSceneObject scene = Battle();
        // A halo with one attribute-up effect is added to the scene. After the second wave enters,
        // every enemy must carry that state, so the halo also reaches units spawned later.
        scene.AddHaloSkill(new SkillLvConfigInfo { id = 9901, config = new SkillConfig { obj = 1 }, effects = new List<EffectConfigInfo> { new EffectConfigInfo { type = 4, state = (int)global::State.AttrUp } } }, (int)BattleGroup.Left);
        Assert.Equal(3, MyBattleManager.Instance.leftHeros.Count);
        Assert.Equal("1/3", scene.GetComponentInChildren<UIGroupBattle>().Text_Stage.text);
        Hero knight = MyBattleManager.Instance.leftHeros.First(h => h.id == 101);
        // Waits until the knight's portrait exists and some enemy is within 400 in x of the
        // knight's default position.
        Assert.True(Game.Until(() => knight.uiHero != null && MyBattleManager.Instance.rightHeros.Any(m => Mathf.Abs(m.DefaultPosition.x - knight.DefaultPosition.x) < 400), 20), "the units walk in");
        // 1000 mana fills the knight, which enables its portrait; tapping the portrait casts the
        // ultimate, and the mana drops.
        knight.AddMp(1000);
        Assert.True(Game.Until(() => knight.uiHero.UIItem.enabled, 20), "a full-mana portrait can be tapped");
        Tap(knight.uiHero.UIItem);
        Assert.True(knight.Mp < 1000, "the ultimate spends the mana");
        Assert.True(Game.Until(() => Game.Active("BattleScene/NextBattle"), 60), "the first wave falls");
        Start.Tap("BattleScene/NextBattle");
        Assert.True(Game.Until(() => scene.GetComponentInChildren<UIGroupBattle>().Text_Stage.text == "2/3" && MyBattleManager.Instance.rightHeros.Count > 0, 30), "the next wave comes");
        Assert.True(MyBattleManager.Instance.rightHeros.All(m => m.buffState.Contains((int)global::State.AttrUp)), "the halo takes the new wave");

        FightToEnd();
        // Winning 105 shows +30 exp, 200 coin and drops 201 then 107 for the three heroes. The
        // server has spent 6 energy, added 200 coin and given at least two stars.
        UIBattleSucc succ = Shows<UIBattleSucc>();
        Assert.Equal("Lv." + St.player.level, succ.TextLevel.text);
        Assert.Equal("+30", succ.TextExp.text);
        Assert.Equal("200", succ.TextCoin.text);
        Assert.Equal(new[] { "Item201", "Item107" }, succ.Drops.Items.Select(i => Sprite(((UIBattleDropItem)i).Icon)));
        Assert.Equal(3, succ.Heroes.Items.Count);
        Assert.True(St.dungeons.Find(d => d.dungeon_id == 105).star >= 2);
        Assert.Equal(energy - 6, St.player.energy);
        Assert.Equal(coin + 200, St.player.coin);

        // Back in town, the client's backpack and dungeon state have caught up with the win.
        BackToTown(succ.ButtonContinue);
        Assert.True(Game.Until(() => Bag(201) == frags + 1), "the backpack has the drops");
        Assert.True(Dungeons.GetDungeonState(105).Value.dungeonState.star > 0);
    }

    static BattleSceneObject EnterDungeon(int id, params int[] heroes)
    {
        // Sets the team and sends the enter request straight away, skipping the map and team
        // screens; heroes takes five slots, with 0 for an empty one.
        mySingleton<MyHeroManager>.Instance.SetHeroFormation(BattleType.Normal, heroes);
        mySingleton<MyNetManager>.Instance.dungeonController.EnterDungeonRequest(id, BattleType.Normal, heroes);
        return Battle();
    }

    [Fact]
    public void Battle_PauseResumes_TimeOutLoses()
    {
        SetDungeons();
        int energy = St.player.energy;
        BattleSceneObject scene = EnterDungeon(101, 102, 0, 0, 0, 0);
        Tap("BattleScene/HUD/Pause");
        UIBattleMenu menu = Shows<UIBattleMenu>();
        // Pausing stops time (scale 0), and Resume sets it back to 1.
        Assert.Equal(0, Time.timeScale);
        Tap(menu.ButtonResume);
        Assert.Equal(1, Time.timeScale);

        // The private fightTimer is set to half a second by reflection, so the battle runs out of
        // time. The loss clears the server's battle_dungeon, spends no energy and keeps 101's
        // three stars.
        typeof(BattleSceneObject).GetField("fightTimer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene, 0.5f);
        UIBattleFail fail = Shows<UIBattleFail>();
        Assert.Equal(0, St.battle_dungeon);
        Assert.Equal(energy, St.player.energy);
        Assert.Equal(3, St.dungeons.Find(d => d.dungeon_id == 101).star);
        BackToTown(fail.ButtonContinue);
    }

    [Fact]
    public void Battle_BackRowsAttackBeforeTheyAreHit()
    {
        SetDungeons();
        EnterDungeon(105, 101, 102, 103, 0, 0);
        // Collects the row 3 units of both sides, four in all. Each is recorded on a frame where
        // it has attacked but not yet been hit, and the wait ends once all four are recorded.
        List<Hero> back = MyBattleManager.Instance.leftHeros.Concat(MyBattleManager.Instance.rightHeros).Where(h => h.heroFightInfo.row == 3).ToList();
        Assert.Equal(4, back.Count);
        HashSet<Hero> attacked = new HashSet<Hero>();
        Assert.True(Game.Until(() =>
        {
            foreach (Hero h in back)
                if (h.attackCount > 0 && h.hitCount == 0)
                    attacked.Add(h);
            return attacked.Count == back.Count;
        }, 30), "游侠, 法师 and the enemy mages attack before they are hit");
    }

    [Fact]
    public void FindSkillTarget_AnAreaSkillTakesOnlyTheEnemiesInItsRange_ANormalAttackTheNearestAnywhere()
    {
        MyBattleManager battle = MyBattleManager.Instance;
        Hero knight = Unit(100, 0), near = Unit(100, 0), far = Unit(100, 0);
        knight.group = (int)BattleGroup.Left;
        near.group = far.group = (int)BattleGroup.Right;
        near.buffState = new List<int>();
        far.buffState = new List<int>();
        knight.DefaultPosition = new Vector3(-100, 0, 0);
        near.DefaultPosition = new Vector3(100, 0, 0);
        far.DefaultPosition = new Vector3(590, 0, 0);
        battle.leftHeros.Add(knight);
        battle.rightHeros.AddRange(new[] { far, near });
        try
        {
            // The knight stands at x -100: near at 100 is 200 away and far at 590 is 690 away, so
            // area skill 1011 takes only near.
            Assert.Equal(new object[] { near }, mySingleton<MySkillManager>.Instance.FindSkillTarget(knight, 1011, (int)BattleGroup.Left).ToArray());
            // Moved to 140, far is 240 away and is taken too.
            far.DefaultPosition = new Vector3(140, 0, 0);
            Assert.Equal(new object[] { near, far }, mySingleton<MySkillManager>.Instance.FindSkillTarget(knight, 1011, (int)BattleGroup.Left).ToArray());
            // Near at 348 (448 away) and far at 590 are both out of range, so the area skill finds
            // nobody, while normal attack 1 still takes the nearest enemy.
            near.DefaultPosition = new Vector3(348, 0, 0);
            far.DefaultPosition = new Vector3(590, 0, 0);
            Assert.Empty(mySingleton<MySkillManager>.Instance.FindSkillTarget(knight, 1011, (int)BattleGroup.Left));
            Assert.Equal(new object[] { near }, mySingleton<MySkillManager>.Instance.FindSkillTarget(knight, 1, (int)BattleGroup.Left).ToArray());
        }
        finally
        {
            // The units are taken off the battle lists in every case, so later tests do not meet
            // them.
            battle.leftHeros.Clear();
            battle.rightHeros.Clear();
        }
    }

    [Fact]
    public void FirstBattle_ANewPlayerGoesFromTheLoadingScreenIntoTheFirstBattle_WinsAndReachesTown()
    {
        // Level 1, exp 0 and no state for dungeon 1 set up a new player; entering the city then
        // starts the First battle.
        Server(s => { s.player.level = 1; s.player.exp = 0; Me.SetData(s.player); s.dungeons.RemoveAll(d => d.dungeon_id == 1); });
        int coin = St.player.coin;
        try
        {
            GameStart.EnterCity();
            Battle();
            Assert.Equal(BattleType.First, MyBattleManager.Instance.battleType);
            // The player's side is the configured first monsters, and the enemies are 101 twice,
            // 102 and 103.
            Assert.Equal(mySingleton<MyHeroManager>.Instance.FirstMonsters.Keys.OrderBy(x => x), MyBattleManager.Instance.leftHeros.Select(h => h.id).OrderBy(x => x));
            Assert.Equal(new[] { 101, 101, 102, 103 }, MyBattleManager.Instance.rightHeros.Select(h => h.id).OrderBy(x => x));

            FightToEnd();
            UIBattleSucc succ = Shows<UIBattleSucc>();
            // The win pays 50 exp and 300 coin at level 1. The town HUD then shows the new coin
            // value in quotes, and the next login no longer counts as new.
            Assert.Equal("Lv.1", succ.TextLevel.text);
            Assert.Equal("+50", succ.TextExp.text);
            Assert.Equal("300", succ.TextCoin.text);
            BackToTown(succ.ButtonContinue);
            Assert.Equal(50, Me.exp);
            Assert.Equal(coin + 300, Me.coin);
            Assert.Contains("\"" + Me.coin + "\"", Start.Show(Start.Find("City/HUD/Infos")));
            Assert.False(GameStart.IsNewPlayer, "the next login goes to town");
        }
        finally
        {
            // Level 10 and exp 0 are restored on both sides even when an assert fails.
            Server(s => { s.player.level = 10; s.player.exp = 0; Me.SetData(s.player); });
        }
    }

    static Hero Unit(int atk, int def, int dodge = 0, int hit = 0)
    {
        // Each unit is built on an inactive object with 1000 max hp; atk sets both physical and
        // magic attack, and def sets both defences.
        GameObject go = new GameObject("unit");
        go.SetActive(false);
        Hero hero = go.AddComponent<Hero>();
        hero.heroFightInfo = new HeroFightInfo { hpMax = 1000, heroData = new p_hero { phy_att = atk, mag_att = atk, phy_def = def, mag_def = def, dodge = dodge, hit = hit } };
        return hero;
    }

    [Fact]
    public void CalculateDamage_DefenceReduces_HealAndDodgeBranches()
    {
        MyBattleManager battle = MyBattleManager.Instance;
        SkillLvConfigInfo attack = mySingleton<MySkillManager>.Instance.GetSkillConfig(1);
        GameUtility.DamageType type;
        ArrayList buffs;
        // Attack skill 1 with 100 attack gives about 50 (47 to 53) against 1000 defence and about
        // 100 (95 to 105) against none. So 1000 defence halves it, and a small spread is allowed.
        int dmg = battle.CalculateDamage(Unit(100, 0), Unit(0, 1000), attack, attack.effects, out type, out buffs);
        Assert.Equal(GameUtility.DamageType.Damage, type);
        Assert.InRange(dmg, 47, 53);
        Assert.InRange(battle.CalculateDamage(Unit(100, 0), Unit(0, 0), attack, null, out type, out buffs), 95, 105);

        SkillLvConfigInfo heal = mySingleton<MySkillManager>.Instance.GetSkillConfig(1021);
        // Heal skill 1021 gives exactly 100, the healer's attack, and reports Heal.
        Assert.Equal(100, battle.CalculateDamage(Unit(100, 0), Unit(0, 0), heal, heal.effects, out type, out buffs));
        Assert.Equal(GameUtility.DamageType.Heal, type);

        SkillLvConfigInfo bash = mySingleton<MySkillManager>.Instance.GetSkillConfig(2011);
        // MyRandom is seeded with 7. Of 40 bash hits on a unit with dodge 6000, 10 to 30 must be
        // dodged with 0 damage and no buffs, and the rest deal 142 to 158.
        MyRandom.SetSeed(7);
        int dodged = 0;
        for (int i = 0; i < 40; i++)
        {
            dmg = battle.CalculateDamage(Unit(100, 0), Unit(0, 0, 6000), bash, bash.effects, out type, out buffs);
            if (type == GameUtility.DamageType.Dodge)
            {
                dodged++;
                Assert.Equal(0, dmg);
                Assert.Empty(buffs);
            }
            else
                Assert.InRange(dmg, 142, 158);
        }
        Assert.InRange(dodged, 10, 30);

        Hero held = Unit(100, 0);
        held.buffState = new List<int>();
        held.buffList = new List<IBuff>();
        // A halo of attribute-up value 50 that is added, removed and added again leaves attack at
        // 150, counted once; the last removal brings it back to 100.
        EffectConfigInfo up = new EffectConfigInfo { type = 4, state = (int)global::State.AttrUp, param = 1, value = 50 };
        held.AddHaloBuff(9902, up);
        held.RemoveHaloBuff(9902);
        held.AddHaloBuff(9902, up);
        Assert.Equal(150, held.heroFightInfo.heroData.phy_att);
        held.RemoveHaloBuff(9902);
        Assert.Equal(100, held.heroFightInfo.heroData.phy_att);
    }

    // ---- tower (issue 17) ----

    static UITower OpenTower()
    {
        Tap("Earth/ui_Tower");
        UITower ui = Shows<UITower>();
        // Waits until the times-left text is filled before returning the screen.
        Assert.True(Game.Until(() => ui.TimesLeft.text != ""));
        return ui;
    }

    /// <summary>
    /// Reads the private _state field by reflection and returns its name, such as Passed, Current,
    /// CurrentChest or Locked.
    /// </summary>
    static string FloorState(UITowerItem item) { return typeof(UITowerItem).GetField("_state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item).ToString(); }

    [Fact]
    public void Tower_TeamTipFightWinsTheFloor_ChestOpensAndMovesOn()
    {
        // The server is at tower index 2, state 1, with hero 102 at 0 hp. The first item is
        // skipped, so floor 1 shows passed, floor 2 current and floors 3 to 5 locked.
        Server(s => { s.tower_index = 2; s.tower_state = 1; s.tower_heroes.Clear(); s.tower_enemies.Clear(); s.tower_heroes.Add(new p_hero_attr { id = 102, hp = 0 }); });
        UITower ui = OpenTower();
        Assert.Equal(new[] { "Passed", "Current", "Locked", "Locked", "Locked" }, ui.Items.Skip(1).Select(FloorState));
        Tap(ui.Items[2].UIItem);
        TowerEnemyTips tips = null;
        // Tapping the current floor shows its team of three.
        Assert.True(Game.Until(() => (tips = ui.GetComponentInChildren<TowerEnemyTips>()) != null && tips.Heroes.Items.Count == 3), "the floor's team shows");
        Assert.Equal("守卫2", tips.Text_Name.text);
        Tap(tips.ButtonFight);
        UIEmbattle embattle = Shows<UIEmbattle>();
        // The 0-hp hero is marked dead, and tapping every listed hero never puts it on the team.
        Assert.True(embattle.Content.Items.Cast<UIEmbattleHero>().Single(h => h.HeroInfo.id == 102).DeadText.gameObject.activeSelf);
        foreach (UIEmbattleHero hero in embattle.Content.Items.Cast<UIEmbattleHero>().ToList())
            Tap(hero.UIItem);
        Assert.DoesNotContain(embattle.HeroContainer.GetComponentsInChildren<UIEmbattleHero>(), h => h.HeroInfo.id == 102);
        Tap(embattle.StartButton);

        Battle();
        Assert.Equal(BattleType.Tower, MyBattleManager.Instance.battleType);
        // The enemies are the server's team for floor 2, and winning sets tower_state to 2.
        Assert.Equal(GameServer.Adventure.Team(2).hero_list.Select(h => h.id), MyBattleManager.Instance.rightHeros.Select(h => h.id).OrderBy(x => x));
        FightToEnd();
        UIBattleSucc succ = UnityEngine.Object.FindObjectOfType<UIBattleSucc>();
        Assert.NotNull(succ);
        Assert.Equal(2, St.tower_state);
        BackToTown(succ.ButtonContinue);

        // Back in the tower, floor 2 offers its chest. The chest pays 200 coin and 20 tower coin,
        // and then floor 3 becomes current.
        ui = Shows<UITower>();
        Assert.True(Game.Until(() => FloorState(ui.Items[2]) == "CurrentChest"), "the won floor has its chest");
        int coin = St.player.coin, towerCoin = St.player.coin_tower;
        Tap(ui.Items[2].Bubble.UIItem);
        Shows<UIAwardPanel>();
        Synced();
        Assert.Equal(coin + 200, St.player.coin);
        Assert.Equal(towerCoin + 20, St.player.coin_tower);
        Assert.True(Game.Until(() => FloorState(ui.Items[3]) == "Current" && FloorState(ui.Items[2]) == "Passed"), "the next floor is current");
    }

    [Fact]
    public void Tower_ResetAsksAndStartsAgain_UntilNoResetsLeft()
    {
        // At index 4 in state 2 with one reset left, floors 1 to 3 are passed and floor 4 waits on
        // its chest.
        Server(s => { s.tower_index = 4; s.tower_state = 2; s.tower_reset_times = 1; s.tower_heroes.Add(new p_hero_attr { id = 101, hp = 0 }); });
        UITower ui = OpenTower();
        Assert.Equal(new[] { "Passed", "Passed", "Passed", "CurrentChest", "Locked" }, ui.Items.Skip(1).Select(FloorState));
        Assert.Equal(Lang("tower_timesleft", 1), ui.TimesLeft.text);
        // Reset asks first. After OK, floor 1 is current, no resets are left, and hero 101's hp
        // record is gone.
        Tap(ui.ButtonReset);
        Assert.True(Game.Until(() => Game.Active("StaticGameUI/MessageBox")));
        Assert.Equal(Lang("tower_reset_tint"), Text("MessageBox/Content"));
        Tap("MessageBox/ButtonOK");
        Assert.True(Game.Until(() => FloorState(ui.Items[1]) == "Current" && ui.TimesLeft.text == Lang("tower_timesleft", 0)), "the tower starts again");
        Assert.Equal(new[] { "Current", "Locked", "Locked", "Locked", "Locked" }, ui.Items.Skip(1).Select(FloorState));
        Assert.Null(mySingleton<MyTowerManager>.Instance.GetHeroAttr(101));
        // With no resets left, Reset asks nothing.
        Tap(ui.ButtonReset);
        Player.Wait(0.5f);
        Assert.False(Game.Active("StaticGameUI/MessageBox"));

        // Floor 402 is not the current floor, so the server refuses it with error 0.
        mySingleton<MyNetManager>.Instance.towerController.EnterTowerBattle(402, new[] { 101, 0, 0, 0, 0 }, BattleType.Tower);
        Assert.True(Game.Until(() => Tint(0)), "a floor that is not current is refused");
    }

    // ---- treasure chests (issue 15) ----

    [Fact]
    public void Chests_ComeWithTheLoginData_TheBuildingShowsAFreeDraw()
    {
        // The server has chest 1 with no next free time, while the client's chest list is emptied,
        // which hides the building's dot.
        Server(s => { s.chests.Clear(); s.chests.Add(new t_goods_treasurebox_info { box_id = 1 }); });
        mySingleton<MyChestManager>.Instance.InitChestInfo(new List<t_goods_treasurebox_info>());
        GameObject dot = Player.FindPath("City/Scene/Earth/ui_Chest/RedDot");
        Assert.True(Game.Until(() => !dot.activeSelf));
        // The preload task, run alone in a task queue, brings the chests down again, and the dot
        // comes back.
        Misc.Core.Tasks.TaskQueue login = new Misc.Core.Tasks.TaskQueue();
        login.Add(new PreloadingDataTask());
        login.Run();
        Assert.True(Game.Until(() => login.AllFinished && dot.activeSelf), "the chest building's dot shows");
    }

    [Fact]
    public void Chest_DrawsFreeWhenItsTimeHasCome_ThenForItsPrice_TimesOneAndTen()
    {
        // Chest 1 is free now. Chest 2's free draw is an hour away, so it shows its price of 100
        // and a timer.
        Server(s => { s.chests.Clear(); s.chests.Add(new t_goods_treasurebox_info { box_id = 1 }); s.chests.Add(new t_goods_treasurebox_info { box_id = 2, free_next_time = SState.Now + 3600 }); });
        Tap("Earth/ui_Chest");
        UIChest ui = Shows<UIChest>();
        UIChestItem coinBox = ui.GetComponentsInChildren<UIChestItem>().Single(c => c.ChestID == 1), goldBox = ui.GetComponentsInChildren<UIChestItem>().Single(c => c.ChestID == 2);
        Assert.True(Game.Until(() => coinBox.CostTimes1.text == Lang("chest_free")), "the coin box is free");
        Assert.Equal("100", goldBox.CostTimes1.text);
        Assert.True(goldBox.TimerCounter.gameObject.activeSelf);

        int coin = St.player.coin, goods = St.goods.Sum(g => g.num);
        // The free draw costs no coin, adds goods and pushes chest 1's next free time past now;
        // Once more then costs 1000.
        Tap(coinBox.ButtonOpen);
        Tap(coinBox.ButtonTimes1);
        UIChestOpen open = Shows<UIChestOpen>();
        Assert.True(Game.Until(() => open.ItemContainer.GetComponentsInChildren<UIChestGoodsItem>().Length == 1), "the drawn goods shows");
        Assert.Equal(coin, St.player.coin);
        Assert.True(St.goods.Sum(g => g.num) > goods, "the goods are added");
        Assert.True(St.chests.Find(c => c.box_id == 1).free_next_time > SState.Now);
        Tap(open.ButtonOncemore);
        Assert.True(Game.Until(() => St.player.coin == coin - 1000), "the second draw costs its price");

        Synced();
        coin = St.player.coin;
        Tap(open.ButtonClose);
        // Ten draws are charged 9000, not 10 × 1000, and show ten goods.
        Tap(coinBox.ButtonTImes10);
        open = Shows<UIChestOpen>();
        Assert.True(Game.Until(() => open.ButtonClose.gameObject.activeInHierarchy && open.ItemContainer.GetComponentsInChildren<UIChestGoodsItem>().Length == 10), "ten goods show");
        Assert.Equal(coin - 9000, St.player.coin);
        Synced();

        int gold = St.player.gold;
        Tap(open.ButtonClose);
        Tap(goldBox.ButtonOpen);
        // A gold draw costs 100 gold. A hero card may come first, so any card reveal is closed
        // while waiting for the open screen.
        Tap(goldBox.ButtonTimes1);
        Assert.True(Game.Until(() => St.player.gold == gold - 100), "the gold box costs gold");
        Assert.True(Game.Until(() =>
        {
            UICardAcquired card = UnityEngine.Object.FindObjectOfType<UICardAcquired>();
            if (card != null && card.IsActived)
                card.Close();
            open = UnityEngine.Object.FindObjectOfType<UIChestOpen>();
            return open != null && open.IsActived && open.ButtonClose.gameObject.activeInHierarchy;
        }, 30), "the goods show (a hero card after its reveal)");
        Synced();

        // With 50 gold, ten gold draws are refused with error 3, and the gold is untouched.
        Server(s => s.player.gold = 50);
        mySingleton<MyNetManager>.Instance.goodsController.ChestDrawLottery(2, 10);
        Assert.True(Game.Until(() => Tint(3)), "not enough gold");
        Assert.Equal(50, St.player.gold);
    }

    /// <summary>Draws the last goods of each pool: the gold chest's last is a hero card.</summary>
    class LastPick : System.Random { public override int Next(int max) { return max - 1; } }

    [Fact]
    public void Chest_AHeroCardDrawnShowsItsRevealAndIsUsed()
    {
        // Whether hero 5 was owned and how many goods 505 there were are kept, so the cleanup can
        // put them back.
        bool owned = false;
        int stones = 0;
        Server(s =>
        {
            s.chests.Clear();
            s.chests.Add(new t_goods_treasurebox_info { box_id = 2, free_next_time = SState.Now + 3600 });
            s.goods.RemoveAll(g => g.goods_tid == 605);
            owned = s.heroes.Exists(h => h.hero_tid == 5);
            stones = s.CountGoods(505);
            // The server's private _random becomes LastPick, so the gold chest gives its last
            // goods, card 605. Any 605 left from before is removed first, so the check below sees
            // only this draw.
            typeof(SState).GetField("_random", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(s, new LastPick());
        });
        Tap("Earth/ui_Chest");
        UIChestItem goldBox = Shows<UIChest>().GetComponentsInChildren<UIChestItem>().Single(c => c.ChestID == 2);
        Tap(goldBox.ButtonOpen);
        Tap(goldBox.ButtonTimes1);
        UICardAcquired card = Shows<UICardAcquired>();
        Assert.Equal(605, card.Current.TypeId);
        // Tapping the card reveals it as its hero or as stones; the server must have used the
        // card, so no 605 stays in its goods.
        Tap(card.SimulateItem);
        Assert.True(Game.Until(() => card.HeroContainer.activeSelf || card.StoneContainer.activeSelf), "the card turns into its hero or stones");
        // Read under the server lock, which is also held while requests change the state.
        lock (SState.Lock)
            Assert.DoesNotContain(St.goods, g => g.goods_tid == 605);
        Server(s =>
        {
            // Cleanup sets the random back, removes hero 5 if it was new and resets goods 505 to
            // the old count; the client then fetches heroes and backpack again and waits for its
            // net buffer to empty.
            typeof(SState).GetField("_random", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(s, null);
            if (!owned)
                s.heroes.RemoveAll(h => h.hero_tid == 5);
            s.goods.RemoveAll(g => g.goods_tid == 505);
            if (stones > 0)
                s.AddGoods(505, stones);
        });
        MyNetManager.Instance.heroController.GetHeroList();
        MyNetManager.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
        Assert.True(Game.Until(() => MyNetManager.Instance.BufferIsEmpty));
    }
}
