/*
 * Parsed sign-in reward rules: per-day SignConfig rows, each usable as grid data.
 */
using System.Collections.Generic;
using System;

public class SignJsonData
{
    public List<SignConfig> rules;
}

[Serializable]
public class SignConfig : IGridDataHolder
{
    public int month;		// 月
    public int day;
    public int goods_tid;
    public int num;
    public int vip;
    public int vip_num;
}
