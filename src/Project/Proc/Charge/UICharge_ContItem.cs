/*
 * Renders one consecutive-charge reward row. DoSetData takes a ChargeContItemData, fills the grid
 * with goods built from its config, and sets the two masks from the row state and the server's
 * consecutive-charge count. The claim button sends the row's config id to the player controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharge_ContItem : UIGridItem
{
	public TextMesh TextTitle;
	public GridLayout Content;
	
	public tk2dUIItem ButtonGetAward;
	public GameObject ButtonMask;
	public GameObject Mask;
	public TextMesh ButtonLabel;
	
	private ChargeContItemData _data;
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
			mySingleton<MyNetManager>.Instance.playerController.GetChargeContAward(_data.config.id);
		}
	}
	
	protected override void DoSetData (IGridDataHolder data)
	{
		_data = data as ChargeContItemData;
		
		if (_data == null)
		{
			return;
		}
		
		TextTitle.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("charge_contitem_label"), _data.config.day);
		
		_list.Clear();
		// goods_tid and goods_num are read as parallel arrays. Entries with a non-positive id or
		// count are skipped, so ids [5, 0, 7] with counts [2, 3, 0] give a single goods node (id
		// 5, count 2).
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
		
		ButtonMask.SetActive(_data.state != MyChargeManager.ChargeItemState.avail);
		
		// Mask shows when the row is not unavail and its day has been reached. For example, day 3
		// with cont_charge_times of 3 shows it.
		proto.t_charge_state state = mySingleton<MyChargeManager>.Instance.GetChargeState();
		Mask.SetActive(_data.state != MyChargeManager.ChargeItemState.unavail && _data.config.day <= state.cont_charge_times);
	}
}

public class ChargeContItemData : IGridDataHolder
{
	public MyChargeManager.ChargeItemState state;
	public ChargeContConfig config;
}
