/*
 * Shows one hero in the hero grid. DoSetData takes a HeroInfo and chooses between two layouts.
 * Heroes with no heroData get a mask and a fragment progress bar. Heroes with heroData get their
 * level and a nested equipment grid fed with HeroEquipHolder entries. A click follows the same
 * split: heroes without heroData either offer a summon or open a drop query for their fragment
 * goods, and heroes with it open the detail panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroListItem : UIGridItem
{
	public tk2dUIItem UIItem;
	public TextMesh HeroName;
	public TextMesh HeroLevel;
	public tk2dSprite HeroType;
	public tk2dSprite HeroIcon;
	public tk2dSprite HeroColor;
	public tk2dUIProgressBar FragmentProgress;
	public TextMesh FragmentCount;
	public GridLayout Equips;
	public UIStars Stars;
	
	public GameObject Mask;
	public GameObject Tint;
	
	HeroInfo _Info;
	
	readonly List<IGridDataHolder> _equipsData = new List<IGridDataHolder>();
	
	
	void Awake()
	{
		UIItem.OnClick += OnItemClick;
	}

	void Start () {
	}
	
	void Update()
	{
	}
	
	protected override void DoSetData (IGridDataHolder data)
	{
		_Info = data as HeroInfo;
		if(_Info == null)
			return;
		
		HeroIcon.SetSprite(mySingleton<MyResourceManager>.Instance.GetArtMiniAtlas(), "art" + _Info.heroConfig.icon);
		HeroColor.color = OutlineColors.hero[(ushort)_Info.heroConfig.color];
		HeroName.text = _Info.heroConfig.name;
				
		HeroType.SetSprite("hero_type_" + (int)_Info.heroConfig.cicon);
		
		if(_Info.heroData == null)	//UnCollected
		{
			Mask.SetActive(true);
			FragmentProgress.gameObject.SetActive(true);
			Equips.gameObject.SetActive(false);
			
			Stars.SetValueWithoutAnimation(_Info.heroConfig.star);
			
			FragmentCount.text = _Info.MaterialCurrent + "/" + _Info.MaterialNeeded;
			FragmentProgress.Value = (float)_Info.MaterialCurrent/(float)_Info.MaterialNeeded;
			
			HeroLevel.gameObject.SetActive(false);
			HeroLevel.text = string.Empty;
		}
		else	//Collected
		{
			Mask.SetActive(false);
			FragmentProgress.gameObject.SetActive(false);
			Equips.gameObject.SetActive(true);
			
			// The list is reused between calls, so it is emptied first to drop the previous hero's
			// slots.
			_equipsData.Clear();
			
			proto.p_hero_equip equip;
			// Exactly six slots are read from heroData.equips. Each is paired with this hero so an
			// equipment item can reach its owner.
			for(int i=0, count=6; i<count; i++)
			{
				equip = _Info.heroData.equips[i];
				
				_equipsData.Add(new HeroEquipHolder() {
					equip = equip,
					hero = _Info,
				});
			}
			
			Equips.SetData(_equipsData);
			
			Stars.SetValueWithoutAnimation(_Info.heroData.star);
			
			HeroLevel.text = _Info.heroData.level.ToString();
			HeroLevel.gameObject.SetActive(true);
		}
		
		// The tint marks a hero whose fragments meet the requirement. A requirement of zero never
		// shows it: 10/10 shows the tint, 0/0 does not.
		Tint.SetActive(_Info.MaterialCurrent >= _Info.MaterialNeeded && _Info.MaterialNeeded != 0);
	}

	void OnItemClick ()
	{
		if(_Info == null)
			return;
		
		if(_Info.heroData == null) //UnCollected
		{
			int hasCount = mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(_Info.heroConfig.star_goods);
			// The required count is read from materials, indexed by the configured star minus one,
			// so a 2-star hero uses materials[1].
			int needCount = _Info.heroConfig.materials[_Info.heroConfig.star-1];
			if(hasCount >= needCount)
			{
				mySingleton<MyUIManager>.Instance.ShowMessageBox(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("hero_summon_tint"), needCount, _Info.heroConfig.name), UIMessageBoxType.OkCancel, delegate(UIMessageBoxConfirmType type) {
					if(type == UIMessageBoxConfirmType.OK)
					{
						GoodsConfig gc = mySingleton<MyGoodsManager>.Instance.GetGoodsConfigForHero(_Info.heroConfig.id);
						ComposeConfig cc = mySingleton<MyGoodsManager>.Instance.GetComposeConfigByTypeID(gc.id);
						// A compose of one unit is sent only when a compose config exists with
						// max_count above zero; otherwise a text hint is shown instead.
						if(cc != null && cc.max_count > 0)
						{
							mySingleton<MyNetManager>.Instance.goodsController.GoodsCompose(cc, 1);
						}
						else
						{
							mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("hero_summon_stone_tint"));
						}
					}
				});
			}
			else
			{
				(mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_DropQuery) as UIDropQuery).SetData(_Info.heroConfig.star_goods);
			}
		}
		else //Collected
		{
			UIHeroDetails detail = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_HeroDetail) as UIHeroDetails;
			detail.SetHero(_Info);
		}
	}
	
	public HeroInfo HeroInfo {
		get {
			return _Info;
		}
	}
}

/// <summary>
/// Grid data for one equipment slot, carrying the slot's proto data and the hero it belongs to.
/// </summary>
public class HeroEquipHolder : IGridDataHolder
{
	public proto.p_hero_equip equip;
	public HeroInfo hero;
}
