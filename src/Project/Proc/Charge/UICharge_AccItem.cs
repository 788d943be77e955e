/*
 * Draws one reward row: a title, a grid of goods built from the row's config, and a claim button
 * whose two masks follow the row's state. A click sends the config id to the player controller,
 * but only once DoSetData has stored data.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharge_AccItem : UIGridItem
{
	public TextMesh TextTitle;
	public GridLayout Content;
	
	public tk2dUIItem ButtonGetAward;
	public GameObject ButtonMask;
	public GameObject Mask;
	public TextMesh ButtonLabel;
	
	private ChargeAccItemData _data;
    private List<IGridDataHolder> _list = new List<IGridDataHolder>();
	
	private void Awake()
	{
		ButtonGetAward.OnClick += OnAwardClick;
		ButtonLabel.text = mySingleton<MyLanguageManager>.Instance.GetSysText("charge_label_claim");
	}
	
	private void OnAwardClick()
	{
		if (_data != null)
		{
			mySingleton<MyNetManager>.Instance.playerController.GetChargeAccAward(_data.config.id);
		}
	}
	
	protected override void DoSetData (IGridDataHolder data)
	{
		_data = data as ChargeAccItemData;
		
		// Null or wrong-type data returns here, leaving the previous title, goods and masks as
		// they were.
		if (_data == null)
		{
			return;
		}
		
		// Unescape turns escape sequences stored in the config name, such as a backslash-n, into
		// real characters.
		TextTitle.text = System.Text.RegularExpressions.Regex.Unescape(_data.config.name);
		
		_list.Clear();
		// goods_num is read at the same index as goods_tid, so it must be at least as long; slots
		// whose tid or num is zero or less are skipped.
		for (int i = 0, count = _data.config.goods_tid.Length; i < count; i++)
		{
			int tid = _data.config.goods_tid[i];
			int num = _data.config.goods_num[i];
			if (tid > 0 && num > 0)
			{
				GoodsNode goods = new GoodsNode().Init(1, tid, num, 0, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(tid), -1);
				_list.Add(goods);
			}
		}
		Content.SetData(_list);
		
		// Example: awarded shows both masks, while any state other than avail or awarded shows
		// only ButtonMask.
		ButtonMask.SetActive(_data.state != MyChargeManager.ChargeItemState.avail);
		Mask.SetActive(_data.state == MyChargeManager.ChargeItemState.awarded);
	}
}

public class ChargeAccItemData : IGridDataHolder
{
	public MyChargeManager.ChargeItemState state;
	public ChargeAccConfig config;
}
