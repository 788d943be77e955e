/*
 * Shows one chest reward from a server goods entry as an icon with a goods tip. The tip is built
 * on first use 38 units above the item and hooked to the icon in Awake. The effect positions and
 * EffectEnd are only stored here.
 */
using UnityEngine;

public class UIChestGoodsItem : MonoBehaviour
{
    public UIGoodsItem Icon;
	public Vector2 Size;
    public bool EffectEnd;
	
	private GoodsNode _goods;
	private GoodsTips _tips;
	
	public Vector3 EffectStartPosition { get; set; }
	public Vector3 EffectEndPosition { get; set; }
	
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
			_tips.transform.localPosition = new Vector3(0, 38);
		}
		return _tips;
	}

	public void SetData(proto.p_goods_type_list data)
	{
		_goods = new GoodsNode().Init(0, data.goods_tid, data.num, 1, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(data.goods_tid), -1);
		Icon.SetData(_goods);
        this.GetTips().SetData(_goods.Config);
	}
	
	public GoodsNode Goods { get { return _goods; } }
}
