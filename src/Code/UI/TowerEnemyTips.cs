/*
 * Tip showing a tower stage's enemy team: avatar, name, level and a grid of enemy heroes built
 * from hero configs and monster attributes. Its fight button opens the embattle screen with a
 * callback that sends the tower battle request for the chosen heroes, using the stage kept from
 * the last SetData.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;
using Config;

public class TowerEnemyTips : FloatingTips
{
    public tk2dClippedSprite Avatar;
    public TextMesh Text_Name;
    public TextMesh Text_Level;
    public tk2dUIItem ButtonClose;
    public tk2dUIItem ButtonFight;
    public GridLayout Heroes;

    TowerStageInfo _data;
    List<IGridDataHolder> _list = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        base._Awake();

        ButtonClose.OnClick += OnCloseClick;
        ButtonFight.OnClick += OnFightClick;
    }

    void OnCloseClick()
    {
        Hide();
    }

    void OnFightClick()
    {
        UIEmbattle ctrl = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Embattle) as UIEmbattle;
        // The tip hides right after opening the embattle screen, but _data stays set, so
        // EnterBattle can still use this stage's id when the callback fires.
        ctrl.SetEmbattle(BattleType.Tower, EnterBattle);
        Hide();
    }

    void EnterBattle(int[] heroes)
    {
        if(_data!=null)
            mySingleton<MyNetManager>.Instance.towerController.EnterTowerBattle(_data.config.id, heroes, BattleType.Tower);
    }

    protected override void _SetData(ITipData value)
    {
        _data = value as TowerStageInfo;
        if (_data == null)
            return;
        // Fight is offered only for the stage the tower manager marks as current, and only while
        // its state is 1.
        ButtonFight.gameObject.SetActive(_data.index == mySingleton<MyTowerManager>.Instance.StageIndex && mySingleton<MyTowerManager>.Instance.StageState == 1);

        Avatar.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), string.Empty + _data.team.avatar);
        Text_Name.text = _data.team.nick;
        Text_Level.text = string.Empty + _data.team.level;
        int count = _data.team.hero_list.Count;
        HeroConfig config;
        p_hero_attr attr;
        // The holder list is reused, so it is emptied before being refilled with one entry per
        // enemy hero.
        _list.Clear();
        for (int i = 0; i < count; i++)
        {
            p_hero p_hero = _data.team.hero_list[i];
            config = mySingleton<MyHeroManager>.Instance.GetHeroConfig(p_hero.hero_tid);
            attr = mySingleton<MyHeroManager>.Instance.GetMonsterAttr(BattleType.Tower, p_hero.id);
            _list.Add(new TowerEnemyHeroData { data = p_hero, config = config, attr = attr });
        }
        Heroes.SetData(_list);
    }
}
