/*
 * Shows one hero's details. SetHero fills the main panel and every sub-page, and reloads the
 * avatar only when the hero id changes. Refresh re-reads the hero from the hero manager when hero
 * or goods data change or when the panel becomes active again. The static Instance points at the
 * active panel and is cleared on deactivation. Each equipment slot shows the equipped item, or an
 * empty marker plus an available marker when a free item of its subtype exists.
 */
using System;
using UnityEngine;

/// <summary>
/// 英雄详情：主面板（名字、等级、星级、装备、形象）和它的属性、技能页签
/// </summary>
public class UIHeroDetails : UIPanelBase, IHeroModule, IGoodsModule
{
    public static UIHeroDetails Instance;

    public UIHeroDetails_Main Main;
    /// <summary>
    /// 英雄形象的底板（加载形象后显示）
    /// </summary>
    public GameObject Container;

    HeroInfo _hero;

    protected override void _Awake()
    {
        base._Awake();
        if (Main.Btn_Close != null)
        {
            Main.Btn_Close.OnClick += Close;
        }
    }

    protected override void _OnActived()
    {
        base._OnActived();
        Instance = this;
        // 从装备列表等弹出层回来时，英雄数据可能已经变了
        Refresh();
        // The avatar is loaded on every activation because deactivation clears it.
        Main.LoadAvatar();
    }

    protected override void _OnDeactived()
    {
        base._OnDeactived();
        Main.ClearAvatar();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public HeroInfo Hero
    {
        get { return _hero; }
    }

    public void SetHero(HeroInfo info)
    {
        if (info == null || info.heroData == null)
        {
            return;
        }
        // Compared before _hero is replaced. A first hero or a new id triggers an avatar load,
        // while the same hero with new data only refreshes the panels.
        bool changed = _hero == null || _hero.id != info.id;
        _hero = info;

        mySingleton<MyGoodsManager>.Instance.CheckEquipSubtypes();
        Main.SetHero(info);
        foreach (HeroDetailSubUI sub in Main.SubUIList)
        {
            sub.SetHero(info);
        }
        if (changed)
        {
            Main.LoadAvatar();
        }
    }

    /// <summary>
    /// 升星成功：播放特效并刷新
    /// </summary>
    public void ShowUpgradeEffect(HeroInfo info, proto.p_hero last, proto.p_hero current)
    {
        // The effect is set up first, then SetHero refreshes the panels with the upgraded data.
        Main.SetHeroUpgrade(info, last, current);
        SetHero(info);
    }

    public void UpdateHeroModule()
    {
        Refresh();
    }

    public void UpdateGoodsModule()
    {
        Refresh();
    }

    void Refresh()
    {
        if (_hero == null)
        {
            return;
        }
        HeroInfo info = mySingleton<MyHeroManager>.Instance.getHeroInfo(_hero.id);
        // Falls back to the hero already held when the manager no longer returns this id.
        SetHero(info ?? _hero);
    }

    /// <summary>
    /// Returns the panel to an empty state; with _hero null, a later Refresh does nothing until
    /// SetHero is called.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        Main.ClearAvatar();
        Main.TabButton.SelectedIndex = -1;
        foreach (HeroDetailSubUI sub in Main.SubUIList)
        {
            sub.Reset();
        }
        Main.Reset();
        Container.SetActive(false);
        _hero = null;
    }
}

/// <summary>
/// 英雄详情里的一个装备槽（EquipSubType 为 10..15）
/// </summary>
public class UIHeroDetails_GoodsItem : MonoBehaviour
{
    public int EquipSubType;
    public tk2dUIItem UIItem;
    public UIGoodsItem Icon;
    /// <summary>
    /// 空槽
    /// </summary>
    public GameObject Empty;
    /// <summary>
    /// 有可穿的空闲装备
    /// </summary>
    public GameObject Avail;

    public Action<UIHeroDetails_GoodsItem> OnClick;

    GoodsNode _goods;

    void Awake()
    {
        UIItem.OnClick += OnItemClick;
    }

    void OnItemClick()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    public GoodsNode GoodsInfo
    {
        get { return _goods; }
    }

    public void SetData(proto.p_hero_equip equip)
    {
        // A null equip, an id of 0 or less, or an id the goods manager returns nothing for all
        // count as an empty slot.
        _goods = equip != null && equip.id > 0 ? mySingleton<MyGoodsManager>.Instance.Get(equip.id) : null;
        if (_goods != null)
        {
            Icon.gameObject.SetActive(true);
            Icon.SetData(_goods);
        }
        else
        {
            Icon.gameObject.SetActive(false);
        }
        if (Empty != null)
        {
            Empty.SetActive(_goods == null);
        }
        if (Avail != null)
        {
            // The available marker shows only on an empty slot whose subtype has a free item.
            Avail.SetActive(_goods == null && mySingleton<MyGoodsManager>.Instance.EquipSubtypeFreeExists(EquipSubType));
        }
    }
}
