/*
 * Shows a popup listing the dungeons that drop a given goods item, along with the item's icon, its
 * name and a held/needed count. The three SetData overloads chain together. The goods id alone
 * looks up the compose config that uses it as a material. That config gives the needed amount, and
 * the last overload fills the popup. _Awake must run first, because it hooks the close button and
 * grid clicks and hides the no-drop label.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class UIDropQuery : UIPopBase
{
	public GridLayout Content;
	public tk2dUIItem ButtonClose;
	public UIGoodsItem Icon;
	public TextMesh TextName;
	public TextMesh TextCount;

	public TextMesh NoDrop;
	
	GoodsNode _goods;

	protected override void _Awake ()
	{
		Content.OnItemClick += OnContentItemClick;
		ButtonClose.OnClick += this.Close;
		this.NoDrop.text = mySingleton<MyLanguageManager>.Instance.GetSysText("drop_notfromdungeon"//"没有任何章节掉落这个物品"
		);
		this.NoDrop.gameObject.SetActive(false);
	}

	public void SetData (int goods_tid)
	{
		ComposeConfig config = mySingleton<MyGoodsManager>.Instance.GetComposeConfigByMaterialId(goods_tid);
		// Without a compose config there is no needed count, so the popup is left as it was.
		if (config == null)
		{
			return;
		}
		SetData(goods_tid, config);
	}

	public void SetData (int goods_tid, ComposeConfig composeConfig)
	{
		if(composeConfig == null)
		return;
		// material_id and material_num are parallel arrays, so the goods id's position in one
		// picks its count in the other; e.g. ids {5,9} with nums {2,4} give 4 for goods 9.
		int index = System.Array.IndexOf(composeConfig.material_id, goods_tid);
		SetData(goods_tid, composeConfig.material_num[index]);

	}

	public void SetData (int goods_tid, int needs_count)
	{
		var goods_config = mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(goods_tid);
		_goods = new GoodsNode().Init(0, goods_tid, 0, 0, 1, 0, goods_config, -1);
		_goods.Number = mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(goods_tid);

		List<DungeonState> drops = mySingleton<MyDungeonManager>.Instance.GetDropQuery(goods_tid);
		List<IGridDataHolder> glist = new List<IGridDataHolder>();
		drops.ForEach(state => glist.Add(state));

		Icon.SetData(_goods);
		Content.SetData(glist);
		TextName.text = StringUtil.WarpWord(_goods.Config.name, 18);
		TextCount.text = string.Format("({0}/{1})", _goods.Number, needs_count);

		// The no-drop label shows only when no dungeon drops the item.
		this.NoDrop.gameObject.SetActive(glist.Count == 0);
	}

	void OnContentItemClick (UIGridItem item)
	{
	}
}
