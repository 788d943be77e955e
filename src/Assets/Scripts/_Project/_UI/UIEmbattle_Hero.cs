/*
 * Grid cell showing one hero in the embattle screen: level, colour frame, head icon, stars, and a
 * mask when the hero already sits in the bucket. For tower battles it also fills HP and energy
 * bars from stored battle attributes. Clicks go to the current UIEmbattle by message name, chosen
 * by IsBucketHero.
 */
using proto;
using UnityEngine;

public class UIEmbattleHero : UIGridItem
{
    public tk2dUIItem UIItem;
    public tk2dSprite Icon;
    public tk2dSprite Color;
    public TextMesh Level;
    public bool IsBucketHero;
    public UIStars Stars;
    public GameObject Mask;
    public GameObject Progresses;
    public tk2dUIProgressBar ProgressHp;
    public tk2dUIProgressBar ProgressMp;
    public TextMesh DeadText;

    private HeroInfo _Info;

    public HeroInfo HeroInfo
    {
        get { return _Info; }
    }

    void Awake()
    {
        UIItem.OnClick += _OnListHeroClick;
        DeadText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("embattle_dead");
    }

    /// <summary>
    /// Data that isn't a HeroInfo sets _Info to null and leaves the visuals as they were.
    /// </summary>
    protected override void DoSetData(IGridDataHolder data)
    {
        _Info = data as HeroInfo;
        if (_Info == null)
        {
            return;
        }

        Level.text = _Info.heroData.level.ToString();
        Color.SetSprite("hero_icon_frame_" + ((ushort)_Info.heroConfig.color));
        Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), string.Empty + _Info.heroConfig.id.ToString());
        
        Stars.MaxValue = _Info.heroData.star;
        Stars.SetValueWithoutAnimation(_Info.heroData.star);
        Mask.SetActive(UIEmbattle.Current.BucketHeroExists(_Info));

        switch (UIEmbattle.Current.BattleType)
        {
            case BattleType.Tower:
                SetProgresses();
                Progresses.SetActive(true);
                break;
            default:
                Progresses.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Without stored attributes the bars show full HP and no energy and the dead label is hidden.
    /// Otherwise HP is current over max, e.g. 450 of 900 gives 0.5, and energy is out of 1000, so
    /// 250 gives 0.25.
    /// </summary>
    private void SetProgresses()
    {
        proto.p_hero_attr attr = mySingleton<MyHeroManager>.Instance.GetHeroAttr(UIEmbattle.Current.BattleType, _Info.id);
        if (attr == null)
        {
            ProgressHp.Value = 1;
            ProgressMp.Value = 0;

            DeadText.gameObject.SetActive(false);
        }
        else
        {
            ProgressHp.Value = (float)attr.hp / _Info.heroData.hp;
            ProgressMp.Value = attr.energy / 1000f;

            DeadText.gameObject.SetActive(attr.hp <= 0);
        }
    }

    private void _OnListHeroClick()
    {
        if (IsBucketHero)
        {
            // SendMessage calls the named method on UIEmbattle's GameObject, passing this cell.
            UIEmbattle.Current.gameObject.SendMessage("_OnBucketHeroClick", this);
        }
        else
        {
            UIEmbattle.Current.gameObject.SendMessage("_OnListHeroClick", this);
        }
    }

    public void Show()
    {

    }

    public void Hide()
    {

    }
}
