/*
 * Shows one dungeon chapter map at a time, with tabs switching between the normal and elite
 * chapter lists and left/right buttons or swipes stepping through a linked list of chapters. Every
 * navigation path ends in SetChapter: tab change, button, swipe, SetQuery, SetTab and activation
 * all lead there. SetChapter slides the old chapter view out and builds a new one through the UI
 * factory. _type and _current are the shared state: _type picks which chapter list
 * GetCurrentChapter reads, and _current is the shown chapter view, whose running tween blocks
 * further moves. On activation the panel defaults to the normal type, picks a chapter, and
 * registers with the tutorial manager so tutorial steps can point at the elite tab or at a map
 * node.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using proto;
using System;
using System.Collections.Generic;
using UnityEngine;

[DungeonModule(DungeonId.Chapter)]
public class UIDungeons : UIPanelBase, ITutorialActivator, IDungeonModule, ITabbed
{
    public UISwipeDetector SwipeDetector;
    public tk2dUIToggleButtonGroup TabButton;
    public tk2dBaseSprite BackNormal;
    public tk2dBaseSprite BackElite;
    public GameObject ButtonElite;
    public GameObject Prefab_Arrow;
    public UIQueryDungeonsHand Prefab_Hand;

    private bool _activated;

    /// <summary>
    /// Width and height of one chapter page; LeftPosition and RightPosition sit one width off to
    /// either side and are used as slide-out and slide-in points.
    /// </summary>
    private Vector2 Size = new Vector2(905, 485);

    /// <summary>
    /// Dungeon the panel was asked to open on through SetQuery; it is handed to each newly built
    /// chapter and, when set, preferred over the player's progress chapter in UpdateDungeonModule.
    /// </summary>
    private DungeonState _queryState;

    public tk2dUIItem[] Masks;

    public GameObject Container;
    public tk2dUIItem LeftButton;
    public tk2dUIItem RightButton;
    /// <summary>
    /// Stays None until the first activation; the tab index is this enum's value minus one, a
    /// mapping SwitchDungeonType, SwichDungeonTypeNoEvent and SetTab all rely on.
    /// </summary>
    private DungeonType _type;
    private UIDungeonChapter _current;

    private Vector3 LeftPosition { get { return new Vector3(-Size.x, 0); } }
    private Vector3 RightPosition { get { return new Vector3(Size.x, 0); } }
    /// <summary>
    /// Builds a chapter view through the factory, gives its map an inactive arrow and hand from the
    /// prefabs when it has none, and parents it at the container origin.
    /// </summary>
    private UIDungeonChapter GetChapter(LinkedListNode<DungeonChapter> chapter)
    {
        GameObject o = UIFactory.Instance.CreateDungeonChapter(chapter.Value);

        var uiChapter = o.GetComponent<UIDungeonChapter>();
        if (uiChapter.Map.Arrow == null && Prefab_Arrow != null)
        {
            uiChapter.Map.Arrow = Instantiate(Prefab_Arrow) as GameObject;
            uiChapter.Map.Arrow.transform.parent = uiChapter.Map.transform;
            uiChapter.Map.Arrow.SetActive(false);
        }
        if (uiChapter.Map.Hand == null && Prefab_Hand != null)
        {
            uiChapter.Map.Hand = Instantiate(Prefab_Hand) as UIQueryDungeonsHand;
            uiChapter.Map.Hand.transform.parent = uiChapter.Map.transform;
            uiChapter.Map.Hand.transform.localPosition = Vector3.zero;
            uiChapter.Map.Hand.gameObject.SetActive(false);
        }
        uiChapter.transform.parent = Container.transform;
        uiChapter.transform.localPosition = Vector3.zero;
        o.SetActive(true);
        return uiChapter;
    }

    protected override void _Awake()
    {
        base._Awake();

        LeftButton.OnClick += OnLeftClick;
        RightButton.OnClick += OnRightClick;

        SwipeDetector.OnSwipe += OnSwipe;

        // Starting on tab 0 shows only the normal backdrop; OnChange is subscribed afterwards, so
        // this initial selection runs no tab handler.
        TabButton.SelectedIndex = 0;
        if (BackNormal != null) BackNormal.gameObject.SetActive(TabButton.SelectedIndex == 0);
        if (BackElite != null) BackElite.gameObject.SetActive(TabButton.SelectedIndex == 1);
        TabButton.OnChange += OnTabChange;
        foreach (var tMaskItem in Masks)
        {
            // Clicking any mask closes the panel.
            tMaskItem.OnClick += Close;
        }
    }

    protected override void _OnMaskClick()
    {
        base._OnMaskClick();
        Close();
    }

    protected override void _OnActived()
    {
        base._OnActived();

        // On first activation Normal is set without firing OnTabChange, so no chapter is built
        // before UpdateDungeonModule picks one.
        if (_type == DungeonType.None) SwichDungeonTypeNoEvent(DungeonType.Normal);
        UpdateDungeonModule();

        MyTutorialManager.Instance.RegisterTutorialUI(this);
        _activated = true;
    }

    protected override void _SetShow()
    {
        base._SetShow();
    }

    /// <summary>
    /// Changes tab and type while unsubscribed from OnChange, so neither the backdrop fade nor
    /// SetToCurrent runs; callers then choose the chapter themselves.
    /// </summary>
    private void SwichDungeonTypeNoEvent(DungeonType type)
    {
        if (_type != type)
        {
            TabButton.OnChange -= OnTabChange;

            TabButton.SelectedIndex = (int)type - 1;
            _type = type;

            TabButton.OnChange += OnTabChange;
        }
    }

    private void SwitchDungeonType(DungeonType type)
    {
        if (_type != type)
        {
            // _type is updated before SelectedIndex, so if the group raises OnChange, the
            // handler's own SwitchDungeonType call finds the type unchanged and does nothing.
            _type = type;

            TabButton.SelectedIndex = (int)type - 1;

            SetToCurrent(type);
        }
    }
    private void SetToCurrent(DungeonType type)
    {
        SetChapter(GetCurrentChapter(type));
    }
    public void SetChapter(int id, DungeonType type)
    {
        var chapter = MyDungeonManager.Instance.GetChapter(id, type);
        SetChapter(chapter);
    }
    /// <summary>
    /// Does nothing while the current chapter is still tweening. A neighbouring chapter slides in
    /// from the side opposite to where the old one leaves; any other chapter swaps in place.
    /// </summary>
    private void SetChapter(LinkedListNode<DungeonChapter> chapter)
    {
        var last = _current;
        int direction = 0;
        if (_current != null)
        {
            if (!_current.TweenCompleted)
            {
                return;
            }
            // Moving to the previous chapter pushes the old view out to the right (direction 1);
            // moving to the next pushes it left (direction -1).
            if (_current.Chapter.Previous == chapter)
            {
                _current.Remove(RightPosition);
                direction = 1;
            }
            else if (_current.Chapter.Next == chapter)
            {
                _current.Remove(LeftPosition);
                direction = -1;
            }
            else
            {
                _current.Remove(_current.transform.localPosition);
            }
            _current = null;
        }

        _current = GetChapter(chapter);
        if (_current != null)
        {
            _current.SetQuery(_queryState);
            _current.SetChapter(chapter);
            if (last != null && direction != 0)
            {
                // Direction -1 (moving forward) brings the new chapter in from the right,
                // direction 1 from the left; jumps and first shows appear in place.
                _current.Show(direction == -1 ? RightPosition : LeftPosition);
            }
            else
                _current.Show();
        }

        LeftButton.gameObject.SetActive(_current.Chapter.Previous != null);

        // The right arrow shows only when a next chapter exists and the last dungeon of this
        // chapter has a state.
        RightButton.gameObject.SetActive(_current.Chapter.Next != null &&
            _current.Chapter.Value.Last.Value.dungeonState != null);
    }

    /// <summary>
    /// Tears down the shown chapter and resets tab and backdrops to normal so the next opening
    /// starts fresh; clearing _activated lets UpdateDungeonModule pick a chapter again.
    /// </summary>
    public override void Dispose()
    {
        if (_current != null)
        {
            _current.RemoveFromView();
            _current = null;

            SwichDungeonTypeNoEvent(DungeonType.Normal);
            if (BackNormal != null)
            {
                BackNormal.gameObject.SetActive(true);
                BackNormal.color = Color.white;
            }
            if (BackElite != null)
            {
                BackElite.gameObject.SetActive(false);
                BackElite.color = new Color(1, 1, 1, 0);
            }
        }

        MyTutorialManager.Instance.UnregisterTutorialUI(this);

        base.Dispose();

        _activated = false;
    }
    protected override void _OnDeactived()
    {
        base._OnDeactived();

        MyTutorialManager.Instance.UnregisterTutorialUI(this);
    }
    /// <summary>
    /// Running backdrop tweens are killed first so fades don't overlap; the 0.01 s fades swap
    /// backdrops almost at once, the hidden one is deactivated on completion, and the type switch
    /// then rebuilds the chapter.
    /// </summary>
    private void OnTabChange(tk2dUIToggleButtonGroup tabButton)
    {
        if (BackElite != null) HOTween.Kill(BackElite);
        if (BackNormal != null) HOTween.Kill(BackNormal);
        switch (tabButton.SelectedIndex)
        {
            case 0:
                if (BackElite != null)
                {
                    HOTween.To(BackElite, 0.01f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).OnComplete(() =>
                    {
                        BackElite.gameObject.SetActive(false);
                    }));
                }
                if (BackNormal != null)
                {
                    BackNormal.gameObject.SetActive(true);
                    HOTween.To(BackNormal, 0.01f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));
                }

                SwitchDungeonType(DungeonType.Normal);

                break;
            case 1:
                if (BackElite != null)
                {
                    BackElite.gameObject.SetActive(true);
                    HOTween.To(BackElite, 0.01f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));
                }
                if (BackNormal != null)
                {
                    HOTween.To(BackNormal, 0.01f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).OnComplete(() =>
                    {
                        BackNormal.gameObject.SetActive(false);
                    }));
                }
                SwitchDungeonType(DungeonType.Elite);
                break;
        }
    }
    private void OnSwipe(Vector3 vector)
    {
        // A swipe of more than 15 units along x acts like an arrow press: rightward goes to the
        // previous chapter, leftward to the next; smaller movements are ignored.
        if (vector.x > 15)
        {
            OnLeftClick();
        }
        else if (vector.x < -15)
        {
            OnRightClick();
        }
    }
    private void OnLeftClick()
    {
        // Button visibility set in SetChapter doubles as the bounds check, so swipes can't step
        // past either end.
        if (LeftButton.gameObject.activeInHierarchy)
        {
            SetChapter(_current.Chapter.Previous);
        }
    }
    private void OnRightClick()
    {
        if (RightButton.gameObject.activeInHierarchy)
        {
            // When the next chapter's minimum level is above the player's level, a localized
            // message with that level is shown instead of moving.
            if (_current.Chapter.Next.Value.Level_Min > mySingleton<PlayerInfo>.Instance.level)
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonchapter_levelmsg"), _current.Chapter.Next.Value.Level_Min));
                return;
            }
            SetChapter(_current.Chapter.Next);
        }
    }
    /// <summary>
    /// Picks a new chapter when none is shown or, before activation completes, when the shown one
    /// is one behind the progress chapter or of another type; the query state wins over progress
    /// then. Otherwise the shown chapter is rebuilt to refresh it.
    /// </summary>
    public void UpdateDungeonModule()
    {
        if (_type == DungeonType.None)
        {
            return;
        }
        // The elite tab appears only once an elite chapter is reachable.
        ButtonElite.SetActive(GetCurrentChapter(DungeonType.Elite) != null);
        var current = GetCurrentChapter(_type);
        if (_current == null || (!_activated && (_current.Chapter == current.Previous || _current.Chapter.Value.Type != _type)))
        {
            if (_queryState != null)
            {
                SetChapter(_queryState.Chapter);
            }
            else
            {
                SetChapter(current);
            }
        }
        else
        {
            SetChapter(_current.Chapter);
        }

    }


    /// <summary>
    /// Takes the chapter of the next dungeon, or of the current one when there is no next, and
    /// steps back one chapter if the player is below its minimum level. Example: next dungeon in a
    /// chapter needing level 30, player at 28, returns the previous chapter.
    /// </summary>
    public LinkedListNode<DungeonChapter> GetCurrentChapter(DungeonType type)
    {
        LinkedListNode<DungeonChapter> chapter;
        var temp = MyDungeonManager.Instance.GetDungeonNext(type);
        if (temp == null)
        {
            temp = MyDungeonManager.Instance.GetDungeonCurrent(type);
        }
        chapter = temp.Value.Chapter;


        if (chapter.Value.Level_Min > mySingleton<PlayerInfo>.Instance.level)
        {
            chapter = chapter.Previous;
        }
        return chapter;
    }


    #region ITutorialActivator Members

    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.Dungeons; }
    }

    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        TutorialTrigger_UI trigger;
        int index = 0;
        // A FeatureEnabled event points the tutorial at the elite tab button (index 1); other
        // events point at the map node whose dungeon id equals the trigger config's param.
        if (e.Type == TutorialEventType.FeatureEnabled)
        {
            trigger = MyTutorialManager.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = MyTutorialManager.Instance.GetTutorialTriggerConfig(config.items[index]);
            trigger.UIItem = TabButton.ToggleBtns[1].uiItem;
            MyTutorialManager.Instance.RegisterTrigger(trigger);
            return true;
        }

        trigger = MyTutorialManager.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
        trigger.TriggerConfig = MyTutorialManager.Instance.GetTutorialTriggerConfig(config.items[index]);

        UIDungeonChapterNode_Base node = null;
        foreach (var n in _current.Map.Nodes)
        {
            if (n.Data.Value.dungeonConfig.id == trigger.TriggerConfig.param)
            {
                node = n;
                break;
            }
        }

        // When no node matches, the manager is asked to refresh after a delay of 10 and failure is
        // reported.
        if (node == null)
        {
            MyTutorialManager.Instance.DelayRefresh(10);
            return false;
        }

        trigger.UIItem = node.UIItem;
        MyTutorialManager.Instance.RegisterTrigger(trigger);

        return true;

    }

    public void DeactiveTutorialUI()
    {
    }

    #endregion


    /// <summary>
    /// Inverse of the SelectedIndex mapping: index 0 becomes enum value 1.
    /// </summary>
    public void SetTab(int index)
    {
        DungeonType dungeon = (DungeonType)Enum.ToObject(typeof(DungeonType), index + 1);
        SwitchDungeonType(dungeon);
    }

    /// <summary>
    /// The state is stored before the type switch so any chapter built during it already receives
    /// the query; then the dungeon's own chapter is shown.
    /// </summary>
    public void SetQuery(DungeonState state)
    {
        _queryState = state;
        SwitchDungeonType(state.Chapter.Value.Type);
        SetChapter(_queryState.Chapter);
    }
}
