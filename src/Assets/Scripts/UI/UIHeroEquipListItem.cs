/*
 * Displays one goods entry in a grid. DoSetData fills the frame, icon, stars, new-equip marker and
 * strengthen label from a GoodsNode. Clicks are passed to the grid's OnClick, and then the item
 * redraws itself.
 */
using UnityEngine;

public class UIHeroEquipListItem : UIGridItem
{
	public tk2dSprite Icon;
	public tk2dSprite Color;
	public tk2dUIItem UIItem;
	public UIStars Stars;
	public tk2dSprite TrackPoint;
	public tk2dTextMesh Strengthen;
	
	GoodsNode _goods;
	string _colorPrefix;
	
	
	void Awake()
	{
		if(UIItem != null)
		{
			UIItem.OnClick += OnGoodsClick;
		}
	}
	
	protected override void DoSetData (IGridDataHolder data)
	{
		_goods = data as GoodsNode;
		if(_goods == null)
			return;
		
		Color.SetSprite("equip_frame_" + (ushort)_goods.Config.color);
		
		Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(), "Item" + _goods.Config.icon);
		
		// The star count shown is Star minus one, so a 1-star item hides its stars and a 3-star
		// item shows 2.
		if(_goods.Star > 1)
		{
			this.Stars.gameObject.SetActive(true);
			Stars.SetValueWithoutAnimation(_goods.Star - 1);
		}
		else
		{
			this.Stars.gameObject.SetActive(false);
			Stars.SetValueWithoutAnimation(0);
		}
		
		if(this.TrackPoint != null && _goods.Config.type == GoodsType.Equip)
		{
			this.TrackPoint.gameObject.SetActive(mySingleton<MyGoodsManager>.Instance.IsNewEquip(_goods.Id));
		}
		
		if(this.Strengthen != null)
		{
			// The "+N" label appears only for equipment with a strengthen level above zero;
			// otherwise it is cleared and hidden.
			if(_goods.Config.type == GoodsType.Equip && _goods.Strengthen > 0)
			{
				Strengthen.text = "+" + _goods.Strengthen.ToString();
				Strengthen.gameObject.SetActive(true);
			}
			else
			{
				Strengthen.text = string.Empty;
				Strengthen.gameObject.SetActive(false);
			}
		}
	}
	
	public GoodsNode GoodsData {
		get {
			return _goods;
		}
	}
	
	private void OnGoodsClick()
	{
		if(OnClick != null)
		{
			OnClick(this);
			// The item is redrawn from the same node after the handler runs, so any change the
			// handler made, such as clearing the new-equip marker, becomes visible.
			DoSetData(_goods);
		}
	}
	
}
