/*
 * These tests drive the tutorial manager through its client values and events, and check the
 * story, hand and bubble displays on screen. Begin hands it finished trigger ids and then an
 * event. Showing, Summonable and Saved read the screen, the hero list and the test server's saved
 * client values. The constructor and Dispose both end every running tutorial, so each test starts
 * from a town with none showing.
 */
using System.Collections.Generic;
using proto;
using UnityEngine;
using Xunit;
using static Screens;

public class TutorialTests : System.IDisposable
{
    static MyTutorialManager Tutorials { get { return mySingleton<MyTutorialManager>.Instance; } }

    /// <summary>
    /// Dispose is called here as well, to end the tutorial the town starts by itself before the
    /// test begins.
    /// </summary>
    public TutorialTests()
    {
        Game.EnterTown();
        Dispose();
    }

    /// <summary>Ends every tutorial that runs (the town starts the first one by itself), so none shows in other tests.</summary>
    public void Dispose()
    {
        Game.EndTutorials();
        // Waits half a second after ending the tutorials, so their displays can close.
        Player.Wait(0.5f);
    }

    /// <summary>The progress the server would give (finished trigger ids), then the event, in one frame.</summary>
    static void Begin(string finishedTriggers, TutorialEventType type, int param)
    {
        // The finished ids go in under the triggers key. An empty string means no trigger is
        // finished.
        List<p_client_value> values = new List<p_client_value>();
        values.Add(new p_client_value { key = MyTutorialManager.CLIENT_KEY_TRIGGERS, value = finishedTriggers });
        Tutorials.SetClientValues(values);
        Tutorials.SendEvent(type, param);
    }

    static bool Showing(string display)
    {
        GameObject go = Player.FindPath(display);
        // A display counts as shown only if it exists, is active in the hierarchy and its
        // TutorialDisplayBase reports IsShow. Any one of these alone is not enough.
        return go != null && go.activeInHierarchy && go.GetComponent<TutorialDisplayBase>().IsShow;
    }

    /// <summary>The first hero the player can summon, as MyHeroManager's red-dot detection finds it.</summary>
    static HeroInfo Summonable()
    {
        // A hero counts as summonable if it is not owned yet (heroData is null) and
        // DetectHeroSummon accepts it. Returns null if no hero qualifies.
        foreach (HeroInfo info in mySingleton<MyHeroManager>.Instance.GetHeroList().Values)
            if (info.heroData == null && mySingleton<MyHeroManager>.Instance.DetectHeroSummon(info))
                return info;
        return null;
    }

    static string Saved(int key)
    {
        // Reads the value the test server stored for the key, or null if the client never saved
        // it.
        p_client_value value = Game.Server.State.client_values.Find(v => v.key == key);
        return value == null ? null : value.value;
    }

