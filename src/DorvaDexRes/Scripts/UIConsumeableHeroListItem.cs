/*
 * Shows one hero's icon, frame, name, level, stars, exp bar and pending use count, and acts on the
 * goods held by the UIConsumableHerolist singleton when tapped. Equipment is put on at once
 * through the hero controller. Other goods only raise a per-hero count stored on the list, so the
 * count survives when this item is reused for another row.
 */
using UnityEngine;

/// <summary>
/// 选英雄列表（UIConsumableHerolist）的一项：点一下给这个英雄用一个消耗品，或穿上这件装备
/// </summary>
public class UIConsumeableHeroListItem : UIGridItem
{
	public tk2dUIItem UIItem;
	public tk2dSprite HeroIcon;
	public tk2dSprite HeroFrame;
	public TextMesh HeroName;
	public TextMesh HeroLevel;
	public UIStars Stars;
	public tk2dUIProgressBar ExpProgress;
	public TextMesh UsedCount;

	HeroInfo _hero;

	void Awake()
	{
		UIItem.OnClick += OnItemClick;
	}

	public HeroInfo Hero
	{
		get { return _hero; }
	}

	protected override void DoSetData(IGridDataHolder data)
	{
		_hero = data as HeroInfo;
		if (_hero == null || _hero.heroData == null)
			return;

		HeroIcon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), "" + _hero.heroConfig.icon);
		if (HeroFrame != null)
		{
			HeroFrame.SetSprite("hero_icon_frame_" + (int)_hero.heroConfig.color);
		}
		HeroName.text = _hero.heroConfig.name;
		HeroLevel.text = _hero.heroData.level.ToString();
		if (Stars != null)
		{
			Stars.SetValueWithoutAnimation(_hero.heroData.star);
		}
		if (ExpProgress != null)
		{
			// An exp_max of 0 shows a full bar instead of dividing by zero.
			ExpProgress.Value = _hero.heroData.exp_max > 0 ? (float)_hero.heroData.exp / _hero.heroData.exp_max : 1f;
		}
		UpdateCount();
	}

	void UpdateCount()
	{
		if (UsedCount == null)
			return;
		int count = UIConsumableHerolist.Instance != null ? UIConsumableHerolist.Instance.GetUsedCount(_hero.id) : 0;
		UsedCount.text = count > 0 ? "x" + count : string.Empty;
	}

	void OnItemClick()
	{
		if (_hero == null || UIConsumableHerolist.Instance == null)
			return;

		GoodsNode goods = UIConsumableHerolist.Instance.GoodsInfo;
		if (goods == null)
			return;

		if (goods.Config.type == GoodsType.Equip)
		{
			mySingleton<MyNetManager>.Instance.heroController.EquipOn(goods.Id, _hero.id);
		}
		else if (goods.Number > 0)
		{
			// This branch needs at least one of the goods in stock, and each tap adds one to the
			// hero's count.
			int count = UIConsumableHerolist.Instance.GetUsedCount(_hero.id) + 1;
			UIConsumableHerolist.Instance.SetUsedCount(_hero.id, count);
			UpdateCount();
		}

		if (OnClick != null)
		{
			OnClick(this);
		}
	}
}
