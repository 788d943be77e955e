/*
 * A daily activity's config row, its list entry pairing server data with that row, and the
 * interface a panel implements to refresh when the list changes.
 */
using System;
using proto;

/// <summary>
/// 每日活动配置：module/module_args 是“前往”打开的界面和页签，disappear 非0的活动在等级不够或领奖后不显示
/// </summary>
[Serializable]
public class TodolistConfig
{
    public int id;
    public string name;
    public string desc;
    public int icon;
    public int lv;
    public int disappear;
    public UIConfig module;
    public int module_args;
    public int coin;
    public int gold;
    public int exp;
    public int power;
    public int[] goods_tid;
    public int[] goods_num;
}

/// <summary>
/// 每日活动列表的一项
/// </summary>
public class TodolistItem : IGridDataHolder
{
    /// <summary>
    /// Server-side state of the activity, paired with its config row below.
    /// </summary>
    public t_daily_activity data;
    public TodolistConfig config;
}

/// <summary>
/// 每日活动界面（列表变化时刷新）
/// </summary>
public interface ITodolistModule
{
    void UpdateTodolistModule();
}
