/*
 * Shows the first-charge gift popup. It reads the gift id from game config, lays out up to three
 * reward icons with tips, and shows an animated hero model when a reward is a hero card. The award
 * button sends a claim only when the charge manager reports the gift as available, and the mask
 * over it follows the same state. Showing the popup asks the server for the current state and
 * refreshes. Deactivation tears down the icons, tips and avatar, and the next activation rebuilds
 * them only if that teardown happened.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UICharge_First : UIPopBase
{
	public tk2dUIItem ButtonAward;
	public tk2dUIItem ButtonGoCharge;
	public GameObject ButtonMask;
	public tk2dUIItem ButtonClose;
	public GameObject UIAwardItemContainer;
	public tk2dUIItem HeroContainer;
	
	public GoodsTips PrefabTips;
	public UIGoodsItem PrefabGoodsItem;
	
    private Hero _heroAvatar;
    private HeroConfig _heroConfig;
	
	private int _giftId;
	private float _firstSize;
	private float _inited;
	/// <summary>
	/// Set by _OnDeactived and cleared by _SetShow, so _OnActived rebuilds only after a real
	/// teardown.
	/// </summary>
	private bool _deactived;
	/// <summary>
	/// Icon value of the hero the avatar was made from, passed back to DestroyUnitAnim in
	/// ClearAvatar.
	/// </summary>
	private int _avatarID;
	
	private readonly List<UIGoodsItem> _awardItems = new List<UIGoodsItem>();
    private readonly Dictionary<UIGoodsItem, GoodsTips> _tips = new Dictionary<UIGoodsItem, GoodsTips>();
	
	protected override void _Awake ()
	{
		base._Awake ();
		ButtonClose.OnClick += Close;
		ButtonAward.OnClick += OnButtonAwardClick;
		ButtonGoCharge.OnClick += OnButtonChargeClick;
		HeroContainer.OnClick += OnHeroClick;
	}

    private void OnHeroClick()
    {
        if (_heroAvatar != null)
        {
            // Random.Range with ints excludes the upper bound, so this picks an animation index
            // from 1 to 8.
            _heroAvatar.PlayByIndex(UnityEngine.Random.Range(1, 9));
        }
    }
	
	private void OnButtonAwardClick()
	{
		switch (mySingleton<MyChargeManager>.Instance.FirstChargeState)
		{
			case MyChargeManager.FirstChargeStateDef.unavail:
				break;
			case MyChargeManager.FirstChargeStateDef.avail:
				mySingleton<MyNetManager>.Instance.playerController.GetFirstChargeAward();
				break;
			case MyChargeManager.FirstChargeStateDef.awarded:
				break;
		}
	}
	
	private void OnButtonChargeClick()
	{
		Close();
		mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Charge);
	}
	
	protected override void _SetShowComplete ()
	{
		base._SetShowComplete ();
		// Refresh runs right after the state request is sent. It therefore draws from whatever
		// state the charge manager holds at that moment.
		mySingleton<MyNetManager>.Instance.playerController.GetFirstChargeState();
		mySingleton<MyChargeManager>.Instance.FirstChargeClicked = true;
        mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.FirstCharge);
		Refresh();
	}

    protected override void _SetShow()
    {
        base._SetShow();
        ClearAvatar();
        _deactived = false;
    }

    protected override void _OnActived()
    {
        base._OnActived();
        if (!_deactived)
        {
            return;
        }
        _deactived = false;
        Refresh();
    }

    protected override void _OnDeactived()
    {
        base._OnDeactived();
        ClearAvatar();
        ClearAwards();
        _deactived = true;
    }
	
	public void Refresh()
	{
		// The id is parsed once and cached. A config value such as "[42]" loses its brackets and
		// gives 42. If parsing fails, _giftId stays 0 and the parse is retried on the next
		// Refresh.
		if (_giftId == 0)
		{
			string giftstr = mySingleton<MyConfigManager>.Instance.GetGameConfig("first_charge_gift_id");
			int.TryParse(giftstr.Replace("[",string.Empty).Replace("]", string.Empty), out _giftId);
		}
		
		switch (mySingleton<MyChargeManager>.Instance.FirstChargeState)
		{
			case MyChargeManager.FirstChargeStateDef.unavail:
				ButtonMask.SetActive(true);
				break;
			case MyChargeManager.FirstChargeStateDef.avail:
				ButtonMask.SetActive(false);
				break;
			case MyChargeManager.FirstChargeStateDef.awarded:
				ButtonMask.SetActive(true);
				break;
		}
		
		// Old icons and tips are destroyed before the new set is built, so repeated refreshes
		// don't stack items.
		ClearAwards();
		
		GiftConfig config = mySingleton<MyChargeManager>.Instance.GetGiftConfig(_giftId);
		if (config == null)
		{
			return;
		}
		UIGoodsItem item = null;
		GoodsConfig goods = null;
		if (config.goods_id.Length > 0)
		{
		    // Only the first three goods at most are shown. Entries with a non-positive id are
		    // skipped without moving the layout, because item advances only when an icon is added.
		    for (int i = 0, size = Mathf.Min(3, config.goods_id.Length); i < size; i++)
		    {
		        int tid = config.goods_id[i];
		        if (tid <= 0)
		        {
                    continue;
		        }
                int num = config.goods_num[i];
                goods = mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(tid);
		        if (goods.type == GoodsType.HeroCard)
		        {
                    _heroConfig = mySingleton<MyHeroManager>.Instance.GetHeroConfig(goods.other_data);
                    if (_heroConfig != null)
                    {
                        LoadAvatar();
                    }
		        }
                item = AddAwards(item);
                item.SetData(new GoodsNode().Init(1, tid, num, 0, 1, 0, goods, -1));
                _awardItems.Add(item);
                SetTips(item, goods);
		    }
		}
	}
	
	private void SetTips(UIGoodsItem item, GoodsConfig config)
	{
		GoodsTips tips = null;
		// Tips are cached per icon, so a second call for the same item only updates its data.
		if (!_tips.TryGetValue(item, out tips))
		{
			tk2dUIItem uiItem = item.GetComponent<tk2dUIItem>();
			tips = Instantiate(PrefabTips) as GoodsTips;
			tips.transform.parent = item.transform;
			tips.transform.localScale = Vector3.one;
			tips.transform.localPosition = new Vector3(0, 50);
			tips.Register(uiItem);
			_tips[item] = tips;
		}
		tips.SetData(config);
	}
	
	private UIGoodsItem AddAwards(UIGoodsItem lastItem)
	{
		UIGoodsItem goodsItem = Instantiate(PrefabGoodsItem) as UIGoodsItem;
		goodsItem.transform.parent = UIAwardItemContainer.transform;
		
		if (lastItem != null)
		{
			Vector3 position = lastItem.transform.localPosition;
			// Each icon is placed 126 units right of the one passed in, so three icons land at x =
			// 0, 126 and 252.
			position.x += 126;
			goodsItem.transform.localPosition = position;
		}
		else
		{
			goodsItem.transform.localPosition = Vector3.zero;
		}

		goodsItem.transform.localScale = Vector3.one;
		return goodsItem;
	}
	
	private void ClearAwards()
	{
		foreach (UIGoodsItem item in _awardItems)
		{
			Destroy(item.gameObject);
		}
		_awardItems.Clear();
		
		foreach (GoodsTips tips in _tips.Values)
		{
			Destroy(tips.gameObject);
            tips.Dispose();
		}
		_tips.Clear();
	}
	
	public void LoadAvatar()
	{
        if (_heroConfig != null)
        {
            // When the unit's assets are cached, the avatar is built at once. Otherwise SetAvatar
            // runs as the download callback.
            if (UnitFactory.Instance.IsCache(_heroConfig.icon))
            {
                this.SetAvatar();
            }
            else
            {
                UnitFactory.Instance.AssetBundleDownload(_heroConfig.id, GameUtility.AssetBundleType.Unit, SetAvatar);
            }
        }
	}
	
	public void ClearAvatar()
	{
		if (_heroAvatar != null)
		{
			UnitFactory.Instance.DestroyUnitAnim(_heroAvatar.gameObject, _avatarID);
			_heroAvatar = null;
		}
	}

    private void SetAvatar(UnitResource resource = null)
    {
        // Any earlier avatar is destroyed first. Nothing is built if the popup went inactive while
        // the download was pending.
        ClearAvatar();
        if (gameObject.activeInHierarchy)
        {
            GameObject avatar = UnitFactory.Instance.CreateUnitAnim(_heroConfig.id);
            _avatarID = _heroConfig.icon;
            _heroAvatar = avatar.GetComponent<Hero>();
            _heroAvatar.transform.parent = HeroContainer.transform;
            _heroAvatar.transform.localPosition = Vector3.zero;
            _heroAvatar.transform.localScale = new Vector3(2f, 2f, 1f);

            _heroAvatar.gameObject.layer = 8;
            GameObject model = _heroAvatar.GetComponentInChildren<SmoothMoves.BoneAnimation>().gameObject;
            model.gameObject.layer = 8;
            model.renderer.sortingLayerID = 3;
            model.renderer.sortingOrder = 33;
            
            _heroAvatar.PlayByName("idle");
        }
    }
}
