/*
 * Pairs a server treasure-box record with its chest config to answer purchase checks: whether free
 * draws remain, whether a free draw can be taken now, and whether the player can pay for one or
 * ten draws.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;

public class ChestInfo
{
    public t_goods_treasurebox_info ChestData;
    public ChestConfig Config;
	
	public bool HasFreeTimes ()
	{
		return ChestData != null && ChestData.free_now_times < Config.times;
	}
	
	public bool FreeAvailable ()
	{
		// A free draw needs a next-free time that is zero or already reached by server time, plus
		// used free draws below the limit; e.g. times 5 with 5 used gives false.
		return ChestData != null && Config != null &&
			(ChestData.free_next_time == 0 || ChestData.free_next_time - ServerTime.Time <= 0) && 
				ChestData.free_now_times < Config.times;
	}
	
	public bool MoneyEnough (int times)
	{
		if (ChestData == null)
			return false;
		if (Config == null)
			return false;
		bool enough = false;
		// A price_type other than Coin or Gold leaves enough false.
		switch (Config.price_type)
		{
		case MoneyType.Coin:
			// Any count other than 1 is priced with price_ten.
			enough = (mySingleton<PlayerInfo>.Instance.coin >= (times == 1 ? Config.price_one : Config.price_ten));
			break;
		case MoneyType.Gold:
			enough = (mySingleton<PlayerInfo>.Instance.gold >= (times == 1 ? Config.price_one : Config.price_ten));
			break;
		}
		return enough;
	}
}



#region 藏宝阁 配置

public class ChestJsonData
{
    public List<ChestConfig> rules;
}

[System.Serializable]
public class ChestConfig
{
    public int id;
    public int type;
    public int times;	//次数
    public MoneyType price_type;
    public int price_one;	
    public int price_ten;
    public int level;
    public int vip;
}


#endregion
