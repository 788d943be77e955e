/*
 * Checks the framework as the game boots it: what the launcher leaves behind, when the model queue
 * runs its models, how the task queue takes turns and reports progress, and how UI layers open,
 * cover, return and replace panels. Each test instance calls Game.Boot, which returns at once
 * after its first call, so every test shares one booted game and its singleton managers. The tests
 * move the game forward with Player.Frames and Player.Wait, then read the managers' state.
 */
using Misc.Core.Tasks;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    public FrameworkTests()
    {
        Game.Boot();
    }

    [Fact]
    public void Launcher_LoadsTextInitialisesUIAndGoes()
    {
        // Booting should leave the system launched, its text loaded, the UI control and the pop
        // layer ready, and the launcher object replaced by the framework object at the scene root.
        Assert.True(MySystemManager.Instance.Launched);
        Assert.NotEqual(string.Empty, MyLanguageManager.Instance.GetSysText("system_ok"));
        Assert.NotNull(MyUIManager.Instance.UI_Control);
        Assert.NotNull(MyUIManager.Instance.GetLayerMask(UILayerIndex.Layer_Pop));
        Assert.Null(GameObject.Find("/Launcher"));
        Assert.NotNull(GameObject.Find("/MyFramework"));
    }

    class CountingModel : model.Model
    {
        public int Runs;
        readonly int _again;

        public CountingModel(float delay, int again = 0)
        {
            _fDelayTime = delay;
            _again = again;
        }

        /// <summary>
        /// Each call counts one run and returns true while Runs is at most _again. With again = 2,
        /// runs 1 and 2 return true and run 3 returns false, which is the three runs the queue test
        /// expects.
        /// </summary>
        public override bool Update()
        {
            Runs++;
            return Runs <= _again;
        }
    }

    [Fact]
    public void ModelQueue_RunsImmediateModelsAtOnceDelayedOnesAfterTheirTimeAndRequeuesOnTrue()
    {
        CountingModel now = new CountingModel(0);
        MyModelManager.Instance.AddModel(now);
        Assert.Equal(1, now.Runs);

        CountingModel later = new CountingModel(0.5f);
        MyModelManager.Instance.AddModel(later);
        // A delay of 0.5: no run at 0.3 seconds, and one run once 0.7 seconds have passed.
        Player.Wait(0.3f);
        Assert.Equal(0, later.Runs);
        Player.Wait(0.4f);
        Assert.Equal(1, later.Runs);

        CountingModel again = new CountingModel(0, 2);
        MyModelManager.Instance.AddModel(again, true);
        Player.Frames(10);
        Assert.Equal(3, again.Runs);
    }

    class StepTask : TaskBase
    {
        int _ticks;
        readonly int _steps;

        public StepTask(string description, int steps)
        {
            SetDescription(description);
            _steps = steps;
        }

        /// <summary>
        /// The queue test expects one Tick per frame: with four steps, two frames give Progress 2/4
        /// = 0.5 and four frames finish the task.
        /// </summary>
        public override bool IsDone { get { return _ticks >= _steps; } }

        public override void Tick()
        {
            _ticks++;
            Token.Progress = (float)_ticks / _steps;
        }
    }

    [Fact]
    public void TaskQueue_RunsTasksInTurnReportingProgress()
    {
        TaskQueue queue = new TaskQueue();
        queue.Add(new StepTask("first", 4));
        queue.Add(new StepTask("second", 1));
        queue.Run();
        Assert.Equal("first", queue.Current.Description);
        Player.Frames(2);
        Assert.Equal(0.5f, queue.CurrentProgress.Progress);
        Assert.False(queue.AllFinished);
        Player.Frames(2);
        Assert.Equal("second", queue.Current.Description);
        Player.Frames(1);
        Assert.True(queue.AllFinished);
        Assert.Null(queue.Current);

        BattlePreloadTask preload = new BattlePreloadTask { Heros = new System.Collections.ArrayList(), Effects = new System.Collections.ArrayList { 90001, 90002 }, Bgs = new System.Collections.ArrayList() };
        TaskQueue battle = new TaskQueue();
        battle.Add(preload);
        battle.Add(new StepTask("fight", 1));
        battle.Run();
        // The preload spans several frames. The first effect id is cached while the preload is
        // still current and unfinished, and the second is cached by the time the whole queue ends.
        Assert.True(Game.Until(() => UnitFactory.Instance.IsCache(90001)));
        Assert.Same(preload, battle.Current);
        Assert.False(preload.IsDone);
        Assert.True(Game.Until(() => battle.AllFinished));
        Assert.True(UnitFactory.Instance.IsCache(90002));
    }

    [Fact]
    public void ShowUI_HigherIndexOpensALayer_SameIndexPanelReplacesTheLast()
    {
        UIControl control = MyUIManager.Instance.UI_Control;
        control.RemoveAll();
        UILayer bottom = control.CurrentLayer;

        UIBase page = control.ShowUI(UIConfig.ui_Page);
        UILayer pageLayer = control.CurrentLayer;
        Assert.NotSame(bottom, pageLayer);
        Player.Frames(1);
        Assert.True(page.IsActived);

        // A popup opens a layer above the page's, deactivates the page and hides its layer.
        // Closing it destroys it (the Unity == null check) and brings both back.
        UIBase pop = control.ShowUI(UIConfig.ui_TextType);
        Assert.NotSame(pageLayer, control.CurrentLayer);
        Assert.False(page.IsActived);
        Assert.False(pageLayer.gameObject.activeSelf);

        pop.Close();
        Player.Wait(0.2f);
        Assert.True(pop == null);
        Assert.Same(pageLayer, control.CurrentLayer);
        Assert.True(page.IsActived);

        // ui_Select shares the page's layer index, so it replaces the page on that layer and the
        // page is destroyed.
        UIBase select = control.ShowUI(UIConfig.ui_Select);
        Player.Frames(2);
        Assert.True(page == null);
        Assert.Same(select, control.CurrentLayer.GetTop());
        control.RemoveAll();
    }

    [Fact]
    public void PopUp_ScalesInOnShowAndIsRemovedAfterItsCloseTween()
    {
        UIControl control = MyUIManager.Instance.UI_Control;
        UIBase pop = control.ShowUI(UIConfig.ui_TextType);
        // The popup grows from scale zero to one within 0.35 seconds. On Close it shrinks for a
        // short tween, and only after that is it destroyed and its layer emptied.
        Assert.Equal(Vector3.zero, pop.transform.localScale);
        Player.Wait(0.35f);
        Assert.Equal(Vector3.one, pop.transform.localScale);

        pop.Close();
        Player.Wait(0.05f);
        Assert.True(pop != null);
        Assert.NotEqual(Vector3.one, pop.transform.localScale);
        Player.Wait(0.1f);
        Assert.True(pop == null);
        Assert.Equal(0, control.CurrentLayer.NumUI);
    }
}
