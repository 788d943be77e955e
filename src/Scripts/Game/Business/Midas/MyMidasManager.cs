/*
 * Loads midas exchange rules from the game config once: gold rows keyed by exchange count, and a
 * per-level coin table. Public counters hold the current and maximum exchange times.
 */
using System.Collections.Generic;
using UnityEngine;
using proto;

public class MyMidasManager : mySingleton<MyMidasManager>
{
    private readonly Dictionary<int, MidasConfig> _midasConfigMap = new Dictionary<int, MidasConfig>();
    private int[] _midasCoinConfig = new int[GameUtility.MAX_ROLE_LEVEL];
    private bool _initialized = false;
    public int midas_max_times = 0;
    public int midas_times = 0;
    public int MAX_CONFIG_MIDAS_TIMES;

    public void Initialize()
    {
        if (!_initialized)
        {
            GameConfigCollection config = mySingleton<MyConfigManager>.Instance.GetCollection<GameConfigCollection>("game");
            InitMidasConfig(config);
            InitMidasCoinConfig(config);
            _initialized = true;
        }
    }

    private void InitMidasCoinConfig(GameConfigCollection collection)
    {
        // The array made by the field initializer is replaced by the config's array, so the table
        // length follows the config.
        _midasCoinConfig = collection.MidasCoinConfigList;
    }

    private void InitMidasConfig(GameConfigCollection collection)
    {
        int count = collection.MidasConfigList.Count;
        MidasConfig config = null;
        for (int i = 0; i < count; ++i)
        {
            config = collection.MidasConfigList[i];
            _midasConfigMap[config.times] = config;
        }
        // This takes the last row's times, which is the largest only when rows are listed in
        // ascending order.
        MAX_CONFIG_MIDAS_TIMES = config.times;
    }

    public MidasConfig GetMidasConfig(int times)
    {
        MidasConfig config = null;
        _midasConfigMap.TryGetValue(times, out config);
        return config;
    }

    public int GetMidasCoin(int lv)
    {
        int coin = 0;
        // Levels are 1-based, so level 1 reads index 0; zero, negative or out-of-range levels give
        // 0 coins.
        if (lv > 0 && lv <= _midasCoinConfig.Length)
        {
            coin = _midasCoinConfig[lv - 1];
        }
        return coin;
    }
}

public class MidasJsonData
{
    public List<MidasConfig> rules;
}

[System.Serializable]
public class MidasConfig
{
    public int times;        //次数
    public int gold;         //元宝数
}

public class MidasCoinJsonData
{
    public List<MidasCoinConfig> rules;
}

public class MidasCoinConfig
{
    public int lv;
    public int coin;
}
