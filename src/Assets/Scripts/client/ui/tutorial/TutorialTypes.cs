/// <summary>
/// 引导事件：游戏中发生的、可以开始一个引导的事情
/// </summary>
public enum TutorialEventType
{
	/// <summary>
	/// 没有事件：只能由上一个引导（next）接着开始
	/// </summary>
	None = 0,
	StageStart = 1,
	BattleStart = 2,
	BattleEnd = 3,
	NextWave = 4,
	BattleHeroSkill = 5,
	FeatureEnabled = 6,
	FirstChestAvail = 7,
	HeroCanSummon = 8,
	HeroCanStarUP = 9,
	NewEquip = 10,
	TaskComplete = 11,
	TodolistComplete = 12,
}

/// <summary>
/// 引导所在的界面（界面向MyTutorialManager注册自己，引导由该界面创建触发器）
/// </summary>
public enum TutorialActivatorID
{
	/// <summary>
	/// 不需要界面：触发器（剧情对话）由管理器自己创建
	/// </summary>
	None = 0,
	MainUI = 1,
	MainMenu = 2,
	Infos = 3,
	Scenes = 4,
	Todolist = 5,
	Task = 6,
	Midas = 7,
	Heroes = 8,
	ConsumableHerolist = 9,
	CardAcquired = 10,
	Fragments = 11,
	Backpack = 12,
	Blacksmith = 13,
	Dungeons = 14,
	DungeonEntry = 15,
	Embattle = 16,
	BattleHeroList = 17,
	Chest = 18,
	ChestOpen = 19,
}

/// <summary>
/// 触发器种类
/// </summary>
public enum TutorialTriggerType
{
	/// <summary>
	/// 手指指向界面上的按钮
	/// </summary>
	UI = 0,
	/// <summary>
	/// 手指指向主城的建筑
	/// </summary>
	Building = 1,
	/// <summary>
	/// 剧情对话（param为StoryTalkConfig的id）
	/// </summary>
	Story = 2,
}

/// <summary>
/// 玩家的操作
/// </summary>
public enum TutorialActionType
{
	/// <summary>
	/// 点击了手指指向的按钮
	/// </summary>
	ClickUIItem = 0,
	/// <summary>
	/// 点击了屏幕（剧情对话的下一句）
	/// </summary>
	ClickScreen = 1,
}

/// <summary>
/// 引导的显示部件（资源：cn/tutorial/名字）
/// </summary>
public enum TutorialDisplayType
{
	ui_Hand = 0,
	ui_Bubble = 1,
	ui_Story = 2,
	ui_SceneHand = 3,
}

/// <summary>
/// 一次引导事件
/// </summary>
public class TutorialEvent
{
	public TutorialEventType Type;
	public int Params;

	public TutorialEvent(TutorialEventType type, int param)
	{
		Type = type;
		Params = param;
	}
}

/// <summary>
/// 能显示引导的界面
/// </summary>
public interface ITutorialActivator
{
	TutorialActivatorID ActivatorID { get; }

	/// <summary>
	/// 为引导创建并注册触发器；现在不能显示时返回false
	/// </summary>
	bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e);

	void DeactiveTutorialUI();
}

/// <summary>
/// 引导的一步
/// </summary>
public interface ITutorialTrigger
{
	TutorialTriggerConfig TriggerConfig { get; set; }

	void ActiveTrigger();

	void DeactiveTrigger();

	void Dispose();

	void ApplyDisplay(TutorialDisplayBase display);

	void UpdateTrigger();

	/// <summary>
	/// 完成这一步时执行（如点击被指向的按钮）
	/// </summary>
	void Execute();

	/// <summary>
	/// 这个操作是否完成了这一步
	/// </summary>
	bool Valid(TutorialActionType action);
}
