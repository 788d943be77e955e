/*
 * Fills one hero cell of the battle result grid from a BattleSuccHeroData holder and ignores data
 * of any other type. It shows the old level, frame colour, head icon and stars, and sets the
 * progress bar from the new hero state when present. The "Exp +" label shows the total experience
 * gained across any level-ups.
 */
using UnityEngine;
using proto;

public class UIBattleSuccHeroItem : UIGridItem
{
    public tk2dUIItem UIItem;
	public tk2dSprite Icon;
	public tk2dSprite Color;
    public TextMesh Level;
    public UIStars Stars;
    public tk2dUIProgressBar ProgressBar;
    public TextMesh ExpChange;

    private BattleSuccHeroData _Info;

    private void Awake()
    {
        UIItem.OnClick += _OnListHeroClick;
    }

    protected override void DoSetData(IGridDataHolder data)
    {
        _Info = data as BattleSuccHeroData;
        if (_Info == null)
        {
            return;
        }

        Level.text = _Info.heroData.level.ToString();
       
        Color.SetSprite("hero_icon_frame_" + (ushort)_Info.heroConfig.color);
        Icon.SetSprite(MyResourceManager.Instance.GetHeroHeadAtlas(), string.Empty+_Info.heroConfig.id.ToString());

        Stars.MaxValue = _Info.heroData.star;
        // MaxValue and value are both the star count, so every star shown is filled.
        Stars.SetValueWithoutAnimation(_Info.heroData.star);

        // Falls back to the old state when the battle produced no new hero data, and the exp gain
        // then stays 0.
        p_hero _heroData = _Info.new_heroData ?? _Info.heroData;
        ProgressBar.Value = (float)_heroData.exp / _heroData.exp_max;

        int expchange = 0;
        if (_Info.new_heroData != null)
        {
            //计算升级消耗
            HeroGrowthConfig config = null;
            // Sums the growth exp of each level passed. For example, going from level 3 with 40
            // exp to level 5 with 10 exp, with growth exp 100 and 120, gives 220 + 10 - 40 = 190.
            for (int i = _Info.heroData.level; i < _Info.new_heroData.level; i++)
            {
                config = mySingleton<MyHeroManager>.Instance.GetGrowthConfig(_Info.heroConfig.color, i);
                expchange += config.exp;
            }
            //然后加上剩余部分
            expchange += _Info.new_heroData.exp;
            //再减去旧的
            expchange -= _Info.heroData.exp;
        }
        ExpChange.text = string.Format("Exp +{0}", expchange);
    }

    private void _OnListHeroClick()
    {
    }

    public BattleSuccHeroData HeroInfo {
        get {
            return this._Info;
        }
    }

    public void Show() {

    }

    public void Hide() {

    }
}
/// <summary>
/// Grid data for one hero. heroData is the state before the battle, and new_heroData may be null.
/// </summary>
public class BattleSuccHeroData : IGridDataHolder
{
    public HeroConfig heroConfig;
    public p_hero heroData;
    public p_hero new_heroData;
}
