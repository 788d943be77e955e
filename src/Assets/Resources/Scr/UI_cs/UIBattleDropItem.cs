/*
 * Fills one grid cell with a single dropped goods item. DoSetData takes a GoodsNode and picks a
 * frame prefix, tag and corner mask by goods type. It then loads the icon from either the hero
 * head atlas or the goods atlas, shows the count, stars and a new-equipment marker, and passes the
 * config to a tips popup. Awake wires the click to OnGoodsClick and registers the same popup. A
 * click raises the inherited OnClick and then re-applies the current goods so that changed counts
 * are redrawn.
 */
using System;
using UnityEngine;

public class UIBattleDropItem : UIGridItem {
    public GameObject CornerMask;
	public tk2dSprite FragmentTag;
    public tk2dSprite Icon;
	public tk2dSprite Color;
	public tk2dTextMesh Count;
	public tk2dUIItem UIItem;
    public UIStars Stars;
    public tk2dSprite Toggle;
    public tk2dSprite TrackPoint;
	
	private GoodsNode _goods;
	private string _colorPrefix;
	private GoodsTips _tips;

	private void Awake() {
		if (this.UIItem != null) {
			this.UIItem.OnClick += new System.Action(this.OnGoodsClick);
			this.GetTips().Register(this.UIItem);
		}
	}

	private GoodsTips GetTips() {
		if (this._tips == null) {
			this._tips = UIFactory.Instance.CreateTipInstance<GoodsTips>(TipsType.tip_Goods);
			this._tips.transform.parent = this.transform;
			this._tips.transform.localPosition = new Vector3(0f, 38f);
		}
		return this._tips;
	}
	
	/// <summary>
	/// When data is not a GoodsNode or its config is missing, the method returns early and every
	/// sprite keeps whatever the previous data set.
	/// </summary>
	protected override void DoSetData(IGridDataHolder data) {
		this._goods = data as GoodsNode;
		if (this._goods == null) {
			return;
		}

		if (this._goods.Config == null)
		{
			Debug.Log("物品配置不存在:" + this._goods.TypeId);
			return;
		}
		// Fragments and soul stones get the fragment frame and show the corner mask. Hero cards
		// and all other types get the equip frame and hide the mask.
		if (this._goods.Config.type == GoodsType.Fragments) {
			this._colorPrefix = "fragment_frame_";
			if (this.FragmentTag != null) {
				this.FragmentTag.SetSprite("fragment_tag");
			}
            if(this.CornerMask != null){
                this.CornerMask.gameObject.SetActive(true);
            }
		}else if(this._goods.Config.type == GoodsType.SoulStones){
			if (this.FragmentTag != null) {
				this.FragmentTag.SetSprite("equip_soulstone_tag");
			}
			this._colorPrefix = "fragment_frame_";
            if (this.CornerMask != null) {
                this.CornerMask.gameObject.SetActive(true);
            }
		}else if(this._goods.Config.type == GoodsType.HeroCard){
			this._colorPrefix = "equip_frame_";
            if (this.CornerMask != null) {
                this.CornerMask.gameObject.SetActive(false);
            }
		}else {
			this._colorPrefix = "equip_frame_";
            if (this.CornerMask != null) {
                this.CornerMask.gameObject.SetActive(false);
            }
		}
		// The color enum is cast to its number and appended to the prefix, so a fragment with
		// color 3 uses the sprite "fragment_frame_3".
		this.Color.SetSprite(this._colorPrefix + (ushort)this._goods.Config.color);
		// Soul stones and hero cards take the raw icon name from the hero head atlas at 0.8 scale.
		// Other goods use "Item" plus the icon from the goods atlas, and the scale is reset to one
		// because a cell can be reused for a different type.
		if(this._goods.Config.type == GoodsType.SoulStones){
			this.Icon.SetSprite(MyResourceManager.Instance.GetHeroHeadAtlas(),string.Empty + this._goods.Config.icon);
            this.Icon.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		}else if(this._goods.Config.type == GoodsType.HeroCard){
			this.Icon.SetSprite(MyResourceManager.Instance.GetHeroHeadAtlas(),string.Empty + this._goods.Config.icon);
            this.Icon.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		}else{
			this.Icon.SetSprite(MyResourceManager.Instance.GetGoodsAtlas(), "Item"+this._goods.Config.icon);
            this.Icon.gameObject.transform.localScale = Vector3.one;
		}
		if (this.Count != null) {
			// A single item hides the label, so a Number of 1 shows nothing and a Number of 5
			// shows "5".
			if (this._goods.Number > 1) {
				this.Count.text = this._goods.Number.ToString();
				this.Count.gameObject.SetActive(true);
			}
			else {
				this.Count.gameObject.SetActive(false);
			}
		}
		if (this.Stars != null) {
			// The stars display Star minus one and are hidden at 1 or below, so Star 3 shows two
			// stars.
			this.Stars.SetValueWithoutAnimation(this._goods.Star - 1);
			this.Stars.gameObject.SetActive(this._goods.Star > 1);
		}
        if (this.TrackPoint != null) {
            // Only Equip goods can show the marker, and only when the goods manager reports this
            // goods id as new equipment.
            if (this._goods.Config.type == GoodsType.Equip) {

                this.TrackPoint.gameObject.SetActive(mySingleton<MyGoodsManager>.Instance.IsNewEquip(this._goods.Id));
            }
            else {
                this.TrackPoint.gameObject.SetActive(false);
            }
        }
		this.GetTips().SetData(this._goods.Config);
	}

	public GoodsNode GoodsData {
		get {
			return this._goods;
		}
	}

	/// <summary>
	/// When no listener is attached, the click does nothing, including the refresh.
	/// </summary>
	private void OnGoodsClick() {
		if (OnClick != null) {
			this.OnClick(this);//这个地方会触发选中事件
			this.DoSetData(this._goods);//这里要再设置一遍 因为从碎片转换为物品之后 个数可能会变
		}
	}
}
