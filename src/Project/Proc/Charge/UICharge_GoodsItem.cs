/*
 * Grid cell that shows one GoodsNode as an icon with a goods tip. The tip is created on first use,
 * placed 45 units above the cell, and hooked to the icon's click item in Awake.
 */
using UnityEngine;

public class UICharge_GoodsItem : UIGridItem
{
	public UIGoodsItem Icon;
	
	private GoodsTips _tips;
	
	private void Awake()
	{
		GetTips().Register(Icon.UIItem);
	}
	
	private GoodsTips GetTips()
	{
		if (_tips == null)
		{
			_tips = UIFactory.Instance.CreateTipInstance<GoodsTips>(TipsType.tip_Goods);
			_tips.transform.parent = transform;
			_tips.transform.localPosition = new Vector3(0, 45);
		}
		return _tips;
	}
	
	protected override void DoSetData (IGridDataHolder data)
	{
		GoodsNode node = data as GoodsNode;
		if (node != null)
		{
			Icon.SetData(node);
			GetTips().SetData(node.Config);
		}
	}
}
