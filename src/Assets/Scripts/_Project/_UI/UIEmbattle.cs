/*
 * Hero formation panel: lists the player's heroes in a grid filtered by tab, and lets them pick
 * heroes into a fixed set of slots ("buckets"). On enable it loads and sorts all heroes, and
 * SetEmbattle then preloads the saved formation for a battle type. Adding or removing a hero sets
 * _Change, and the next Update refreshes the grid, places bucket heroes on their slot positions
 * and totals their battle force. The start or OK button saves the chosen hero ids as the formation
 * and passes them to the caller's callback.
 */
using System.Collections.Generic;
using proto;
using UnityEngine;
using System;

public class UIEmbattle : UIPanelBase, ITutorialActivator
{
    /// <summary>
    /// Set to the panel most recently enabled; it is not cleared on disable.
    /// </summary>
    public static UIEmbattle Current;
    public tk2dUIToggleButtonGroup TabGroup;
    public tk2dUIItem StartButton;
    public tk2dUIItem OKButton;
    public GridLayout Content;
    public GameObject HeroContainer;
    public Transform[] BucketPosition;
    public tk2dSprite[] BucketHalos;
    public TextMesh Score;
    public TextMesh Label_Score;
    public TextMesh Label_OK;

    /// <summary>
    /// Sized to BucketPosition.Length, with unused slots padded with 0.
    /// </summary>
    private int[] _HeroIdList;
    private readonly List<IGridDataHolder> _HeroList = new List<IGridDataHolder>();
    /// <summary>
    /// Copies of the grid template placed in the slots, kept sorted by config seq; never longer
    /// than BucketPosition.Length.
    /// </summary>
    private readonly List<UIEmbattleHero> _BucketHeroes = new List<UIEmbattleHero>();
    private BattleType _BattleType;
    private EmbattleCallback _Callback;
    /// <summary>
    /// Dirty flag consumed by Update, so many changes in one frame cause a single refresh.
    /// </summary>
    private bool _Change = true;

    public delegate void EmbattleCallback(int[] heroes);

    protected override void _Awake()
    {
        base._Awake();

        TabGroup.OnChange += OnTabChange;
        StartButton.OnClick += OnStartButtonClick;
        OKButton.OnClick += OnStartButtonClick;

        // The grid is refreshed only from Update when _Change is set.
        Content.AutoUpdate = false;

        Score.text = string.Empty;
        Label_Score.text = mySingleton<MyLanguageManager>.Instance.GetSysText("system_label_score");
        Label_OK.text = mySingleton<MyLanguageManager>.Instance.GetSysText("system_ok");
    }
    protected override void _OnMaskClick()
    {
        base._OnMaskClick();
        Close();
    }
    protected override void _OnEnable()
    {
        base._OnEnable();

        Current = this;

        _HeroList.Clear();
        foreach (HeroInfo info in mySingleton<MyHeroManager>.Instance.HeroMap.Values)
        {
            _HeroList.Add(info);
        }
        // Higher level first, ties broken by ascending config id; e.g. levels 10 and 8 give 8 - 10
        // = -2, so the level-10 hero sorts first.
        _HeroList.Sort((x, y) =>
        {
            HeroInfo hx = x as HeroInfo, hy = y as HeroInfo;
            int result = hy.heroData.level - hx.heroData.level;
            if (result == 0)
            {
                result = hx.heroConfig.id - hy.heroConfig.id;
            }
            return result;
        });

        OnTabChange();
    }
    protected override void _OnDisable()
    {
        base._OnDisable();

        // Bucket heroes are destroyed and the tab reset, so a reopened panel starts empty on the
        // "all" tab until SetEmbattle applies a formation.
        RemoveAllBucketHeroes();

        _HeroList.Clear();
        TabGroup.SelectedIndex = 0;
        _Change = true;
    }

    protected override void _OnActived()
    {
        base._OnActived();

        MyTutorialManager.Instance.RegisterTutorialUI(this);
    }
    protected override void _OnDeactived()
    {
        base._OnDeactived();

        MyTutorialManager.Instance.UnregisterTutorialUI(this);
    }
    public override void Dispose()
    {
        base.Dispose();
        MyTutorialManager.Instance.UnregisterTutorialUI(this);
    }

    void Update()
    {
        // Runs at most once per frame however many adds, removes or tab changes set the flag.
        if (_Change)
        {
            _Change = false;
            Content.Refresh();
            LayoutBucketHeroes();
        }

    }

    private void OnTabChange(tk2dUIToggleButtonGroup tab = null)
    {
        // Uses _HeroList, which is already sorted, so the filtered grid keeps level order.
        var heroes = _HeroList.FindAll(DataFilter);
        Content.SetData(heroes);
        _Change = true;
    }

