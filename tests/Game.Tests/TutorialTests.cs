using System.Collections.Generic;
using proto;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    static MyTutorialManager Tutorials { get { return mySingleton<MyTutorialManager>.Instance; } }

    public TutorialTests()
    {
        Game.EnterTown();
        System.Console.WriteLine("CTOR tutoring=" + Tutorials.IsTutoring() + " fin1=" + Tutorials.IsFinishedTutorial(1) + " vals=" + Game.Server.State.client_values.Count);
        // ends what runs and forgets the progress, so each test starts from a new player's tutorials
        while (Tutorials.IsTutoring())
            Tutorials.FinishTutorial();
        Tutorials.SetClientValues(new List<p_client_value>());
        Player.Frames(2);
    }

    /// <summary>The first hero the player can summon, as MyHeroManager's red-dot detection finds it.</summary>
    static HeroInfo Summonable()
    {
        foreach (HeroInfo info in mySingleton<MyHeroManager>.Instance.GetHeroList().Values)
            if (info.heroData == null && mySingleton<MyHeroManager>.Instance.DetectHeroSummon(info))
                return info;
        return null;
    }

    static string Text(string path)
    {
        return Start.Find(path).GetComponent<TextMesh>().text;
    }

    static string Saved(int key)
    {
        p_client_value value = Game.Server.State.client_values.Find(v => v.key == key);
        return value == null ? null : value.value;
    }

    [Fact]
    public void Tutorial_StoryLinesThenHandOnTheMenuOpensHeroesAndIsSaved()
    {
        HeroInfo hero = Summonable();
        Assert.NotNull(hero);
        Tutorials.SendEvent(TutorialEventType.HeroCanSummon, hero.heroConfig.id);

        Assert.True(Game.Until(() => Game.Active("ui_Story")), "the story shows");
        Assert.Equal(hero.heroConfig.name, Text("ui_Story/HeroName"));
        Assert.Equal("我的灵魂石已经集齐了！", Text("ui_Story/Content"));
        Start.Tap("ui_Story/Background");
        Assert.Equal(mySingleton<MyHeroManager>.Instance.GetHeroConfig(1).name, Text("ui_Story/HeroName"));
        Start.Tap("ui_Story/Background");
        Start.Tap("ui_Story/Background");
        Assert.True(Tutorials.IsFinishedTutorial(1));
        Assert.True(Game.Until(() => !Game.Active("ui_Story") && Game.Active("ui_Hand")), "the hand replaces the story");

        TutorialHand hand = Start.Find("ui_Hand").GetComponent<TutorialHand>();
        Assert.Equal(Start.Find("HUD/MainMenu/Button0").transform.position, hand.TargetPosition);
        Assert.Equal("点这里打开菜单", Text("ui_Bubble/Content"));
        Start.Tap("ui_Hand/Container/UIItem");
        Assert.True(mySingleton<MyUIManager>.Instance.UI_MainMenu.Show);
        Assert.True(Game.Until(() => Game.Active("ui_Hand") && hand.TargetPosition == Start.Find("HUD/MainMenu/ui_Heroes").transform.position),
            "the hand moves to the heroes button");

        Start.Tap("ui_Hand/Container/UIItem");
        UIBase top = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
        Assert.Equal(UIConfig.ui_Heroes, top.Name);
        Assert.False(Tutorials.IsTutoring());
        Assert.True(Game.Until(() => Saved(MyTutorialManager.CLIENT_KEY_TUTORIALS) == "1,2" && Saved(MyTutorialManager.CLIENT_KEY_TRIGGERS) == "1,2,3"),
            "the progress is saved on the server");
        top.Close();
        Player.Frames(2);
        Assert.False(Game.Active("ui_Hand"));

        // a finished tutorial does not start again
        Tutorials.SendEvent(TutorialEventType.HeroCanSummon, hero.heroConfig.id);
        Player.Frames(3);
        Assert.False(Tutorials.IsTutoring());
    }

    [Fact]
    public void Events_NoMatchStartsNothing_FinishedTriggerIsSkipped_ClosedScreenRecreatesTriggers()
    {
        System.Console.WriteLine("T1 tutoring=" + Tutorials.IsTutoring());
        Tutorials.SendEvent(TutorialEventType.NewEquip, 0);
        Player.Frames(3);
        System.Console.WriteLine("T1b tutoring=" + Tutorials.IsTutoring());
        Assert.False(Tutorials.IsTutoring());
        Assert.False(Game.Active("ui_Story") || Game.Active("ui_Hand"));

        // the story step is done: the tutorial ends at once and its next one points at the menu
        Tutorials.SetClientValues(new List<p_client_value> { new p_client_value { key = MyTutorialManager.CLIENT_KEY_TRIGGERS, value = "1" } });
        Tutorials.SendEvent(TutorialEventType.HeroCanSummon, Summonable().heroConfig.id);
        Assert.True(Game.Until(() => Game.Active("ui_Hand")), "the menu step shows");
        Assert.False(Game.Active("ui_Story"));
        Assert.True(Tutorials.IsFinishedTutorial(1));

        // the menu goes away with its step; back again, the step is made anew
        IUIMain main = mySingleton<MyUIManager>.Instance.UI_Main;
        UIMainMode mode = main.Mode;
        main.SetMode(UIMainMode.Infos);
        Player.Frames(2);
        Assert.False(Tutorials.IsTriggering());
        Assert.False(Game.Active("ui_Hand"));
        main.SetMode(mode);
        Assert.True(Game.Until(() => Game.Active("ui_Hand")), "the step shows again");
        Assert.True(Tutorials.IsTutoring());
    }
}