    [Fact]
    public void Tutorial_StoryLinesThenHandOnTheMenuOpensHeroesAndIsSaved()
    {
        HeroInfo hero = Summonable();
        Assert.NotNull(hero);
        // Clearing the server's values makes the Saved checks below see only what this run writes.
        Game.Server.State.client_values.Clear();
        Begin("", TutorialEventType.HeroCanSummon, hero.heroConfig.id);

        Assert.True(Game.Until(() => Showing("ui_Story")), "the story shows");
        Assert.Equal(hero.heroConfig.name, Text("ui_Story/HeroName"));
        Assert.Equal("我的灵魂石已经集齐了！", Text("ui_Story/Content"));
        Start.Tap("ui_Story/Background");
        // The second story line is spoken by hero config 1.
        Assert.Equal(mySingleton<MyHeroManager>.Instance.GetHeroConfig(1).name, Text("ui_Story/HeroName"));
        Start.Tap("ui_Story/Background");
        Start.Tap("ui_Story/Background");
        // After the story's taps, tutorial id 1 is saved as done.
        Assert.True(Game.Until(() => Saved(MyTutorialManager.CLIENT_KEY_TUTORIALS) == "1"), "the story's tutorial is done");
        Assert.True(Game.Until(() => !Showing("ui_Story") && Showing("ui_Hand")), "the hand replaces the story");

        Assert.Equal("点这里打开菜单", Text("ui_Bubble/Content"));
        Start.Tap("ui_Hand/Container/UIItem");
        Assert.True(mySingleton<MyUIManager>.Instance.UI_MainMenu.Show);
        Assert.True(Game.Until(() => Showing("ui_Hand") && Text("ui_Bubble/Content") == "召唤新英雄"), "the hand moves to the heroes button");

        Start.Tap("ui_Hand/Container/UIItem");
        UIHeroes top = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop() as UIHeroes;
        Assert.NotNull(top);
        // the last step points at the hero to summon, on the heroes screen
        Assert.True(Game.Until(() => Showing("ui_Hand") && Text("ui_Bubble/Content") == "点击召唤"), "the hand moves to the hero");
        // The hero to summon must be first in the collected list, and the hand's target must match
        // that item's position. Only x and y are compared, so depth is ignored.
        Transform target = ((UIHeroListItem)top.Collected.Items[0]).UIItem.transform;
        Assert.Equal(hero.heroConfig.id, ((UIHeroListItem)top.Collected.Items[0]).HeroInfo.heroConfig.id);
        Vector3 at = Player.FindPath("ui_Hand").GetComponent<TutorialHand>().TargetPosition;
        Assert.Equal(new Vector2(target.position.x, target.position.y), new Vector2(at.x, at.y));
        Start.Tap("ui_Hand/Container/UIItem");
        Assert.True(Game.Until(() => Game.Active("StaticGameUI/MessageBox/ButtonOK")), "summoning is asked");
        Start.Tap("StaticGameUI/MessageBox/ButtonCancel");
        Assert.False(Tutorials.IsTutoring());
        // Cancelling the summon box still ends tutoring. Three tutorial ids and four trigger ids
        // end up saved.
        Assert.True(Game.Until(() => Saved(MyTutorialManager.CLIENT_KEY_TUTORIALS) == "1,2,3" && Saved(MyTutorialManager.CLIENT_KEY_TRIGGERS) == "1,2,3,4"),
            "the progress is saved on the server");
        top.Close();
        Player.Frames(2);
        Assert.False(Showing("ui_Hand"));

        // a finished tutorial does not start again
        Tutorials.SendEvent(TutorialEventType.HeroCanSummon, hero.heroConfig.id);
        Player.Frames(3);
        Assert.False(Tutorials.IsTutoring());
    }

    [Fact]
    public void Events_NoMatchStartsNothing_FinishedTriggerIsSkipped_ClosedScreenRecreatesTriggers()
    {
        // NewEquip matches no trigger here, so nothing starts.
        Begin("", TutorialEventType.NewEquip, 0);
        Assert.False(Tutorials.IsTutoring());

        // the story step is done: the tutorial ends at once and its next one points at the menu
        Begin("1", TutorialEventType.HeroCanSummon, Summonable().heroConfig.id);
        Assert.True(Tutorials.IsTutoring());
        Assert.True(Game.Until(() => Showing("ui_Hand")), "the menu step shows");
        Assert.False(Showing("ui_Story"));
        Assert.True(Game.Until(() => Saved(MyTutorialManager.CLIENT_KEY_TUTORIALS) == "1"), "the story's tutorial is done");

        // the menu goes away with its step; back again, the step is made anew
        IUIMain main = mySingleton<MyUIManager>.Instance.UI_Main;
        UIMainMode mode = main.Mode;
        // Switching the main screen to Infos removes the menu. The step goes with it, and
        // IsTriggering turns false until the mode is restored.
        main.SetMode(UIMainMode.Infos);
        Player.Frames(2);
        Assert.False(Tutorials.IsTriggering());
        Assert.False(Showing("ui_Hand"));
        main.SetMode(mode);
        Assert.True(Game.Until(() => Showing("ui_Hand")), "the step shows again");
        Assert.True(Tutorials.IsTutoring());
    }
}
