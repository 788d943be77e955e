/*
 * Renders one charge shop entry and starts a purchase when it is clicked. DoSetData takes a
 * ChargeShopData, which pairs the shop config with the server's buy record for that entry.
 */
using UnityEngine;

public class UICharge_MainItem : UIGridItem
{
	public tk2dSprite Icon;
	public TextMesh Desc;
	public TextMesh Price;
	public TextMesh Title;
	public GameObject DoubleTag;
	public tk2dUIItem UIItem;
	private ChargeShopData _data;
	
	private void Awake()
	{
		UIItem.OnClick += OnUIItemClick;
	}
	
	private void OnUIItemClick()
	{
		if (_data == null || _data.config == null)
		{
			return;
		}
		
		// The difference is negative while month_card_end_time is ahead of ServerTime.Time, so the
		// check holds then too; it fails once the time is 4320 or more past the end. A month-card
		// entry is refused with a message under this check if an end time has ever been set.
		bool isMonthCard = ServerTime.Time - PlayerInfo.Instance.month_card_end_time < 4320;
		if (isMonthCard && _data.config.month_card_day != 0 && PlayerInfo.Instance.month_card_end_time != 0)
		{
			mySingleton<MyUIManager>.Instance.ShowMessageBox(mySingleton<MyLanguageManager>.Instance.GetSysText("monthcard_notready"));
			return;
		}

        O4GameEventListener.instance.BuyIap(_data.config.product_id);
		
		mySingleton<MyUIManager>.Instance.UI_TopTint.Message(mySingleton<MyLanguageManager>.Instance.GetSysText("system_waiting_tint"));
	}
	
	protected override void DoSetData (IGridDataHolder data)
	{
		_data = data as ChargeShopData;
		if (_data == null)
		{
			return;
		}
		Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(), "charge" + _data.config.icon);
		// The double-reward text and tag apply while the entry has no buy record or zero recorded
		// buys.
		if (_data.config.is_double != 0 && (_data.data == null || _data.data.times == 0))
		{
			Desc.text = System.Text.RegularExpressions.Regex.Unescape(_data.config.double_desc);
			DoubleTag.gameObject.SetActive(true);
		}
		else
		{
			Desc.text = System.Text.RegularExpressions.Regex.Unescape(_data.config.desc);
			DoubleTag.gameObject.SetActive(false);
		}
		Title.text = _data.config.name;
		Price.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("charge_price"), _data.config.price);
	}
}

public class ChargeShopData : IGridDataHolder
{
	public proto.t_charge_shop_buy_times data;
	public ChargeShopConfig config;
}