    private void _OnListHeroClick(UIEmbattleHero heroItem)
    {
        proto.p_hero_attr attr = mySingleton<MyHeroManager>.Instance.GetHeroAttr(BattleType, heroItem.HeroInfo.id);
        // A hero with attributes recorded for this battle type and hp 0 cannot be added; one with
        // no recorded attributes can.
        if (attr == null || attr.hp > 0)
        {
            AddBucketHero(heroItem);
        }
    }
    private void _OnBucketHeroClick(UIEmbattleHero heroItem)
    {
        RemoveBucketHero(heroItem);
    }
    private void OnStartButtonClick()
    {
        if (_BucketHeroes.Count <= 0)
        {
            mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("embattle_select_tint"));
            return;
        }

        // Example: 5 slots and bucket heroes with ids 11 and 7 give [11, 7, 0, 0, 0], in seq order
        // because _BucketHeroes is kept sorted.
        int maxSize = BucketPosition.Length;
        _HeroIdList = new int[maxSize];
        int i = 0;
        foreach (var hero in _BucketHeroes)
        {
            _HeroIdList[i] = hero.HeroInfo.id;
            ++i;
        }
        for (; i < maxSize; i++)
        {
            _HeroIdList[i] = 0;
        }

        // Without a callback, the formation is neither saved nor reported.
        if (_Callback != null)
        {
            mySingleton<MyHeroManager>.Instance.SetHeroFormation(BattleType, _HeroIdList);
            _Callback(_HeroIdList);
        }
    }

    private bool DataFilter(IGridDataHolder data)
    {
        HeroInfo info = data as HeroInfo;
        // Tab 0 shows every hero; any other tab shows only heroes whose config row equals the tab
        // index.
        return TabGroup.SelectedIndex == 0 || info.heroConfig.row == TabGroup.SelectedIndex; ;
    }

    private void ShowHalo()
    {

    }

    /// <summary>
    /// Heroes are matched by id, not by UI object, so grid items and their bucket copies count as
    /// the same hero.
    /// </summary>
    public bool BucketHeroExists(HeroInfo info)
    {
        bool result = false;
        foreach (var hero in _BucketHeroes)
        {
            if (hero.HeroInfo.id == info.id)
            {
                return true;
            }
        }
        return result;
    }
    /// <summary>
    /// Ignores duplicates and a full set of slots. The bucket gets its own instance of the grid
    /// template, leaving the clicked grid item in place.
    /// </summary>
    private void AddBucketHero(UIEmbattleHero hero)
    {
        if (BucketHeroExists(hero.HeroInfo))
        {
            return;
        }
        if (_BucketHeroes.Count >= BucketPosition.Length)
        {
            return;
        }

        UIEmbattleHero uiHero = Instantiate(Content.Template) as UIEmbattleHero;
        uiHero.SetData(hero.HeroInfo);
        uiHero.IsBucketHero = true;
        _BucketHeroes.Add(uiHero);
        // Sorting by seq fixes which slot each hero gets in LayoutBucketHeroes, whatever order
        // they were picked in.
        _BucketHeroes.Sort(BucketHeroComparar);
        _Change = true;
    }
    private void AddBucketHero(HeroInfo hero)
    {
        if (BucketHeroExists(hero))
        {
            return;
        }
        if (_BucketHeroes.Count >= BucketPosition.Length)
        {
            return;
        }

        UIEmbattleHero uiHero = Instantiate(Content.Template) as UIEmbattleHero;
        uiHero.SetData(hero);
        uiHero.IsBucketHero = true;
        _BucketHeroes.Add(uiHero);
        _BucketHeroes.Sort(BucketHeroComparar);
        _Change = true;
    }
    private void RemoveBucketHero(UIEmbattleHero hero)
    {
        // Only heroes in the bucket are destroyed, so a grid item passed here is left alone.
        if (_BucketHeroes.Contains(hero))
        {
            _BucketHeroes.Remove(hero);
            Destroy(hero.gameObject);
            LayoutBucketHeroes();
        }

        _Change = true;
    }
    private void RemoveAllBucketHeroes()
    {
        foreach (var hero in _BucketHeroes)
        {
            Destroy(hero.gameObject);
        }
        _BucketHeroes.Clear();
    }
    private int BucketHeroComparar(UIEmbattleHero herox, UIEmbattleHero heroy)
    {
        // Ascending by config seq.
        return herox.HeroInfo.heroConfig.seq - heroy.HeroInfo.heroConfig.seq;
    }
    private void LayoutBucketHeroes()
    {
        int length = _BucketHeroes.Count;
        int score = 0;
        for (int i = 0; i < length; i++)
        {
            UIEmbattleHero hero = _BucketHeroes[i];
            // Slot i takes the i-th hero, so slots fill from the front and a removal shifts later
            // heroes forward.
            Vector3 position = BucketPosition[i].position;
            hero.transform.parent = HeroContainer.transform;
            hero.transform.position = position;
            // Score is the sum of battle_force over the selected heroes, and 0 when none are
            // selected.
            score += hero.HeroInfo.heroData.battle_force;
        }

        Score.text = score.ToString();
    }

    /// <summary>
    /// Adds the listed heroes in _HeroList order, skipping any with hp 0 for this battle type.
    /// _HeroList must already be filled by _OnEnable, or nothing is added.
    /// </summary>
    private void ApplyFormation(int[] heroes)
    {
        foreach (HeroInfo info in _HeroList)
        {
            // Zero padding in the saved formation matches no hero as long as no hero has id 0.
            if (Array.IndexOf(heroes, info.id) >= 0)
            {
                proto.p_hero_attr attr = mySingleton<MyHeroManager>.Instance.GetHeroAttr(BattleType, info.id);
                if (attr == null || attr.hp > 0)
                {
                    AddBucketHero(info);
                }
            }
        }
    }

    public BattleType BattleType { get { return _BattleType; } }
    /// <summary>
    /// Call after the panel is enabled, because ApplyFormation reads the hero list built in
    /// _OnEnable.
    /// </summary>
    public void SetEmbattle(BattleType type, EmbattleCallback callback)
    {
        _Callback = callback;
        _Change = true;
        _BattleType = type;
        ApplyFormation(mySingleton<MyHeroManager>.Instance.GetFormation(type));
        switch (type)
        {
            // Arena defence shows the OK button instead of start; both run the same handler.
            case BattleType.ArenaDefend:
                OKButton.gameObject.SetActive(true);
                StartButton.gameObject.SetActive(false);
                break;
            default:
                OKButton.gameObject.SetActive(false);
                StartButton.gameObject.SetActive(true);
                break;
        }
    }

    #region ITutorialActivator Members

    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.Embattle; }
    }

    /// <summary>
    /// Registers UI triggers for the first three grid items and then the start button, driven by
    /// config.items[0..3], so config needs at least four items and the grid at least three. Steps
    /// already finished are skipped, and hero steps are also skipped when that hero is already in a
    /// slot.
    /// </summary>
    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        TutorialTrigger_UI trigger;
        int index = 0;
        if (!MyTutorialManager.Instance.IsFinishedTrigger(config.items[index]))
        {
            UIEmbattleHero hero = Content.Items[index] as UIEmbattleHero;
            if (!BucketHeroExists(hero.HeroInfo))
            {
                trigger = MyTutorialManager.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
                trigger.TriggerConfig = MyTutorialManager.Instance.GetTutorialTriggerConfig(config.items[index]);
                trigger.UIItem = hero.UIItem;
                MyTutorialManager.Instance.RegisterTrigger(trigger);
            }
        }

        index++;
        if (!MyTutorialManager.Instance.IsFinishedTrigger(config.items[index]))
        {
            UIEmbattleHero hero = Content.Items[index] as UIEmbattleHero;
            if (!BucketHeroExists(hero.HeroInfo))
            {
                trigger = MyTutorialManager.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
                trigger.TriggerConfig = MyTutorialManager.Instance.GetTutorialTriggerConfig(config.items[index]);
                trigger.UIItem = hero.UIItem;
                MyTutorialManager.Instance.RegisterTrigger(trigger);
            }
        }
        index++;
        if (!MyTutorialManager.Instance.IsFinishedTrigger(config.items[index]))
        {
            UIEmbattleHero hero = Content.Items[index] as UIEmbattleHero;
            if (!BucketHeroExists(hero.HeroInfo))
            {
                trigger = MyTutorialManager.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
                trigger.TriggerConfig = MyTutorialManager.Instance.GetTutorialTriggerConfig(config.items[index]);
                trigger.UIItem = hero.UIItem;
                MyTutorialManager.Instance.RegisterTrigger(trigger);
            }
        }
        index++;
        if (!MyTutorialManager.Instance.IsFinishedTrigger(config.items[index]))
        {
            trigger = MyTutorialManager.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = MyTutorialManager.Instance.GetTutorialTriggerConfig(config.items[index]);
            trigger.UIItem = StartButton;
            MyTutorialManager.Instance.RegisterTrigger(trigger);

        }
        return true;
    }

    public void DeactiveTutorialUI()
    {

    }

    #endregion
}
