using System;
using System.Collections.Generic;

/// <summary>
/// tutorial 配置组
/// </summary>
public class TutorialConfigCollection
{
	public List<TutorialConfig> TutorialConfigList;
	public List<TutorialTriggerConfig> TutorialTriggerConfigList;
	public List<StoryTalkConfig> StoryTalkConfigList;
}

/// <summary>
/// 一个引导：由事件开始，在一个界面上依次完成它的触发器（items）
/// </summary>
[Serializable]
public class TutorialConfig
{
	public int id;
	/// <summary>
	/// 开始引导的事件
	/// </summary>
	public TutorialEventType event_type;
	/// <summary>
	/// 事件参数（0：任意）
	/// </summary>
	public int event_param;
	/// <summary>
	/// 显示引导的界面
	/// </summary>
	public TutorialActivatorID activator;
	/// <summary>
	/// 触发器id，按顺序完成
	/// </summary>
	public int[] items;
	/// <summary>
	/// 完成后接着开始的引导（0：没有）
	/// </summary>
	public int next;
	public string desc;
}

/// <summary>
/// 引导的一步
/// </summary>
[Serializable]
public class TutorialTriggerConfig
{
	public int id;
	public TutorialTriggerType type;
	/// <summary>
	/// 由界面解释：按钮序号、界面（UIConfig）、副本id、剧情对话id……
	/// </summary>
	public int param;
	/// <summary>
	/// 非0：遮住屏幕，只能点手指
	/// </summary>
	public int lock_screen;
	/// <summary>
	/// 气泡中的提示文字（空：不显示气泡）
	/// </summary>
	public string bubble;
}

/// <summary>
/// 剧情对话：每句的说话英雄（-1：随机一个我方英雄，-2：触发事件的英雄）、内容和朝向（1：左）
/// </summary>
[Serializable]
public class StoryTalkConfig
{
	public int id;
	public int[] item_id;
	public string[] content;
	public int[] param;
}
