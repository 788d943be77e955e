/*
 * Fills one enemy-hero grid cell from a TowerEnemyHeroData: level text, frame colour, head icon,
 * stars, HP bar and a dead mask.
 */
using UnityEngine;

public class UITowerEnemyItem : UIGridItem
{
	public tk2dUIItem UIItem;
	public tk2dSprite Icon;
	public tk2dSprite Color;
	public TextMesh Level;
	public UIStars Stars;
	public tk2dUIProgressBar Progress_Hp;
	public tk2dUIProgressBar Progress_Mp;
	public GameObject Mask_Dead;

	private TowerEnemyHeroData _Info;

	void Awake()
	{
	}

	protected override void DoSetData(IGridDataHolder data)
	{
		// Data of any other type leaves the cell untouched.
		_Info = data as TowerEnemyHeroData;
		if (_Info == null)
		{
			return;
		}

		Level.text = _Info.data.level.ToString();

		// The frame sprite name uses the colour's numeric value, so colour 3 gives
		// "hero_icon_frame_3".
		Color.SetSprite("hero_icon_frame_" + (ushort)_Info.config.color);

		Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), string.Empty + _Info.config.id);

		Stars.MaxValue = _Info.data.star;
		Stars.SetValueWithoutAnimation(_Info.data.star);
		// Without battle attributes the hero counts as unhurt: a full bar and no dead mask.
		if (_Info.attr == null)
		{
			Progress_Hp.Value = 1;
			Mask_Dead.SetActive(false);
		}
		else
		{
			// The float cast keeps the division from truncating. For example, 300 of 1200 HP gives
			// 0.25.
			Progress_Hp.Value = (float)_Info.attr.hp/_Info.data.hp;
			Mask_Dead.SetActive(_Info.attr.hp <= 0);
		}
	}

	public void Show()
	{
	}

	public void Hide()
	{
	}
}

public class TowerEnemyHeroData : IGridDataHolder
{
	public HeroConfig config;
	public proto.p_hero data;
	public proto.p_hero_attr attr;
}
