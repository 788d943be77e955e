/*
 * Pairs a shop's server state with its config and turns the server goods into grid entries. Each
 * entry carries its shop id and a GoodsNode filled from the goods config.
 */
using System.Collections.Generic;
using proto;

public class ShopInfo
{
    public ShopID Id;
    public t_goods_shop_info ShopData;
    public ShopConfig Config;
	
	public int GetRefreshCost ()
	{
		int times = ShopData.refresh_times;
		// The cost index is capped at the last entry; with costs {10,20,50}, a fifth refresh still
		// costs 50.
		if (times >= Config.refresh_cost.Length)
			times = Config.refresh_cost.Length-1;
		return Config.refresh_cost[times];
	}
	
	public List<IGridDataHolder> GetGoodsList ()
	{
		List<IGridDataHolder> res = new List<IGridDataHolder>();
		foreach (var one in ShopData.shop_goods)
		{
			res.Add (new ShopGoods(){
				Data = one,
				Node = new GoodsNode ().Init (0, one.goods_tid, one.num, 0, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig (one.goods_tid)),
				Shop = Id,
			});
		}
		return res;
	}
	
	public object UpdateKey;
	public object DisappearKey;
}

public class ShopGoods : IGridDataHolder
{
	public ShopID Shop;
	public p_shop_goods Data;
	public GoodsNode Node;
}
