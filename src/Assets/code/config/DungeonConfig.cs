using System;

[Serializable]
public class DungeonChestConfig
{
	public int id;
	public DungeonType type;
	public int[] dungeons;
	public int star;	//用于精英副本的星级判定以及activity_chess的关卡星级判定
	public int chapter;
	public int[] goods_tid;
	public int[] goods_num;
}

[Serializable]
public class DropConfig
{
	public int id;
	public int type;
	public int[] goods_tid;
}

[Serializable]
public class BattleStage
{
    public int id;				//关卡对应ID
    public int scene;			//对应战场
    public string mon_list;		//故事or副本的怪物列表,pve_trial这里代表试炼的怪物组别,activity_arena代表怪物列表的id
    public float time;			//此关时间,pve_trial代表boss点略过模拟的回合数
	public int revert;
	public int[] drop_ids;
	public int[] drop_nums;
}

[Serializable]
public class DungeonInfo
{
    public int id;				//副本ID
    public string name;			//副本名称
	public DungeonType type;	//副本类型
    public int lv;				//开启副本等级
    public int power;			//消耗精力
    public int power_enter;		//进入副本额外消耗精力
    public int goods_need;		//进入副本需要物品
    public int goods_num;		//进入副本需要物品数量
    public int coin;			//消耗金币
    public int[] stages;		//副本内关卡
	public int award;			//通关奖励
	public int times;			//可进入次数
	public int reset;			//可重置次数
	public int[] reset_cost;	//重置花费
	public int team_exp;		//团队经验
	public int chapter;			//所属章
	public int pre_dungeon;		//父副本
	public int next_dungeon;	//子副本
	public int pre_dungeon2;	//前置副本2
	public string desc;			//副本描述
    public int time_limit;      //限时副本的限制时间,单位秒
    public int sweep_times;     //限时副本可以扫荡次数
    public int[] open_week;     //限时副本每周开启时间(0...6), [0] != 0时表示永远开启
    public int cd;              //限时副本扫荡cd时间
    public int[] drops;         //掉落ID
}
