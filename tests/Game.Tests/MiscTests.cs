/*
 * Tests the town's features end to end against the in-process game server. Each test changes the
 * server State through Server(...), then opens screens by tapping scene paths and polls with
 * Game.Until until the client UI and managers catch up. St reads the server's state and Me reads
 * the client's PlayerInfo singleton, so many asserts compare the two sides after a request. The
 * constructor enters town and calls Dispose, and xUnit calls Dispose again after each test. Every
 * test therefore starts in the city with tutorials ended, screens closed and no message box open.
 * Tests that set client manager fields directly save them and restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using proto;
using UnityEngine;
using Xunit;
using SState = GameServer.State;
using static Screens;

/// <summary>Mail, tasks, to-do list, sign-in, shop, Midas, energy, charge, arena, player panel and notices
/// (issues 12-16, 18): each job from the town's HUD, menu or building, on the shipped data.</summary>
public class MiscTests : IDisposable
{
    /// <summary>
    /// St and Me are shorthands for the server-side state and the client-side player singleton. A
    /// typical test sets one side and waits for the other to match.
    /// </summary>
    static SState St { get { return Game.Server.State; } }
    static PlayerInfo Me { get { return mySingleton<PlayerInfo>.Instance; } }

    /// <summary>
    /// xUnit creates a fresh instance per test, so each test enters town and then runs the same
    /// reset that follows it.
    /// </summary>
    public MiscTests()
    {
        Game.EnterTown();
        Dispose();
    }

    public void Dispose()
    {
        Game.EndTutorials();
        // A test that ended in another scene, such as a battle, is brought back through the
        // loading screen. The wait has a longer limit of 30 and ends only once the city scene is
        // loaded and its HUD info bar is active.
        if (Application.loadedLevel != GameStart.CityScene)
        {
            (mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(GameStart.CityScene, null);
            Assert.True(Game.Until(() => Application.loadedLevel == GameStart.CityScene && Game.Active("City/HUD/Infos"), 30), "the town shows again");
        }
        // Screens close first. Then any message box left up is answered with OK, so no pending
        // question carries into the next test.
        Game.CloseScreens();
        if (mySingleton<MyUIManager>.Instance.UI_MessageBox.gameObject.activeSelf)
            Start.Tap("MessageBox/ButtonOK");
        // Two frames let the closes and destroys settle.
        Player.Frames(2);
    }

    // ---- driving the screens ----

    static T Items<T>(GridLayout grid, int i) where T : UIGridItem { return (T)grid.Items[i]; }

    /// <summary>
    /// True only while the static message box is shown with exactly this text, so a box with other
    /// text from an earlier step does not satisfy it. It waits up to 3.
    /// </summary>
    static bool MessageBox(string text)
    {
        return Game.Until(() => Shown("StaticGameUI/MessageBox") && Start.Find("MessageBox/Content").GetComponent<TextMesh>().text == text, 3);
    }

    /// <summary>
    /// Counts goods of type tid on the server while holding SState.Lock, so the read does not
    /// overlap other code holding that lock.
    /// </summary>
    static int Bag(int tid) { lock (SState.Lock) return St.CountGoods(tid); }

    /// <summary>The features open at the player's level, as the login makes them (a level-up only adds).</summary>
    static void Features()
    {
        ((HashSet<FeatureConfig>)typeof(MyFeatureManager).GetField("_availables", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(mySingleton<MyFeatureManager>.Instance)).Clear();
        // Clearing the private _availables set first means InitFeatures rebuilds it from the
        // current Me.level alone. Tests that lower the level call this, so features opened at a
        // higher level do not linger.
        mySingleton<MyFeatureManager>.Instance.InitFeatures();
    }

    // ---- mail (issue 13) ----

    [Fact]
    public void Mailbox_ListsMailsOpeningMarksReadClaimingGrantsAndRemoves()
    {
        // Removes any mail with id 100 or more left by earlier tests. It then adds mail 100, sent
        // a day (86400 s) ago, with 300 coin, 7 gold, four of goods 5 and two of goods 303.
        Server(s => { s.mails.RemoveAll(m => m.id >= 100); s.mails.Add(new t_mail_one { id = 100, title = "补偿", content = "维护补偿", from = "运营", send_time = SState.Now - 86400, coin = 300, gold = 7, mail_goods = { new t_mail_goods_one { goods_tid = 5, goods_num = 4 }, new t_mail_goods_one { goods_tid = 303, goods_num = 2 } } }); });
        // The client list is rebuilt from the server's mails directly, so the mailbox shows mail
        // 100 without waiting for a push.
        mySingleton<MyMailManager>.Instance.InitMailList(St.mails.ToList());
        UIMailbox box = Open<UIMailbox>("HUD/MainMenu/ui_Mailbox");
        Assert.Equal(St.mails.Count, box.Content.Items.Count);
        UIMailboxItem row = box.Content.Items.Cast<UIMailboxItem>().First(i => i.Title.text == "补偿");
        Assert.True(row.Unread.activeSelf && !row.Read.activeSelf);
        Assert.Equal(Lang("mail_sender", "运营"), row.Sender.text);
        DateTime sent = GameUtility.GetDateTime(SState.Now - 86400);
        // The date label is built from month, day and year of the same send time the server
        // stored.
        Assert.Equal(Lang("mail_datetime", sent.Month, sent.Day, sent.Year), row.SendDate.text);

        Tap(row.UIItem);
        UIMailboxContent content = null;
        // Opening the row asks the server to mark the mail read. The wait needs both the content
        // window to exist and is_read to be 1 on the server. The assignment inside the lambda
        // hands the window to the asserts below.
        Assert.True(Game.Until(() => (content = UnityEngine.Object.FindObjectOfType<UIMailboxContent>()) != null && St.mails.Find(m => m.id == 100).is_read == 1), "opening marks it read");
        Player.Wait(0.5f);
        Assert.Equal("维护补偿", content.Content.text);
        Assert.Equal(Lang("mail_receive"), content.ButtonLabel.text);
        int coin = St.player.coin, gold = St.player.gold, energy = St.player.energy, stones = Bag(303);
        Tap(content.Button);
        // Claiming adds 300 coin, 7 gold and 4 energy, and 4 is the count of goods 5, which ends
        // up as energy. The two of goods 303 go into the server bag and then the client backpack.
        Assert.True(Game.Until(() => Me.coin == coin + 300 && Me.gold == gold + 7 && Me.energy == energy + 4), "coin, gold and energy are added");
        Assert.Equal(stones + 2, Bag(303));
        Assert.True(Game.Until(() => mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(303) == stones + 2), "the backpack has the goods");
        // A claimed mail leaves both the client list and the server's mails.
        Assert.True(Game.Until(() => box.Content.Items.Cast<UIMailboxItem>().All(i => i.Title.text != "补偿")), "the mail leaves the list");
        Assert.DoesNotContain(St.mails, m => m.id == 100);
    }

    [Fact]
    public void Mail_WithoutAttachment_ClosesOnTheButtonAndStays()
    {
        // Mail 101 is already read and has no coin, gold or goods, so it has nothing to claim.
        Server(s => { s.mails.RemoveAll(m => m.id >= 100); s.mails.Add(new t_mail_one { id = 101, title = "公告", content = "你好", from = "系统", send_time = SState.Now, is_read = 1 }); });
        mySingleton<MyMailManager>.Instance.InitMailList(St.mails.ToList());
        UIMailbox box = Open<UIMailbox>("HUD/MainMenu/ui_Mailbox");
        UIMailboxItem row = box.Content.Items.Cast<UIMailboxItem>().First(i => i.Title.text == "公告");
        Assert.True(row.Read.activeSelf);
        Tap(row.UIItem);
        UIMailboxContent content = null;
        Assert.True(Game.Until(() => (content = UnityEngine.Object.FindObjectOfType<UIMailboxContent>()) != null && content.IsActived));
        Player.Wait(0.5f);
        // With nothing to claim, the button reads as close and the attachments area stays hidden.
        Assert.Equal(Lang("system_close"), content.ButtonLabel.text);
        Assert.False(content.Attachments.activeSelf);
        Tap(content.Button);
        Assert.True(Game.Until(() => !content.IsActived), "it closes");
        // Closing a mail without attachments keeps it on the server.
        Assert.Contains(St.mails, m => m.id == 101);
    }

    [Fact]
    public void Mail_ArrivingWhilePlaying_ShowsTheRedDot()
    {
        // Every server mail is marked read and the client list rebuilt, so the unread flag starts
        // false.
        Server(s => s.mails.ForEach(m => m.is_read = 1));
        mySingleton<MyMailManager>.Instance.InitMailList(St.mails.ToList());
        Assert.False(mySingleton<MyMailManager>.Instance.HasMailUnread());
        // Deliver pushes a mail while the client is in town. The client must add it, flag it
        // unread and show the red dot on the main menu's first button.
        GameServer.Mail.Deliver(Game.Server, new t_mail_one { title = "新邮件", content = "你好", from = "系统" });
        Assert.True(Game.Until(() => mySingleton<MyMailManager>.Instance.GetMailList().Any(m => m.content.title == "新邮件")), "the client has the new mail");
        Assert.True(mySingleton<MyMailManager>.Instance.HasMailUnread());
        Assert.True(Game.Until(() => Shown("HUD/MainMenu/Button0/RedDot")), "the red dot shows");
    }

    [Fact]
    public void MailManager_UnreadFollowsReadsAndFetchesRemoveOnlyWhenAsked()
    {
        MyMailManager mails = mySingleton<MyMailManager>.Instance;
        // Only the manager is exercised here. The real list is saved and restored in finally, so
        // later tests still see the server's mails.
        List<t_mail_one> saved = mails.GetMailList().Select(m => m.content).ToList();
        try
        {
            mails.InitMailList(new List<t_mail_one>
            {
                new t_mail_one { id = 1, is_read = 1 },
                new t_mail_one { id = 2, coin = 5, mail_goods = { new t_mail_goods_one { goods_tid = 301, goods_num = 1 } } },
            });
            // Mail 2 keeps the default is_read, so the list starts with one unread mail, and it
            // has attachments (5 coin and one of goods 301).
            Assert.True(mails.HasMailUnread());
            Assert.True(mails.GetMailList()[1].HasAttachments());
            // CheckOnRead with false marks mail 2 read without removing it: nothing is unread and
            // both mails stay.
            mails.CheckOnRead(2, false);
            Assert.False(mails.HasMailUnread());
            Assert.Equal(2, mails.GetMailList().Count);
            // CheckOnFetchAttachments with false strips mail 2's attachments but keeps the mail.
            mails.CheckOnFetchAttachments(2, false);
            Assert.False(mails.GetMailList()[1].HasAttachments());
            mails.AddMail(new t_mail_one { id = 3 });
            Assert.True(mails.HasMailUnread());
            // With true both calls also remove: mail 3 and then mail 1 go, leaving only mail 2.
            // Since mail 3 was the unread one, nothing is unread afterwards.
            mails.CheckOnFetchAttachments(3, true);
            mails.CheckOnRead(1, true);
            Assert.Equal(new[] { 2 }, mails.GetMailList().Select(m => m.content.id));
            Assert.False(mails.HasMailUnread());
        }
        finally
        {
            mails.InitMailList(saved);
        }
    }

    // ---- tasks, to-do list, sign-in (issue 14) ----

    [Fact]
    public void Tasks_ShowProgressAndAwards_FinishingACompletedOneGrantsAndMovesOn()
    {
        // Reopens tasks 1 and 2 by dropping them from tasks_done, and marks the client task list
        // stale before the screen opens.
        Server(s => s.tasks_done.RemoveAll(id => id == 1 || id == 2));
        mySingleton<MyTaskManager>.Instance.SetDirty();
        UITasks ui = Open<UITasks>("HUD/MainMenu/ui_TaskList");
        Assert.True(Game.Until(() => ui.Content.Items.Count > 0));
        // The first row is a completed task at 1/1 with a 1000-coin award. The other row counts
        // current heroes against a goal of 4.
        UITaskItem first = Items<UITaskItem>(ui.Content, 0);
        Assert.Equal("招兵买马", first.TaskName.text);
        Assert.Equal("1/1", first.TaskCount.text);
        Assert.True(first.Back_Completed.gameObject.activeSelf);
        Assert.Contains(first.GetComponentsInChildren<UIAwardItems>(), a => a.type == AwardItemType.awardsmall_coin && a.Count.text == "x1000");
        UITaskItem open = ui.Content.Items.Cast<UITaskItem>().First(t => t.TaskName.text == "兵强马壮");
        Assert.Equal(St.heroes.Count + "/4", open.TaskCount.text);

        int coin = St.player.coin;
        // Tapping a completed row finishes it: 1000 coin is granted, task 1 is recorded on the
        // server, and the next task of its chain takes the top row.
        Tap(first.UIItem);
        Assert.True(Game.Until(() => Me.coin == coin + 1000), "the award is granted");
        Assert.Contains(1, St.tasks_done);
        Assert.True(Game.Until(() => Items<UITaskItem>(ui.Content, 0).TaskName.text == "初露锋芒"), "the next task of the chain shows");
        // Tapping the last row, which is not completed, grants nothing, so coin is unchanged after
        // half a second.
        Tap(Items<UITaskItem>(ui.Content, ui.Content.Items.Count - 1).UIItem);
        Player.Wait(0.5f);
        Assert.Equal(coin + 1000, Me.coin);
    }

    [Fact]
    public void TaskManager_OrdersCompletedFirstThenById()
    {
        MyTaskManager tasks = mySingleton<MyTaskManager>.Instance;
        List<IGridDataHolder> list = new List<IGridDataHolder>();
        // Input order 4, 3, 2, 5 with state 1 on tasks 3 and 5. Completed tasks lead in id order
        // (3, 5), then the rest in id order (2, 4).
        tasks.InitTaskList(new List<t_task> { new t_task { task_id = 4 }, new t_task { task_id = 3, state = 1 }, new t_task { task_id = 2 }, new t_task { task_id = 5, state = 1 } });
        Assert.Equal(new[] { 3, 5, 2, 4 }, tasks.GetTaskListHolders(list).Select(t => ((TaskItem)t).taskData.task_id));
        // The complete sign is set because at least one task has state 1.
        Assert.True(tasks.GetCompleteSign());
        // The list now holds test data, so it is marked stale again for later tests.
        tasks.SetDirty();
    }

    [Fact]
    public void Todolist_ShowsTheDay_FinishingGrants_GoOpensItsScreenAtItsTab()
    {
        // Starts a new day with the energy daily count at 1. Reopens activities 3 and 6 and clears
        // the VIP gift day, so those rows are not shown as claimed.
        Server(s => { s.NewDay(); s.daily["energy"] = 1; s.todo_claimed.Remove(3); s.vip_gift_day = 0; s.todo_claimed.Remove(6); });
        mySingleton<MyTodolistManager>.Instance.SetDirty();
        // The month card ended two hours (7200 s) ago, which must offer renewal.
        Me.month_card_end_time = ServerTime.Time - 7200;
        UIToDoList ui = Open<UIToDoList>("HUD/MainMenu/ui_ToDoList");
        Assert.True(Game.Until(() => ui.Content.Items.Count > 0));
        List<UITodolistItem> rows = ui.Content.Items.Cast<UITodolistItem>().ToList();
        UITodolistItem card = rows.First(r => r.TaskName.text == "月卡");
        Assert.True(card.ButtonItem.gameObject.activeSelf && card.ButtonText.text == Lang("monthcard_renewal"), "a card ended two hours ago offers renewal");
        UITodolistItem energy = rows.First(r => r.TaskName.text == "补充体力");
        // Claimable rows lead: the energy row's index is below the number of rows showing
        // Back_Completed.
        Assert.True(rows.IndexOf(energy) < rows.Count(r => r.Back_Completed.gameObject.activeSelf), "claimable ones lead");
        Assert.Equal("1/1", energy.TaskCount.text);
        Assert.True(energy.Back_Completed.gameObject.activeSelf);
        // The count is capped at 3: five uses that day would show 3/3.
        Assert.Equal(Math.Min(St.Daily("midas"), 3) + "/3", rows.First(r => r.TaskName.text == "点石成金").TaskCount.text);

        int coin = St.player.coin;
        Tap(energy.UIItem);
        Assert.True(Game.Until(() => Me.coin == coin + 1000), "the award is granted");
        // After its award is granted, the claimed activity moves to the end of the list.
        Assert.True(Game.Until(() => Items<UITodolistItem>(ui.Content, ui.Content.Items.Count - 1).TaskName.text == "补充体力"), "a claimed activity goes last");

        UITodolistItem vip = ui.Content.Items.Cast<UITodolistItem>().First(r => r.TaskName.text == "VIP礼包");
        Assert.Equal(Lang("todolist_go"), vip.ButtonText.text);
        // The VIP row's go button opens the charge window, selected on its VIP tab at index 1.
        Tap(vip.ButtonItem);
        UICharge charge = null;
        Assert.True(Game.Until(() => (charge = UnityEngine.Object.FindObjectOfType<UICharge>()) != null && charge.IsActived), "go opens the charge window");
        Assert.True(Game.Until(() => charge.TabButton.SelectedIndex == 1 && charge.SubTabs[1].gameObject.activeSelf), "at the VIP tab");
    }

    [Fact]
    public void TodolistManager_FiltersByLevelHourAndFeature_ClaimedLast()
    {
        MyTodolistManager todo = mySingleton<MyTodolistManager>.Instance;
        int level = Me.level, now = ServerTime.Time;
        DateTime day = GameUtility.GetDateTime(now).Date;
        List<IGridDataHolder> list = new List<IGridDataHolder>();
        // Sets the server time to the given hour of the current day. Returns the activity ids the
        // manager lists at that time, in order.
        Func<int, int[]> at = hour =>
        {
            ServerTime.SetServerTime((int)new DateTimeOffset(day.AddHours(hour)).ToUnixTimeSeconds());
            return todo.GetListHolders(list).Select(t => ((TodolistItem)t).data.activity_id).ToArray();
        };
        try
        {
            // Six activities: 1 has state 2 (claimed), 9 has state 1 (claimable), the others 0.
            todo.InitTodolist(new[] { 1, 2, 5, 7, 8, 9 }.Select(id => new t_daily_activity { activity_id = id, state = id == 1 ? 2 : id == 9 ? 1 : 0 }).ToList());
            Me.level = 2;
            Features();
            // At level 2 and 13:00 the list is 9, 2, 8, 1. Claimable 9 leads, claimed 1 goes last,
            // and 5 and 7 are left out.
            Assert.Equal(new[] { 9, 2, 8, 1 }, at(13));
            Me.level = 3;
            // Level 3 alone, without Features, brings in 5. At 15:00, 8 drops out, so the level
            // and the hour both filter.
            Assert.Equal(new[] { 9, 2, 5, 1 }, at(15));
            // By 21:00, 9 is filtered out by the hour even though it is claimable.
            Assert.Equal(new[] { 2, 5, 1 }, at(21));
            Me.level = 11;
            // At level 11 the rebuilt features let 7 in at 21:00, so 7 depends on an open feature.
            Features();
            Assert.Equal(new[] { 2, 5, 7, 1 }, at(21));
        }
        finally
        {
            // Level, features, server time and the stale flag are put back for the tests after
            // this one.
            Me.level = level;
            Features();
            ServerTime.SetServerTime(now);
            todo.SetDirty();
        }
    }

    [Fact]
    public void Sign_ShowsTheMonth_SignsTodayOnce_VipClaimsTheSecondAward()
    {
        int month = GameUtility.GetDateTime(SState.Now).Month;
        // Current month with two signs so far, not signed today, no VIP sign and VIP 0 on both
        // sides.
        Server(s => { s.sign_month = month; s.sign_times = 2; s.sign_day = s.sign_vip_day = 0; s.player.vip_level = 0; });
        Me.vip_level = 0;
        UISign ui = Open<UISign>("HUD/MainMenu/ui_Signing");
        Assert.True(Game.Until(() => mySingleton<MySignManager>.Instance.SignInfo != null && ui.Content.Items.Count > 0));
        Assert.Equal(Lang("sign_month", month), ui.Title.text);
        Assert.Equal(Lang("sign_times", 2), ui.Total.text);
        // One item per sign config of the month.
        Assert.Equal(mySingleton<MySignManager>.Instance.GetSignConfigs((ushort)month).Count, ui.Content.Items.Count);
        // After two signs, index 2 is today's slot and shows CurrentMask. Index 1 is already
        // signed and does not.
        UISignItem today = Items<UISignItem>(ui.Content, 2), signed = Items<UISignItem>(ui.Content, 1);
        Assert.True(today.CurrentMask.activeSelf);
        Assert.False(signed.CurrentMask.activeSelf);

        int bag = Bag(301);
        // Signing today grants two of goods 301 and raises the total to 3.
        Tap(today.UIItem);
        Assert.True(Game.Until(() => ui.Total.text == Lang("sign_times", 3)), "today is signed");
        Assert.Equal(bag + 2, Bag(301));
        Assert.False(Items<UISignItem>(ui.Content, 2).CurrentMask.activeSelf);
        // Tapping the next day's slot does nothing: the server still counts 3.
        Tap(Items<UISignItem>(ui.Content, 3).UIItem);
        Player.Wait(0.5f);
        Assert.Equal(3, St.sign_times);

        // Four signs with today signed and VIP 1 mean index 3 is today's signed day. The window is
        // reopened so its items rebuild from this state.
        Server(s => { s.sign_times = 4; s.sign_day = SState.Today; s.player.vip_level = 1; });
        Me.vip_level = 1;
        ui.Close();
        Player.Wait(0.5f);
        ui = Open<UISign>("HUD/MainMenu/ui_Signing");
        UISignItem vipDay = null;
        Assert.True(Game.Until(() => ui.Total.text == Lang("sign_times", 4) && (vipDay = Items<UISignItem>(ui.Content, 3)).VipMask.activeSelf), "the signed day offers the VIP award");
        int energy = St.player.energy;
        Tap(vipDay.UIItem);
        // The VIP award on that day grants 20 energy and records today as the VIP sign day.
        Assert.True(Game.Until(() => Me.energy == energy + 20), "the VIP award is granted");
        Assert.Equal(SState.Today, St.sign_vip_day);
    }

    // ---- shop, Midas, energy (issue 15) ----

    [Fact]
    public void Shop_ListsGoods_BuyingSpendsAndAdds_RefreshingAsksAndSpends()
    {
        // Gives 5000 arena coin and 1000 gold, and removes the server's record of shop 1.
        Server(s => { s.player.coin_arena = 5000; s.player.gold = 1000; s.shops.RemoveAll(x => x.shop_id == 1); });
        mySingleton<MyNetManager>.Instance.playerController.GetChargeState();
        UIShop ui = Open<UIShop>("Scene/Earth/ui_Shop");
        // The list is filled once it holds as many items as the server's shop_goods_count.
        Assert.True(Game.Until(() => ui.Content.Items.Count == St.shop_goods_count), "the shop lists its goods");
        t_goods_shop_info shop = St.shops.Find(x => x.shop_id == 1);
        UIShopItem item = Items<UIShopItem>(ui.Content, 0);
        p_shop_goods slot = shop.shop_goods[0];
        Assert.Equal(slot.price.ToString(), item.PriceCount.text);
        // The first slot is priced in arena coin, which the purchase below spends.
        Assert.Equal("money_icon_4", item.PriceTypeIcon.spriteName);
        DateTime next = GameUtility.GetDateTime(shop.refresh_time);
        // The label shows the refresh hour and whether that falls today or tomorrow, decided by
        // comparing the day of refresh_time with today's.
        Assert.Equal(Lang("shop_next_refresh", next.Hour, Lang(next.Day == GameUtility.GetDateTime(SState.Now).Day ? "shop_today" : "shop_tomorrow")), ui.RefreshTime.text);

        Tap(item.UIItem);
        UIShopPop pop = null;
        Assert.True(Game.Until(() => (pop = UnityEngine.Object.FindObjectOfType<UIShopPop>()) != null && pop.IsActived));
        Assert.Equal(Lang("shop_buy_number", slot.num), pop.GoodsNumber.text);
        int arena = St.player.coin_arena, bag = Bag(slot.goods_tid), num = slot.num;
        // A single buy spends the slot's price in arena coin, adds its whole num to the bag and
        // marks the slot sold out.
        Tap(pop.ButtonSingle);
        Assert.True(Game.Until(() => Me.coin_arena == arena - slot.price), "the price is spent");
        Assert.Equal(bag + num, Bag(slot.goods_tid));
        Assert.True(Game.Until(() => Items<UIShopItem>(ui.Content, 0).None_Mask.activeSelf), "the goods is sold out");

        int gold = St.player.gold;
        Tap(ui.ButtonRefresh);
        // Refreshing asks first with a cost of 10 of money type 2. After OK, 10 gold is spent, the
        // sold-out mask clears and the server counts one refresh.
        Assert.True(MessageBox(Lang("shop_refresh_tint", 10, Lang("money_type_2"), 0)), "refreshing asks first");
        Tap("MessageBox/ButtonOK");
        Assert.True(Game.Until(() => Me.gold == gold - 10 && !Items<UIShopItem>(ui.Content, 0).None_Mask.activeSelf), "refreshing spends and restocks");
        Assert.Equal(1, St.shops.Find(x => x.shop_id == 1).refresh_times);
    }

    [Fact]
    public void Midas_TurnsGoldIntoCoinUntilTheCountRunsOut_ThenOffersCharge()
    {
        // A new day with 3 Midas uses already spent, 1000 gold and VIP 0. The title shows 2 uses
        // left of 5, at 40 gold each.
        Server(s => { s.NewDay(); s.daily["midas"] = 3; s.player.gold = 1000; s.player.vip_level = 0; });
        Me.vip_level = 0;
        UIMidas ui = Open<UIMidas>("btn_addcoin");
        Assert.True(Game.Until(() => ui.Text_Title.text == Lang("midas_title", 2, 5)));
        Assert.Equal("40", ui.Text_Gold.text);
        int coin = St.player.coin, gold = St.player.gold;
        Tap(ui.ButtonUse);
        Assert.True(Game.Until(() => ui.Text_Title.text == Lang("midas_title", 1, 5)));
        Synced();
        int got = Me.coin - coin;
        // Coin grows by 100 per level above 1, doubled on a critical. At level 10 that is 1900, or
        // 3800.
        Assert.True(got == 1000 + 100 * (Me.level - 1) || got == 2 * (1000 + 100 * (Me.level - 1)), "coin by level, doubled on a critical");
        Assert.Equal(gold - 40, Me.gold);
        Tap(ui.ButtonUse);
        // The second use spends the last of the five, so the available view is swapped for the
        // unavailable one.
        Assert.True(Game.Until(() => !ui.Content_Avail.activeSelf && ui.Content_Unavail.activeSelf), "the count runs out");
        // Tapping again with no uses left opens the charge window at the VIP tab.
        Tap(ui.ButtonUse);
        UICharge charge = null;
        Assert.True(Game.Until(() => (charge = UnityEngine.Object.FindObjectOfType<UICharge>()) != null && charge.TabButton.SelectedIndex == 1), "the charge window opens at the VIP tab");
    }

    [Fact]
    public void Midas_CostGrowsWithTheUseCountUpToTheLastRow()
    {
        MyMidasManager midas = mySingleton<MyMidasManager>.Instance;
        UIMidas ui = Open<UIMidas>("btn_addcoin");
        int times = midas.midas_times, max = midas.midas_max_times;
        try
        {
            // The maximum is raised to 99 so every tested count stays below it.
            midas.midas_max_times = 99;
            // Pairs of use count and shown cost: 0 costs 10, 1 costs 20, 4 costs 40, 5 costs 80.
            // At 30 it still costs 80, the cost of the last row.
            foreach (int[] c in new[] { new[] { 0, 10 }, new[] { 1, 20 }, new[] { 4, 40 }, new[] { 5, 80 }, new[] { 30, 80 } })
            {
                midas.midas_times = c[0];
                ui.UpdateMidasInfo();
                Assert.Equal(c[1].ToString(), ui.Text_Gold.text);
            }
        }
        finally
        {
            midas.midas_times = times;
            midas.midas_max_times = max;
        }
    }

    [Fact]
    public void Energy_TipsShowNextAndFull_BuyingSpendsGold()
    {
        MyEnergyManager energy = mySingleton<MyEnergyManager>.Instance;
        // A new day with no energy bought, 1000 gold, and energy 3 below the maximum on both
        // sides.
        Server(s => { s.NewDay(); s.energy_buy_times = 0; s.player.gold = Me.gold = 1000; s.player.energy = Me.energy = s.player.energy_max - 3; });
        // The client fetches the energy info again and waits until it shows no buys.
        mySingleton<MyNetManager>.Instance.playerController.GetEnergyInfo();
        Assert.True(Game.Until(() => energy.buy_times == 0));
        EnergyTips tips = UnityEngine.Object.FindObjectOfType<UIInfos>().Tips;
        tips.Show();
        Player.Frames(2);
        // The tip holds three hh:mm:ss times. The second is the wait for the next point and the
        // third the wait until full.
        System.Text.RegularExpressions.MatchCollection times = System.Text.RegularExpressions.Regex.Matches(tips.Content.text, @"(\d\d):(\d\d):(\d\d)");
        Func<int, int> seconds = i => int.Parse(times[i].Groups[1].Value) * 3600 + int.Parse(times[i].Groups[2].Value) * 60 + int.Parse(times[i].Groups[3].Value);
        Assert.Equal(3, times.Count);
        Assert.InRange(seconds(1), 1, energy.ENERGY_INTERVAL);
        // The two waits differ by one interval per missing point after the next. With 3 missing,
        // that is 2 intervals.
        Assert.Equal((Me.energy_max - Me.energy - 1) * energy.ENERGY_INTERVAL, seconds(2) - seconds(1));
        tips.Hide();

        // Cost and count are read before buying, because the prompt shows them and the buy raises
        // buy_times.
        int gold = Me.gold, power = Me.energy, cost = energy.GetBuyEnergyCost(), num = energy.GetBuyEnergyNum();
        Tap("btn_addenergy");
        Assert.True(MessageBox(Lang("energy_buy_tint", cost, num, 0)));
        Tap("MessageBox/ButtonOK");
        Assert.True(Game.Until(() => Me.gold == gold - cost && Me.energy == power + num), "buying spends gold for energy");
        Assert.Equal(1, energy.buy_times);
    }

    [Fact]
    public void EnergyManager_RegeneratesOnePointAnIntervalUpToTheMax()
    {
        MyEnergyManager energy = mySingleton<MyEnergyManager>.Instance;
        // The regeneration clock and energy are saved and put back in finally.
        int saved = Me.energy, last = energy.last_refresh_time, i = energy.ENERGY_INTERVAL;
        long ms = ServerTime.TimeMillionSeconds;
        // The millisecond clock lies within the last second of Time*1000.
        Assert.InRange(ms, ServerTime.Time * 1000L - 1000, ServerTime.Time * 1000L);
        try
        {
            // Energy 5 below max with the last refresh 2 intervals plus 10 s ago. UpdateEnergy
            // adds 2 points and moves last_refresh_time to now minus 10, keeping the leftover 10
            // s.
            Me.energy = Me.energy_max - 5;
            energy.last_refresh_time = ServerTime.Time - 2 * i - 10;
            energy.UpdateEnergy();
            Assert.Equal(Me.energy_max - 3, Me.energy);
            Assert.Equal(ServerTime.Time - 10, energy.last_refresh_time);
            // Nine intervals from 3 below max adds only 3: energy stops at the maximum.
            energy.last_refresh_time = ServerTime.Time - 9 * i;
            energy.UpdateEnergy();
            Assert.Equal(Me.energy_max, Me.energy);
            // Above the maximum, for example after a purchase, no point is added, but the clock
            // still moves forward one interval, to now minus 1.
            Me.energy = Me.energy_max + 5;
            energy.last_refresh_time = ServerTime.Time - i - 1;
            energy.UpdateEnergy();
            Assert.Equal(Me.energy_max + 5, Me.energy);
            Assert.Equal(ServerTime.Time - 1, energy.last_refresh_time);
        }
        finally
        {
            Me.energy = saved;
            energy.last_refresh_time = last;
        }
    }

    // ---- charge, VIP, first charge (issue 16) ----

    static void ResetCharge(int vip, int vipExp)
    {
        // Clears every charge counter and claimed award on the server. Sets VIP level and exp on
        // both sides and turns off the month card.
        Server(s =>
        {
            s.acc_charge = s.cont_charge_times = s.cont_charge_day = s.first_charge_state = s.vip_gift_day = 0;
            s.acc_claimed.Clear(); s.cont_claimed.Clear(); s.charge_buy_times.Clear();
            s.player.vip_level = Me.vip_level = vip; s.player.vip_exp = Me.vip_exp = vipExp;
            s.player.month_card_end_time = Me.month_card_end_time = 0;
        });
        // The client is first set to values the reset never produces (acc_charge -1, first charge
        // awarded). The wait below then passes only once the replies to the three requests have
        // replaced them.
        mySingleton<MyChargeManager>.Instance.SetChargeState(new t_charge_state { acc_charge = -1 });
        mySingleton<MyChargeManager>.Instance.FirstChargeState = MyChargeManager.FirstChargeStateDef.awarded;
        mySingleton<MyNetManager>.Instance.playerController.GetChargeShopInfo();
        mySingleton<MyNetManager>.Instance.playerController.GetChargeState();
        mySingleton<MyNetManager>.Instance.playerController.GetFirstChargeState();
        Assert.True(Game.Until(() => mySingleton<MyChargeManager>.Instance.GetChargeState().acc_charge == 0 && mySingleton<MyChargeManager>.Instance.FirstChargeState == 0));
        Player.Wait(0.2f);
    }

    static UICharge OpenCharge(int tab)
    {
        // Opens the charge window, taps the given tab and checks that its sub-tab is active.
        UICharge ui = Open<UICharge>("btn_addgold");
        Tap(ui.TabButton.ToggleBtns[tab].uiItem);
        Player.Wait(0.2f);
        Assert.True(ui.SubTabs[tab].gameObject.activeSelf);
        return ui;
    }

    [Fact]
    public void Charge_ListsTopUps_ABuyWaitsForBillingWhichAnswersUnpaid()
    {
        ResetCharge(2, 300);
        UICharge ui = OpenCharge(0);
        GridLayout list = ((UICharge_Main)ui.SubTabs[0]).Content;
        // Four top-ups are listed. The first costs 6, carries the double tag and describes the
        // first-buy bonus. The third has no double tag.
        Assert.Equal(4, list.Items.Count);
        UICharge_MainItem first = Items<UICharge_MainItem>(list, 0), big = Items<UICharge_MainItem>(list, 2);
        Assert.Equal(Lang("charge_price", 6), first.Price.text);
        Assert.True(first.DoubleTag.activeSelf);
        Assert.Equal("首次购买双倍，获得120钻石", first.Desc.text);
        Assert.False(big.DoubleTag.activeSelf);

        int gold = St.player.gold, mine = Me.gold;
        // Buying shows the waiting tint. Two seconds later gold is unchanged on both sides and no
        // buy is counted, so billing answered unpaid. The tint is closed by hand.
        Tap(first.UIItem);
        Assert.True(Shown("StaticGameUI/TopTint"));
        Assert.Equal(Lang("system_waiting_tint"), Start.Find("TopTint/Text").GetComponent<TextMesh>().text);
        Player.Wait(2);
        Assert.Equal(gold, St.player.gold);
        Assert.Equal(mine, Me.gold);
        Assert.Empty(St.charge_buy_times);
        mySingleton<MyUIManager>.Instance.UI_TopTint.Close();
    }

    [Fact]
    public void Charge_MonthCardCannotBeBoughtWhileItRuns()
    {
        ResetCharge(2, 300);
        UICharge ui = OpenCharge(0);
        // Item 3 is the month card. With the card running another day, tapping only shows the
        // not-ready box and no waiting tint.
        UICharge_MainItem card = Items<UICharge_MainItem>(((UICharge_Main)ui.SubTabs[0]).Content, 3);
        Me.month_card_end_time = ServerTime.Time + 86400;
        Tap(card.UIItem);
        Assert.True(MessageBox(Lang("monthcard_notready")));
        Assert.False(Shown("StaticGameUI/TopTint"));
        Tap("MessageBox/ButtonOK");
        // A card that ended 5000 s ago can be bought again, so the waiting tint appears.
        Me.month_card_end_time = ServerTime.Time - 5000;
        Tap(card.UIItem);
        Assert.True(Shown("StaticGameUI/TopTint"), "an ended card can be bought again");
        mySingleton<MyUIManager>.Instance.UI_TopTint.Close();
        Me.month_card_end_time = 0;
    }

    [Fact]
    public void Vip_ShowsLevelProgressAndNextAward_GiftClaimedWhenTheLevelAllows()
    {
        ResetCharge(0, 0);
        UICharge ui = OpenCharge(1);
        UICharge_Vip vip = (UICharge_Vip)ui.SubTabs[1];
        // At VIP 0 with no exp, 60 is needed for the next level and the gift is masked.
        Assert.True(Game.Until(() => vip.VipNextCount.text == "60"));
        Assert.True(vip.ButtonMask.activeSelf, "no gift below VIP 1");
        ui.Close();
        Player.Wait(0.5f);

        ResetCharge(1, 100);
        ui = OpenCharge(1);
        vip = (UICharge_Vip)ui.SubTabs[1];
        // At VIP 1 with 100 exp, the bar reads 40/240: exp above the 60 needed for VIP 1, out of
        // the span to VIP 2. The next award text is VIP 2's first line.
        Assert.True(Game.Until(() => vip.VipCurrent.text == "1" && vip.ProgressText.text == "40/240"));
        Assert.Equal(40f / 240f, vip.Progress.Value, 3);
        Assert.Equal(mySingleton<MyChargeManager>.Instance.GetVipDesc(2).desc[0], vip.AwardNext.text);
        Assert.False(vip.ButtonMask.activeSelf);
        int gold = St.player.gold;
        // The VIP 1 gift grants 20 gold and is masked again until the next day.
        Tap(vip.ButtonGetAward);
        Assert.True(Game.Until(() => Me.gold == gold + 20), "the VIP 1 gift is claimed");
        Assert.True(Game.Until(() => vip.ButtonMask.activeSelf), "once a day");
    }

    [Fact]
    public void ChargeAwards_MaskedUntilAPaymentMakesThemAvailable_ThenClaimed()
    {
        ResetCharge(2, 300);
        UICharge ui = OpenCharge(2);
        GridLayout acc = ((UICharge_Acc)ui.SubTabs[2]).Content;
        // Both cumulative awards start masked.
        Assert.True(Game.Until(() => acc.Items.Count == 2));
        Assert.True(Items<UICharge_AccItem>(acc, 0).ButtonMask.activeSelf);

        int gold = St.player.gold;
        // Paying gold_60 credits 120 gold, doubled as the first buy. It unmasks the first
        // cumulative award only; the second stays masked.
        GameServer.Charge.Pay(Game.Server, "gold_60");
        Assert.True(Game.Until(() => Me.gold == gold + 120 && !Items<UICharge_AccItem>(acc, 0).ButtonMask.activeSelf), "the payment is credited, doubled the first time");
        Assert.True(Items<UICharge_AccItem>(acc, 1).ButtonMask.activeSelf);
        int coin = St.player.coin;
        Tap(Items<UICharge_AccItem>(acc, 0).ButtonGetAward);
        // Claiming grants 10000 coin and shows the claimed mask on the row.
        Assert.True(Game.Until(() => Me.coin == coin + 10000 && Items<UICharge_AccItem>(acc, 0).Mask.activeSelf), "the cumulative award is claimed");

        Tap(ui.TabButton.ToggleBtns[3].uiItem);
        GridLayout cont = ((UICharge_Cont)ui.SubTabs[3]).Content;
        // The same payment makes the first consecutive award claimable. The second needs three
        // days of paying. Claiming the first grants 5000 coin.
        Assert.True(Game.Until(() => cont.Items.Count == 2 && !Items<UICharge_ContItem>(cont, 0).ButtonMask.activeSelf));
        Assert.True(Items<UICharge_ContItem>(cont, 1).ButtonMask.activeSelf, "three days are not reached");
        coin = St.player.coin;
        Tap(Items<UICharge_ContItem>(cont, 0).ButtonGetAward);
        Assert.True(Game.Until(() => Me.coin == coin + 5000), "the consecutive award is claimed");
    }

    [Fact]
    public void FirstCharge_ShowsItsGifts_ClaimsThemOnlyWhenAvailable()
    {
        ResetCharge(2, 300);
        UICharge_First ui = Open<UICharge_First>("HUD/InfoExtra/ui_FirstCharge");
        // The gift shows three goods and a hero. Its button is masked, and tapping it changes
        // nothing on the server.
        Assert.True(Game.Until(() => ui.UIAwardItemContainer.GetComponentsInChildren<UIGoodsItem>().Length == 3));
        Assert.NotNull(ui.HeroContainer.GetComponentInChildren<Hero>());
        Assert.True(ui.ButtonMask.activeSelf);
        Tap(ui.ButtonAward);
        Player.Wait(0.5f);
        Assert.Equal(0, St.first_charge_state);

        // A payment followed by a fresh first-charge state unmasks the gift.
        GameServer.Charge.Pay(Game.Server, "gold_300");
        mySingleton<MyNetManager>.Instance.playerController.GetFirstChargeState();
        Assert.True(Game.Until(() => !ui.ButtonMask.activeSelf), "a payment makes the gift available");
        int gold = St.player.gold, cards = Bag(604);
        Tap(ui.ButtonAward);
        // Claiming grants 100 gold and one of goods 604, and sets the server state to 2.
        Assert.True(Game.Until(() => Me.gold == gold + 100 && ui.ButtonMask.activeSelf), "the gift is claimed");
        Assert.Equal(cards + 1, Bag(604));
        Assert.Equal(2, St.first_charge_state);
        // Goods 604 is removed from the server again and the backpack refetched, so later tests
        // start without it.
        Server(s => s.goods.RemoveAll(g => g.goods_tid == 604));
        mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
        Assert.True(Game.Until(() => mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(604) == 0));
    }

    // ---- arena (issue 12) ----

    static UIArena OpenArena()
    {
        // The arena is marked stale before it opens, so it shows the current server state with
        // three targets.
        mySingleton<MyArenaManager>.Instance.SetDirty();
        UIArena ui = Open<UIArena>("Scene/Earth/ui_Arena");
        Assert.True(Game.Until(() => ui.Targets.Items.Count == 3), "the arena shows its targets");
        return ui;
    }

    static void ReadyArena(params int[] weakRivals)
    {
        Server(s =>
        {
            // A new day with full tries, no cooldown, no resets and no offset. The player gets a
            // name if none is set, and all heroes defend if no defenders are set.
            s.NewDay();
            s.arena_times = s.arena_max_times; s.arena_next_time = 0; s.arena_time_resets = s.arena_times_resets = 0; s.arena_offset = 0;
            if (string.IsNullOrEmpty(s.player.name)) s.player.name = Me.playerName = "测试";
            if (s.arena_defenders.Count == 0) s.arena_defenders.AddRange(s.heroes.Select(h => h.id));
            // Each listed rival keeps only its first hero, so the player can beat it.
            foreach (int id in weakRivals)
                s.arena_rivals.Find(r => r.id == id).heroes.RemoveRange(1, s.arena_rivals.Find(r => r.id == id).heroes.Count - 1);
        });
    }

    [Fact]
    public void Arena_WithoutAName_AsksForOne_ThenTheFiveStrongestHeroesDefend()
    {
        // With no name and no defenders, tapping the arena asks for a name before anything opens.
        Server(s => { s.player.name = Me.playerName = ""; s.arena_defenders.Clear(); });
        Tap("Scene/Earth/ui_Arena");
        Assert.True(MessageBox(Lang("changename_tint_null")));
        Tap("MessageBox/ButtonOK");
        UIChangeName name = null;
        Assert.True(Game.Until(() => (name = UnityEngine.Object.FindObjectOfType<UIChangeName>()) != null && name.IsActived));
        Tap(name.ButtonRandom);
        string chosen = name.TextInput.Text;
        // The random name contains a space.
        Assert.Contains(" ", chosen);
        Tap(name.ButtonOK);
        UIArena ui = null;
        Assert.True(Game.Until(() => (ui = UnityEngine.Object.FindObjectOfType<UIArena>()) != null && ui.Defenders.Items.Count > 0), "the arena opens");
        Assert.Equal(chosen, St.player.name);
        // The five heroes with the highest battle_force become defenders. The lists are sorted
        // before comparing, since their order may differ.
        List<int> strongest = mySingleton<MyHeroManager>.Instance.GetHeroList().Values.Where(h => h.heroData != null)
            .OrderByDescending(h => h.heroData.battle_force).Take(5).Select(h => h.heroData.id).ToList();
        Assert.Equal(strongest.OrderBy(id => id), St.arena_defenders.OrderBy(id => id));
        Assert.True(Game.Until(() => St.arena_defenders.SequenceEqual(mySingleton<MyArenaManager>.Instance.GetDefenders())), "the arena shows them as defenders");
    }

    [Fact]
    public void Arena_ShowsTargetsAboveThePlayer_AndChangesThem()
    {
        ReadyArena();
        UIArena ui = OpenArena();
        p_arena_state state = mySingleton<MyArenaManager>.Instance.GetArenaState();
        // Rank and tries labels come from the client's arena state.
        Assert.Equal(Lang("arena_label_rank", state.rank), ui.TextRank.text);
        Assert.Equal(Lang("arena_label_times", state.challenge_times, state.challenge_max_times), ui.TextTimes.text);
        List<string> names = ui.Targets.Items.Cast<UIArenaPlayerItem>().Select(t => t.TextName.text).ToList();
        // Every target ranks above the player, unless the player is already first.
        Assert.All(state.targets, t => Assert.True(t.rank < state.rank || state.rank == 1));
        Tap(ui.ButtonChangeTarget);
        // Changing targets shifts them, so the first row now shows what was the second name.
        Assert.True(Game.Until(() => Items<UIArenaPlayerItem>(ui.Targets, 0).TextName.text == names[1]), "the targets change");
    }

    [Fact]
    public void Arena_ChallengeGoesThroughFormationAndBattleToTheResult_AndTakesTheRank()
    {
        // All six rivals are trimmed to one hero, so whichever one is the first target can be
        // beaten.
        ReadyArena(20006, 20005, 20004, 20003, 20002, 20001);
        UIArena ui = OpenArena();
        UIArenaPlayerItem target = Items<UIArenaPlayerItem>(ui.Targets, 0);
        int targetRank = St.arena_rivals.Find(r => r.id == target.Data.player.id).rank, myRank = St.arena_rank, tries = St.arena_times;
        Tap(target.UIItem);
        UIEmbattle embattle = null;
        Assert.True(Game.Until(() => (embattle = UnityEngine.Object.FindObjectOfType<UIEmbattle>()) != null && embattle.Content.Items.Count > 0), "the formation opens");
        Player.Wait(0.5f);
        Assert.All(embattle.Content.Items, hero => Assert.False(((UIEmbattleHero)hero).DeadText.gameObject.activeSelf));
        foreach (UIGridItem hero in embattle.Content.Items.ToList())
            Tap(((UIEmbattleHero)hero).UIItem);
        Tap(embattle.StartButton);
        // Errors logged from here on are checked after the battle, so earlier ones do not count.
        int errors = Player.Errors.Count;
        Assert.True(Game.Until(() => Application.loadedLevel == GameStart.BattleScene, 30), "the battle starts");
        // Starting the challenge spends one try on the server.
        Assert.Equal(tries - 1, St.arena_times);
        Assert.True(Game.Until(() => UnityEngine.Object.FindObjectOfType<UIBattleSucc>() != null || UnityEngine.Object.FindObjectOfType<UIBattleFail>() != null, 120), "the battle ends on its result screen");
        Assert.Empty(Player.Errors.Skip(errors));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIBattleSucc>());
        // Winning gives the player the target's rank on both sides. The latest record shows the
        // attacker winning.
        Assert.True(Game.Until(() => mySingleton<MyArenaManager>.Instance.GetArenaState().rank == targetRank), "the player takes the rank");
        Assert.Equal(targetRank, St.arena_rank);
        Assert.Equal(myRank, St.arena_rivals.Find(r => r.rank == myRank).rank);
        Assert.Equal(1, St.arena_records[0].info.attacker_win);
    }

    [Fact]
    public void Arena_CooldownAndTriesAreResetForGold()
    {
        ReadyArena();
        // A cooldown running for 300 s and 1000 gold.
        Server(s => { s.arena_next_time = SState.Now + 300; s.player.gold = 1000; });
        UIArena ui = OpenArena();
        Assert.True(Game.Until(() => ui.TextCooldown.text != Lang("arena_label_ready")), "the cooldown shows");
        int gold = St.player.gold;
        Tap(ui.ButtonResetTime);
        // Resetting the cooldown costs 10 gold.
        Assert.True(MessageBox(Lang("arena_time_reset_tint", 10)));
        Tap("MessageBox/ButtonOK");
        Assert.True(Game.Until(() => ui.TextCooldown.text == Lang("arena_label_ready") && Me.gold == gold - 10), "the cooldown is reset for gold");

        Server(s => s.arena_times = 0);
        mySingleton<MyArenaManager>.Instance.SetDirty();
        ui.UpdateArena();
        Assert.True(Game.Until(() => mySingleton<MyArenaManager>.Instance.GetArenaState().challenge_times == 0));
        Tap(Items<UIArenaPlayerItem>(ui.Targets, 0).UIItem);
        // With no tries left, tapping a target offers 5 tries for 50 gold. Gold ends 60 below the
        // start: 10 for the cooldown plus 50.
        Assert.True(MessageBox(Lang("arena_times_reset_tint", 50, 5)), "no tries left asks to buy them");
        Tap("MessageBox/ButtonOK");
        Assert.True(Game.Until(() => Me.gold == gold - 60 && ui.TextTimes.text == Lang("arena_label_times", 5, 5)), "the tries are bought");
    }

    [Fact]
    public void ArenaRanking_ListsPlayers_ShowsAPlayersTip()
    {
        ReadyArena();
        UIArena arena = OpenArena();
        Tap(arena.ButtonRank);
        UIArenaRank ui = null;
        // The ranking lists every rival plus the player, numbered 1 to N in order.
        Assert.True(Game.Until(() => (ui = UnityEngine.Object.FindObjectOfType<UIArenaRank>()) != null && ui.Content.Items.Count == St.arena_rivals.Count + 1));
        Assert.Equal(Enumerable.Range(1, St.arena_rivals.Count + 1).Select(r => Lang("arena_label_rank", r)), ui.Content.Items.Cast<UIArenaPlayerItem>().Select(i => i.TextRank.text));
        UIArenaPlayerItem first = Items<UIArenaPlayerItem>(ui.Content, 0);
        Tap(first.UIItem);
        // Tapping a row shows its tip with the same name and one active hero slot per hero of that
        // player. Tapping the tip's mask hides it.
        Assert.True(Game.Until(() => ui.PlayerTip.gameObject.activeSelf && ui.PlayerTip.TextName.text == first.TextName.text), "the player's tip shows");
        Assert.Equal(first.Data.player.heroes.Count, ui.PlayerTip.Heroes.Items.Count(h => h.gameObject.activeSelf));
        Tap(ui.PlayerTip.MaskUIItem);
        Assert.False(ui.PlayerTip.gameObject.activeSelf);
    }

    [Fact]
    public void ArenaRecords_ListPastBattles_OneReplays()
    {
        ReadyArena();
        Server(s =>
        {
            // Inserts record 99 at the top: the first rival attacked the player 60 s ago with
            // battle seed 7. The rival's heroes attack and the player's first two defend.
            p_arena_player rival = s.arena_rivals[0];
            GameServer.ArenaRecord record = new GameServer.ArenaRecord { info = new p_arena_record { id = 99, attacker_id = rival.id, attacker_nick = rival.nick, attacker_level = rival.level, defender_id = s.player.id, defender_nick = s.player.name, time = SState.Now - 60 }, battle = new p_battle_record { seed = 7, attacker_id = rival.id } };
            record.battle.attacker_heros.AddRange(rival.heroes);
            record.battle.defender_heros.AddRange(s.heroes.Take(2));
            s.arena_records.RemoveAll(r => r.info.id == 99);
            s.arena_records.Insert(0, record);
        });
        UIArena arena = OpenArena();
        Tap(arena.ButtonRecord);
        UIArenaRecord ui = null;
        Assert.True(Game.Until(() => (ui = UnityEngine.Object.FindObjectOfType<UIArenaRecord>()) != null && ui.Content.Items.Count == St.arena_records.Count));
        UIArenaRecordItem row = Items<UIArenaRecordItem>(ui.Content, 0);
        Assert.Equal(St.arena_rivals[0].nick, row.TextName.text);
        // The top row shows the rival's nick and the win result text.
        Assert.Equal(Lang("arena_record_win"), row.TextResult.text);
        Tap(row.ButtonReplay);
        // The replay loads the battle scene as an arena record with seed 7. It then returns to the
        // city with the record list still open over the HUD.
        Assert.True(Game.Until(() => Application.loadedLevel == GameStart.BattleScene && MyBattleManager.Instance.battleType == BattleType.ArenaRecord, 30), "the replay starts");
        Assert.Equal(7, MyBattleManager.Instance.RandomSeed);
        Assert.True(Game.Until(() => Application.loadedLevel == GameStart.CityScene && ui.gameObject.activeInHierarchy, 120), "the replay ends back at the record list");
        Assert.True(Game.Until(() => Game.Active("City/HUD/Infos")), "the town's HUD shows under the list");
    }

    // ---- player panel, name, avatar, level-up, awards, notices (issue 18) ----

    [Fact]
    public void PlayerPanel_ShowsTheMe_ChangingTheNameAsksAndCosts_ThePanelClosesAfter()
    {
        // Ensures a name and sets 1000 gold on both sides.
        Server(s => { if (string.IsNullOrEmpty(s.player.name)) s.player.name = Me.playerName = "老玩家"; s.player.gold = Me.gold = 1000; });
        UIPlayerPanel ui = Open<UIPlayerPanel>("HUD/Head/ui_PlayerPanel");
        // Name, level, exp, the server's player id and the head sprite come from the player's
        // data.
        Assert.Equal(Me.playerName, ui.PlayerName.text);
        Assert.Equal(Lang("player_level") + Me.level, ui.PlayerLevel.text);
        Assert.Equal(Lang("player_exp") + Me.exp + "/" + Me.exp_max, ui.PlayerExp.text);
        Assert.Equal(Lang("player_account_id") + St.player.id, ui.PlayerID.text);
        Assert.Equal(Me.head.ToString(), ui.HeadIcon.spriteName);

        Tap(ui.ButtonChangeName);
        UIChangeName name = null;
        Assert.True(Game.Until(() => (name = UnityEngine.Object.FindObjectOfType<UIChangeName>()) != null && name.IsActived));
        Assert.Equal(Me.playerName, name.TextInput.Text);
        // "GM" is confirmed like any other name, but the server does not take it.
        Start.Type("ui_ChangeName/TextInput", "GM");
        Tap(name.ButtonOK);
        Assert.True(MessageBox(Lang("changename_tint")), "a player with a name confirms first");
        Tap("MessageBox/ButtonOK");
        Player.Wait(0.5f);
        Assert.NotEqual("GM", St.player.name);
        // Random names are drawn until one differs from the current name.
        do Tap(name.ButtonRandom); while (name.TextInput.Text == Me.playerName);
        string chosen = name.TextInput.Text;
        Tap(name.ButtonOK);
        Assert.True(MessageBox(Lang("changename_tint")));
        Tap("MessageBox/ButtonOK");
        // The accepted name costs rename_cost gold and closes the rename window. Tapping the pop
        // mask then closes the panel.
        Assert.True(Game.Until(() => Me.playerName == chosen && Me.gold == 1000 - St.rename_cost), "the new name costs gold");
        Assert.True(Game.Until(() => !Shown("ui_ChangeName")));
        Tap("Masks/Mask_Pop");
        Assert.True(Game.Until(() => !Shown("ui_PlayerPanel")), "the panel's mask closes it after the rename");
    }

    [Fact]
    public void ChangeAvatar_OffersTheBasicHeadsAndThreeStarHeroes()
    {
        int hero = 0;
        // Raises the first hero to 3 stars on the server and refetches the client's hero list.
        Server(s => { p_hero h = s.heroes[0]; h.star = 3; hero = h.hero_tid; s.RefreshHero(h); });
        mySingleton<MyNetManager>.Instance.heroController.GetHeroList();
        Assert.True(Game.Until(() => mySingleton<MyHeroManager>.Instance.GetHeroList().Values.Any(h => h.heroData != null && h.heroData.star >= 3)));
        UIPlayerPanel panel = Open<UIPlayerPanel>("HUD/Head/ui_PlayerPanel");
        Tap(panel.ButtonChangeHead);
        UIChangeAvatar ui = null;
        // Four basic heads plus one hero head, whose sprite name is that hero's type id.
        Assert.True(Game.Until(() => (ui = UnityEngine.Object.FindObjectOfType<UIChangeAvatar>()) != null && ui.BasicAvatars.Items.Count == 4 && ui.HeroAvatars.Items.Count == 1));
        Assert.Equal(hero.ToString(), Items<UIAvatarItem>(ui.HeroAvatars, 0).Icon.spriteName);
        // Basic head index 3 sets head 4.
        Tap(Items<UIAvatarItem>(ui.BasicAvatars, 3).UIItem);
        Assert.True(Game.Until(() => Me.head == 4 && panel.HeadIcon.spriteName == "4"), "a basic head is chosen");
        Tap(panel.ButtonChangeHead);
        Assert.True(Game.Until(() => (ui = UnityEngine.Object.FindObjectOfType<UIChangeAvatar>()) != null && ui.HeroAvatars.Items.Count == 1));
        Tap(Items<UIAvatarItem>(ui.HeroAvatars, 0).UIItem);
        Assert.True(Game.Until(() => Me.head == hero && St.player.head == hero), "a 3-star hero's head is chosen");
    }

    [Fact]
    public void LevelUp_ShowsThePopupWithTheFeatureItUnlocks()
    {
        Server(s => { s.player.level = Me.level = 10; s.player.exp = Me.exp = 990; s.player.exp_max = Me.exp_max = 1000; s.NewDay(); s.daily["energy"] = 1; s.todo_claimed.Remove(3); });
        Features();
        // The tower shop is closed at level 10.
        Assert.False(mySingleton<MyFeatureManager>.Instance.CheckFeatureEnabled(UIConfig.ui_Shop_Tower, 0));
        int energyMax = Me.energy_max;
        // Finishing activity 3 levels the player to 11. The pop-up shows old and new level, the
        // old energy max, and the feature it opens, which is now enabled.
        mySingleton<MyNetManager>.Instance.todolistController.Finish(3);
        UILevelUp ui = null;
        Assert.True(Game.Until(() => (ui = UnityEngine.Object.FindObjectOfType<UILevelUp>()) != null && ui.IsActived), "the level-up pop-up shows");
        Assert.Equal(Lang("levelup_oldvalue_0", 10), ui.OldValues[0].text);
        Assert.Equal(Lang("levelup_newvalue", 11), ui.NewValues[0].text);
        Assert.Equal(Lang("levelup_oldvalue_2", energyMax), ui.OldValues[2].text);
        Assert.Equal(Lang("levelup_oldvalue_4", "爬塔商店"), ui.OldValues[4].text);
        Assert.True(mySingleton<MyFeatureManager>.Instance.CheckFeatureEnabled(UIConfig.ui_Shop_Tower, 0));
        Tap(ui.ButtonClose);
        // Level, exp max and hero level return to 10, and features are rebuilt for that level.
        Server(s => { s.player.level = Me.level = 10; s.player.exp_max = Me.exp_max = 1000; s.player.hero_level = Me.hero_level = 10; });
        Features();
    }

    [Fact]
    public void AwardPanel_ListsAnAwardsItems()
    {
        UIAwardPanel ui = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_AwardPanel) as UIAwardPanel;
        ui.SetTitle("宝箱");
        // Exp 5, coin 100, then seven of goods 4 and two of goods 301. Goods 4 is shown as arena
        // coin, so the four entries are exp, coin, arena coin and goods.
        ui.SetAwards(new AwardData { exp = 5, coin = 100, goods_tid = new[] { 4, 301 }, goods_num = new[] { 7, 2 } });
        Player.Frames(2);
        UIAwardItems[] items = ui.GetComponentsInChildren<UIAwardItems>();
        Assert.Equal(new[] { AwardItemType.awardsmall_exp, AwardItemType.awardsmall_coin, AwardItemType.awardsmall_arenacoin, AwardItemType.awardsmall_goods }, items.Select(i => i.type));
        Assert.Equal(new[] { "x5", "x100", "x7", "x2" }, items.Select(i => i.Count.text));
        Assert.Equal("Item301", items[3].GoodsIcon.Icon.spriteName);
        // Setting new awards replaces the old entries: only x50 remains.
        ui.SetAwards(new AwardData { coin = 50 });
        Player.Frames(2);
        Assert.Equal(new[] { "x50" }, ui.GetComponentsInChildren<UIAwardItems>().Select(i => i.Count.text));
        Tap(ui.Button);
        Assert.True(Game.Until(() => !ui.IsShow));
    }

    [Fact]
    public void GmNotice_FromTheServerScrollsBy()
    {
        // A GM notice from the server shows its text in the scroll bar with no button. Within 30
        // it scrolls off: the bar is either gone or inactive.
        GameServer.Notices.Gm(Game.Server, "今晚八点维护");
        UISystemNotice bar = null;
        Assert.True(Game.Until(() => (bar = mySingleton<MyUIManager>.Instance.UI_SystemNotice) != null && bar.gameObject.activeSelf && bar.Content.text == "今晚八点维护"), "the notice shows");
        Assert.False(bar.Button.gameObject.activeSelf);
        Assert.True(Game.Until(() => mySingleton<MyUIManager>.Instance.UI_SystemNotice == null || !bar.gameObject.activeSelf, 30), "it scrolls by and goes");
    }

    [Fact]
    public void ServerNotice_ShowsOnceADay()
    {
        string key = GameUtility.GetPlayerIdentifier("notice_timestamp");
        // The notice timestamp is set to a day ago, so detection counts it as a new day.
        PlayerPrefs.SetInt(key, ServerTime.Time - 86400);
        ServerNoticeDetector detector = new GameObject("Detector").AddComponent<ServerNoticeDetector>();
        detector.IsNewComer = false;
        detector.Detect();
        UIServerNotice ui = null;
        Assert.True(Game.Until(() => (ui = UnityEngine.Object.FindObjectOfType<UIServerNotice>()) != null && ui.IsActived), "the day's notice shows");
        // The notice text starts with the first line of the notice file for the current server id.
        Assert.StartsWith(System.IO.File.ReadAllLines(System.IO.Path.Combine(GameServer.ServerHost.DefaultData, "notice", UIGateway.SERVER_ID + ".txt"))[0], ui.Content.text);
        Tap(ui.ButtonClose);
        Assert.True(Game.Until(() => !ui.IsShow));
        // Closing records today as the notice timestamp.
        Assert.True(GameUtility.GetDateTime(PlayerPrefs.GetInt(key)).Date == GameUtility.GetDateTime(ServerTime.Time).Date);
        // A second detection on the same day shows no notice within two seconds.
        detector = new GameObject("Detector").AddComponent<ServerNoticeDetector>();
        detector.IsNewComer = false;
        detector.Detect();
        Player.Wait(2);
        Assert.Null(UnityEngine.Object.FindObjectOfType<UIServerNotice>());
        UnityEngine.Object.Destroy(detector.gameObject);
    }
}
