/*
 * Parsed shop rules: refresh times, per-refresh cost table, its currency, and unlock level.
 */
using System;
using System.Collections.Generic;

public class ShopJsonData
{
    public List<ShopConfig> rules;
}

[Serializable]
public class ShopConfig
{
    public ShopID id;
    public int type;
    public int[] refresh_time;
    public int level;
    public MoneyType refresh_cost_type;
    public int[] refresh_cost;
    public int disappear_time;
    public string shop_name;
}
