/*
 * Tracks energy regeneration and energy purchase pricing on the client. Rules are parsed once from
 * game config: the recovery interval in minutes becomes seconds, and the purchase table is indexed
 * by how many buys have been made. UpdateEnergy credits whole intervals elapsed since
 * last_refresh_time. UpdateEnergyTimer calls it and schedules itself to run again when the next
 * point of energy is due, forming a self-renewing timer chain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 体力管理器
/// </summary>
public class MyEnergyManager : mySingleton<MyEnergyManager>
{
	/// <summary>
	/// 体力恢复间隔（单位：秒）
	/// </summary>
	public int ENERGY_INTERVAL { get; private set; }

	/// <summary>
	/// 体力购买次数
	/// </summary>
	public int buy_times = 0;

	/// <summary>
	/// 体力购买限额（单位：次）
	/// </summary>
	public int buy_max_times
	{
		get
		{
			var vipConfig = mySingleton<MyChargeManager>.Instance.GetVipConfig(PlayerInfo.Instance.vip_level);
			// When no VIP config is found for the current level, one purchase is allowed.
			return vipConfig != null ? vipConfig.buy_power_times : 1;
		}
	} 

	/// <summary>
	/// 上次体力恢复时的时间
	/// </summary>
	public int last_refresh_time = 0;

	private object _updateKey;

	/// <summary>
	/// 体力规则
	/// </summary>
	private int[] _rule_energyMax;	
	private bool _initialized = false;

	/// <summary>
	/// 购买规则
	/// </summary>
	private EnergyBuyRule[] _rule_energyBuy;
	public void Initialize()
	{
		if (_initialized == false)
		{
			_initialized = true;
			// Quote characters are stripped so the stored string parses as a JSON int array.
			_rule_energyMax = LitJson.JsonMapper.ToObject<int[]>(mySingleton<MyConfigManager>.Instance.GetGameConfig("role_energy_max").Replace("\"", string.Empty));
			int[] rule_energy = LitJson.JsonMapper.ToObject<int[]>(mySingleton<MyConfigManager>.Instance.GetGameConfig("role_energy_rule").Replace("\"", string.Empty));
			// Only the first rule entry is used, and it is in minutes; for example, 5 gives a
			// 300-second interval.
			ENERGY_INTERVAL = rule_energy[0] * 60;
			var gameConfigCollection = mySingleton<MyConfigManager>.Instance.GetCollection<GameConfigCollection>("game");
			List<EnergyBuyRule> listRules = gameConfigCollection.BuyEnergyCost;
			_rule_energyBuy = listRules.ToArray() as EnergyBuyRule[];
		}
	}

	/// <summary>
	/// 购买体力花费
	/// </summary>
	/// <returns></returns>
	public int GetBuyEnergyCost()
	{
		Initialize();

		int buyIndex = buy_times;		
		// Counts past the end of the table reuse the last rule. With 3 rules and buy_times 5, the
		// index is 2.
		if (buyIndex >= _rule_energyBuy.Length)
		{
			buyIndex = _rule_energyBuy.Length - 1;
		}
		int retCost = _rule_energyBuy[buyIndex].gold;
		return retCost;
	}

	/// <summary>
	/// 购买体力数量
	/// </summary>
	/// <returns></returns>
	public int GetBuyEnergyNum()
	{
		Initialize();

		int buyIndex = buy_times;
		if (buyIndex >= _rule_energyBuy.Length)
		{
			buyIndex = _rule_energyBuy.Length - 1;
		}
		int retNum = _rule_energyBuy[buyIndex].power;
		return retNum;
	}
	
	/// <summary>
	/// 直接更新
	/// </summary>
	public void UpdateEnergy()
	{
		Initialize();

        if (PlayerInfo.Instance.energy < PlayerInfo.Instance.energy_max)
        {
			// The credit happens only after more than one full interval has passed, because the
			// comparison is strict.
			if (last_refresh_time + ENERGY_INTERVAL < ServerTime.Time)
			{
                // Whole intervals only: last 1000, now 1700, interval 300 gives add = 2, and
                // last_refresh_time becomes 1600, keeping the 100-second remainder toward the next
                // point.
                int add = Mathf.FloorToInt((float)(ServerTime.Time - last_refresh_time) / ENERGY_INTERVAL);
				last_refresh_time += ENERGY_INTERVAL * add;
                PlayerInfo.Instance.energy = Mathf.Min(PlayerInfo.Instance.energy + add, PlayerInfo.Instance.energy_max);
				mySingleton<MyModelManager>.Instance.AddModel(new model.GetPlayerInfoModel(), false);
			}
        }
        else
        {
            // While energy is full, the reference time still advances by whole intervals, so time
            // spent at full is not credited later.
            int add = Mathf.FloorToInt((float)(ServerTime.Time - last_refresh_time) / ENERGY_INTERVAL);
            last_refresh_time += ENERGY_INTERVAL * add;
        }
	}

	public void UpdateEnergyTimer()
	{
		Initialize();

		// The pending timer is removed first, so repeated calls keep only one scheduled update.
		if (_updateKey != null)
		{
			TimerManager.Instance.Remove(_updateKey);
			_updateKey = null;
		}
		UpdateEnergy();
		// Milliseconds until the next point: last 1600, now 1700, interval 300 gives 200000. A
		// zero or negative value falls back to 500 ms.
		int delay = (last_refresh_time - ServerTime.Time + ENERGY_INTERVAL) * 1000;
		delay = delay <= 0 ? 500 : delay;
		_updateKey = TimerManager.Instance.AddDelay(delay, new TimerManager.TimerNodeCallback(UpdateCallback), null, 1, TimerManager.UpdateType.OncePerFrame);
	}

	private void UpdateCallback(object key, object param)
	{
		// Rescheduling from the callback keeps the chain going for as long as the manager lives.
		UpdateEnergyTimer();
	}
}


/// <summary>
/// 体力购买Json
/// </summary>
public class EnergyBuyJsonData
{
	public List<EnergyBuyRule> rules;
}

/// <summary>
/// 体力购买元数据
/// </summary>
[Serializable]
public class EnergyBuyRule
{
	public int times;	//<Minimum="1">购买次数</Minimum>
	public int gold;	//<Minimum="0">购买花费</Minimum>
	public int power;	//<Minimum="0">购买获得精力数量</Minimum>
}
