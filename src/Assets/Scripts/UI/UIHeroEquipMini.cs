/*
 * Shows one equipment slot in a grid: a slot holding an item with a known config shows that item's
 * icon from the goods atlas, otherwise the icon is hidden and Avail may light up.
 */
using UnityEngine;

public class UIHeroEquipMini : UIGridItem {
	
	public GameObject Back;
	public tk2dSprite Icon;
	public GameObject Avail;

	HeroEquipHolder _info;
	GoodsConfig _config;

	protected override void DoSetData (IGridDataHolder data)
	{
		base.DoSetData(data);
		
		_info = data as HeroEquipHolder;
		
		if(Avail != null)
		{
			// Avail is cleared first so a reused grid item never keeps a previous slot's flag.
			Avail.SetActive(false);
		}

		// The goods lookup runs only when tid is non-zero, and its result is kept in _config for
		// the else branch.
		if(_info == null || _info.equip.tid == 0 || (_config = mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(_info.equip.tid)) == null)
		{
			if(Avail != null)
			{
				// The subtype is offset from Weapon by the grid Index, so index 2 checks Weapon +
				// 2.
				Avail.SetActive(mySingleton<MyGoodsManager>.Instance.EquipSubtypeFreeExists((int)EquipType.Weapon + Index));
			}
			Icon.gameObject.SetActive(false);
		}
		else
		{
			Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(), "Item" + _config.icon);
			Icon.gameObject.SetActive(true);
		}
	}
}
