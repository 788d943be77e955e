/*
 * Runs everything from OnUpdate, connected in the constructor. DelayRefresh counts frames down,
 * and Refresh then asks the current tutorial's screen to build triggers, shows the first waiting
 * trigger, or ends the tutorial when none remain. Until progress arrives in SetClientValues,
 * events wait in _pendingEvents, one per type and param, and replay after an unfinished chain is
 * resumed. Player input returns through SendAction: it checks the shown trigger, marks it finished
 * and saves, executes and disposes it, and AfterTrigger then ends the tutorial or schedules the
 * next step. When a trigger throws, the error is logged and the step counts as finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 引导管理器
/// 引导（TutorialConfig）由事件开始；它所在的界面（ITutorialActivator）注册后，为它创建触发器（一步一个），
/// 触发器依次显示（手指、气泡、剧情对话），玩家完成一步后执行这一步并显示下一步；全部完成后引导结束，接着开始next。
/// 完成的引导和触发器保存在服务器的客户端值里（CLIENT_KEY_TUTORIALS、CLIENT_KEY_TRIGGERS：逗号分隔的id）。
/// </summary>
public class MyTutorialManager : mySingleton<MyTutorialManager>
{
	public const string CONFIG_COLLECTION = "tutorial";
	/// <summary>
	/// Keys of the values stored on the server. Each holds sorted ids joined by commas, such as
	/// 3,7,12.
	/// </summary>
	public const int CLIENT_KEY_TUTORIALS = 1;
	public const int CLIENT_KEY_TRIGGERS = 2;

	/// <summary>
	/// The list keeps config order, which decides the winner when several tutorials match one
	/// event; _tutorials holds the same configs by id.
	/// </summary>
	private readonly List<TutorialConfig> _tutorialList = new List<TutorialConfig>();
	private readonly Dictionary<int, TutorialConfig> _tutorials = new Dictionary<int, TutorialConfig>();
	private readonly Dictionary<int, TutorialTriggerConfig> _triggerConfigs = new Dictionary<int, TutorialTriggerConfig>();
	private readonly Dictionary<int, StoryTalkConfig> _storyTalks = new Dictionary<int, StoryTalkConfig>();
	/// <summary>
	/// Set before reading, so a missing collection is not tried again.
	/// </summary>
	private bool _configLoaded;

	private bool _initialized;
	/// <summary>
	/// False until SetClientValues runs; until then SendEvent only queues events.
	/// </summary>
	private bool _progressLoaded;
	private readonly HashSet<int> _finishedTutorials = new HashSet<int>();
	private readonly HashSet<int> _finishedTriggers = new HashSet<int>();
	private readonly List<TutorialEvent> _pendingEvents = new List<TutorialEvent>();

	private readonly Dictionary<TutorialActivatorID, ITutorialActivator> _activators = new Dictionary<TutorialActivatorID, ITutorialActivator>();
	private readonly Dictionary<TutorialDisplayType, TutorialDisplayBase> _displays = new Dictionary<TutorialDisplayType, TutorialDisplayBase>();

	// 当前的引导
	private TutorialConfig _current;
	private TutorialEvent _event;
	// 界面已经为当前引导创建了触发器
	private bool _activated;
	// 等待显示的触发器
	private readonly List<ITutorialTrigger> _triggers = new List<ITutorialTrigger>();
	// 正在显示的触发器
	private ITutorialTrigger _trigger;

	/// <summary>
	/// Frames left until Refresh; 0 means no refresh is scheduled.
	/// </summary>
	private int _refreshDelay;
	/// <summary>
	/// Tracks whether OnAnyPress is subscribed, so ListenPress never adds it twice.
	/// </summary>
	private bool _listeningPress;

	public MyTutorialManager()
	{
		MySystemManager.Instance.UpdateSignal.Connect(OnUpdate);
	}

	#region initialize
	/// <summary>
	/// 读引导配置，向服务器取引导进度
	/// </summary>
	public void Initialize()
	{
		LoadConfigs();
		if (!_initialized)
		{
			_initialized = true;
			// Only the first call asks the server for the client values.
			mySingleton<MyNetManager>.Instance.playerController.GetClientValue();
		}
	}

	private void EnsureInitialized()
	{
		// Starts lazily once base configs are loaded and the player is logged in; SendEvent and
		// RegisterTutorialUI call this.
		if (!_initialized && mySingleton<MyConfigManager>.Instance.BaseConfigCompleted && mySingleton<MyNetManager>.Instance.isLogin)
		{
			Initialize();
		}
	}

	private void LoadConfigs()
	{
		// Configs can be read only after base configs have loaded; until then every getter tries
		// again here.
		if (_configLoaded || !mySingleton<MyConfigManager>.Instance.BaseConfigCompleted)
		{
			return;
		}
		_configLoaded = true;
		TutorialConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<TutorialConfigCollection>(CONFIG_COLLECTION);
		if (collection == null)
		{
			return;
		}
		if (collection.TutorialConfigList != null)
		{
			foreach (TutorialConfig config in collection.TutorialConfigList)
			{
				// A duplicate id overwrites the map entry but appears twice in the list.
				_tutorials[config.id] = config;
				_tutorialList.Add(config);
			}
		}
		if (collection.TutorialTriggerConfigList != null)
		{
			foreach (TutorialTriggerConfig config in collection.TutorialTriggerConfigList)
			{
				_triggerConfigs[config.id] = config;
			}
		}
		if (collection.StoryTalkConfigList != null)
		{
			foreach (StoryTalkConfig config in collection.StoryTalkConfigList)
			{
				_storyTalks[config.id] = config;
			}
		}
	}

	/// <summary>
	/// 服务器保存的客户端值到了：引导进度
	/// </summary>
	public void SetClientValues(List<proto.p_client_value> values)
	{
		LoadConfigs();
		// Set here too, so EnsureInitialized sends no second request after the values have
		// arrived.
		_initialized = true;
		// Progress is replaced, not merged.
		_finishedTutorials.Clear();
		_finishedTriggers.Clear();
		if (values != null)
		{
			foreach (proto.p_client_value value in values)
			{
				switch (value.key)
				{
					case CLIENT_KEY_TUTORIALS:
						ParseIds(value.value, _finishedTutorials);
						break;
					case CLIENT_KEY_TRIGGERS:
						ParseIds(value.value, _finishedTriggers);
						break;
				}
			}
		}
		_progressLoaded = true;

		// Resuming runs before the pending events, and SendEvent ignores events while a tutorial
		// is current, so an unfinished chain comes first.
		ResumeTutorial();

		TutorialEvent[] events = _pendingEvents.ToArray();
		_pendingEvents.Clear();
		foreach (TutorialEvent e in events)
		{
			SendEvent(e.Type, e.Params);
		}
	}

	private static void ParseIds(string text, HashSet<int> ids)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		foreach (string item in text.Split(','))
		{
			int id;
			// Pieces that are not integers, such as the empty one in 1,,2, are skipped.
			if (int.TryParse(item.Trim(), out id))
			{
				ids.Add(id);
			}
		}
	}

	private static string JoinIds(HashSet<int> ids)
	{
		List<int> list = new List<int>(ids);
		// Sorted to keep the string stable: {12,3} is saved as 3,12.
		list.Sort();
		return string.Join(",", list.ConvertAll(id => id.ToString()).ToArray());
	}

	private void SaveTutorials()
	{
		mySingleton<MyNetManager>.Instance.playerController.SetClientValue(CLIENT_KEY_TUTORIALS, JoinIds(_finishedTutorials));
	}

	private void SaveTriggers()
	{
		mySingleton<MyNetManager>.Instance.playerController.SetClientValue(CLIENT_KEY_TRIGGERS, JoinIds(_finishedTriggers));
	}

	/// <summary>
	/// 上次没有做完的引导链：接着做
	/// </summary>
	private void ResumeTutorial()
	{
		if (_current != null)
		{
			return;
		}
		foreach (TutorialConfig config in _tutorialList)
		{
			TutorialConfig next;
			// Finds a finished tutorial whose next is unfinished and starts that next. Its event
			// is rebuilt from the next tutorial's own config.
			if (config.next != 0 && _finishedTutorials.Contains(config.id)
				&& _tutorials.TryGetValue(config.next, out next) && !_finishedTutorials.Contains(next.id))
			{
				StartTutorial(next, new TutorialEvent(next.event_type, next.event_param));
				return;
			}
		}
	}
	#endregion

	#region configs
	public TutorialTriggerConfig GetTutorialTriggerConfig(int id)
	{
		LoadConfigs();
		TutorialTriggerConfig config;
		if (!_triggerConfigs.TryGetValue(id, out config))
		{
			// A missing id is logged and null is returned; callers skip null.
			Debug.LogError("MyTutorialManager: no trigger config " + id);
		}
		return config;
	}

	public StoryTalkConfig GetStoryTalkConfig(int id)
	{
		LoadConfigs();
		StoryTalkConfig config;
		if (!_storyTalks.TryGetValue(id, out config))
		{
			Debug.LogError("MyTutorialManager: no story talk " + id);
		}
		return config;
	}
	#endregion

	#region state
	public bool IsFinishedTrigger(int id)
	{
		return _finishedTriggers.Contains(id);
	}

	/// <summary>
	/// 是否正在显示引导的一步
	/// </summary>
	public bool IsTriggering()
	{
		return _trigger != null;
	}

	/// <summary>
	/// 是否有引导在进行
	/// </summary>
	public bool IsTutoring()
	{
		return _current != null;
	}
	#endregion

	#region events
	public void SendEvent(TutorialEventType type)
	{
		SendEvent(type, 0);
	}

	/// <summary>
	/// 事件：开始第一个与之相符的未完成引导（已有引导在进行时不开始）
	/// </summary>
	public void SendEvent(TutorialEventType type, int param)
	{
		EnsureInitialized();
		if (!_progressLoaded)
		{
			// While waiting, a repeated (type, param) pair is dropped.
			foreach (TutorialEvent pending in _pendingEvents)
			{
				if (pending.Type == type && pending.Params == param)
				{
					return;
				}
			}
			_pendingEvents.Add(new TutorialEvent(type, param));
			return;
		}
		// One tutorial at a time: events that arrive during a tutorial are thrown away, not
		// queued.
		if (_current != null || type == TutorialEventType.None)
		{
			return;
		}
		foreach (TutorialConfig config in _tutorialList)
		{
			// An event_param of 0 matches any param. The first unfinished match in config order
			// starts.
			if (config.event_type == type && (config.event_param == 0 || config.event_param == param)
				&& !_finishedTutorials.Contains(config.id))
			{
				StartTutorial(config, new TutorialEvent(type, param));
				return;
			}
		}
	}

	private void StartTutorial(TutorialConfig config, TutorialEvent e)
	{
		// Any leftover triggers are disposed first; the refresh on the next frame activates the
		// screen.
		ClearTriggers();
		_current = config;
		_event = e;
		_activated = false;
		DelayRefresh(1);
	}
	#endregion

	#region activators
	public void RegisterTutorialUI(ITutorialActivator activator)
	{
		EnsureInitialized();
		_activators[activator.ActivatorID] = activator;
		// When the screen the current tutorial waits on opens, activation is scheduled for the
		// next frame.
		if (_current != null && !_activated && _current.activator == activator.ActivatorID)
		{
			DelayRefresh(1);
		}
	}

	/// <summary>
	/// 界面关闭：它的未完成的触发器作废，再注册时重新创建
	/// </summary>
	public void UnregisterTutorialUI(ITutorialActivator activator)
	{
		ITutorialActivator registered;
		// Ignored when this instance has since been replaced by a newer registration under the
		// same id.
		if (!_activators.TryGetValue(activator.ActivatorID, out registered) || registered != activator)
		{
			return;
		}
		_activators.Remove(activator.ActivatorID);
		// Only when this screen had built triggers that are still pending. Resetting _activated
		// lets a new registration build them again.
		if (_current != null && _current.activator == activator.ActivatorID && _activated
			&& (_trigger != null || _triggers.Count > 0))
		{
			ClearTriggers();
			_activated = false;
			activator.DeactiveTutorialUI();
		}
	}

	private void ActivateTutorial()
	{
		TutorialConfig config = _current;
		// A tutorial without a screen builds its story triggers directly.
		if (config.activator == TutorialActivatorID.None)
		{
			_activated = true;
			CreateStoryTriggers(config);
			return;
		}

		ITutorialActivator activator;
		if (!_activators.TryGetValue(config.activator, out activator))
		{
			// The screen is not open yet; the tutorial stays inactive until RegisterTutorialUI
			// schedules a refresh.
			return;
		}
		bool activated;
		try
		{
			activated = activator.ActiveTutorialUI(config, _event);
		}
		catch (Exception e)
		{
			Debug.LogError("MyTutorialManager: tutorial " + config.id + " on " + config.activator + " failed: " + e);
			activated = false;
		}
		// ActiveTutorialUI may have ended or changed the tutorial, and then this result is stale.
		if (_current != config)
		{
			return;
		}
		if (activated)
		{
			_activated = true;
		}
		else
		{
			// On refusal, any triggers the screen registered are discarded and _activated stays
			// false, so a later refresh tries again.
			ClearTriggers();
		}
	}

	/// <summary>
	/// 不需要界面的引导：剧情对话
	/// </summary>
	private void CreateStoryTriggers(TutorialConfig config)
	{
		if (config.items == null)
		{
			return;
		}
		foreach (int id in config.items)
		{
			TutorialTriggerConfig triggerConfig = GetTutorialTriggerConfig(id);
			// Finished steps are skipped, so a resumed tutorial shows only what remains.
			if (triggerConfig == null || _finishedTriggers.Contains(id))
			{
				continue;
			}
			if (triggerConfig.type != TutorialTriggerType.Story)
			{
				Debug.LogError("MyTutorialManager: trigger " + id + " of tutorial " + config.id + " needs a screen");
				continue;
			}
			StoryTalkConfig talk = GetStoryTalkConfig(triggerConfig.param);
			if (talk == null)
			{
				continue;
			}
			TutorialTrigger_Story trigger = CreateTrigger<TutorialTrigger_Story>(TutorialTriggerType.Story);
			trigger.TriggerConfig = triggerConfig;
			trigger.SetTalk(talk);
			trigger.SetEvent(_event);
			RegisterTrigger(trigger);
		}
	}
	#endregion

	#region triggers
	public T CreateTrigger<T>(TutorialTriggerType type) where T : class, ITutorialTrigger, new()
	{
		T trigger = new T();
		bool matched;
		// Checks T against the requested type. A mismatch is only logged; the trigger is still
		// returned.
		switch (type)
		{
			case TutorialTriggerType.UI:
				matched = trigger is TutorialTrigger_UI;
				break;
			case TutorialTriggerType.Building:
				matched = trigger is TutorialTrigger_Building;
				break;
			case TutorialTriggerType.Story:
				matched = trigger is TutorialTrigger_Story;
				break;
			default:
				matched = false;
				break;
		}
		if (!matched)
		{
			Debug.LogError("MyTutorialManager: " + typeof(T).Name + " is not a " + type + " trigger");
		}
		return trigger;
	}

	/// <summary>
	/// 加入当前引导的下一步（已完成的不再加入）
	/// </summary>
	public void RegisterTrigger(ITutorialTrigger trigger)
	{
		if (trigger == null)
		{
			return;
		}
		// Rejected: no current tutorial, no config, already finished, or already held. A rejected
		// trigger is disposed unless the manager already holds it.
		if (_current == null || trigger.TriggerConfig == null || _finishedTriggers.Contains(trigger.TriggerConfig.id)
			|| _trigger == trigger || _triggers.Contains(trigger))
		{
			if (trigger.TriggerConfig == null)
			{
				Debug.LogError("MyTutorialManager: trigger without config");
			}
			if (_trigger != trigger && !_triggers.Contains(trigger))
			{
				trigger.Dispose();
			}
			return;
		}
		_triggers.Add(trigger);
	}

	private void ActivateTrigger(ITutorialTrigger trigger)
	{
		// Removed from the queue first, so _triggers holds only steps still waiting.
		_triggers.Remove(trigger);
		_trigger = trigger;
		try
		{
			trigger.ActiveTrigger();
			// ActiveTrigger may finish or replace this step; displays go up only if it is still
			// current.
			if (_trigger != trigger)
			{
				return;
			}
			ApplyDisplays(trigger);
		}
		catch (Exception e)
		{
			Debug.LogError("MyTutorialManager: trigger " + trigger.TriggerConfig.id + " failed: " + e);
			// A failing step counts as finished, so the tutorial moves on.
			FinishTrigger(trigger);
		}
	}

	private void ApplyDisplays(ITutorialTrigger trigger)
	{
		if (trigger is TutorialTrigger_Story)
		{
			TutorialDisplayBase story = GetDisplay(TutorialDisplayType.ui_Story);
			if (story == null)
			{
				// Without the story display the step cannot be shown, so it is finished.
				FinishTrigger(trigger);
				return;
			}
			trigger.ApplyDisplay(story);
			// Story steps advance on any press, through OnAnyPress.
			ListenPress(true);
			return;
		}

		// Building triggers use the scene hand and the rest use the UI hand. A bubble is added
		// only when the config has bubble text.
		TutorialDisplayBase hand = GetDisplay(trigger is TutorialTrigger_Building ? TutorialDisplayType.ui_SceneHand : TutorialDisplayType.ui_Hand);
		if (hand != null)
		{
			trigger.ApplyDisplay(hand);
		}
		// Applying the hand may itself finish the trigger.
		if (_trigger != trigger)
		{
			return;
		}
		if (!string.IsNullOrEmpty(trigger.TriggerConfig.bubble))
		{
			TutorialDisplayBase bubble = GetDisplay(TutorialDisplayType.ui_Bubble);
			if (bubble != null)
			{
				trigger.ApplyDisplay(bubble);
			}
		}
	}

	/// <summary>
	/// 玩家的操作：完成当前一步时执行它，再显示下一步
	/// </summary>
	public void SendAction(TutorialActionType action)
	{
		ITutorialTrigger trigger = _trigger;
		if (trigger == null || !trigger.Valid(action))
		{
			return;
		}
		// Detached and marked before Execute, so anything Execute calls sees no current trigger
		// and this step finished.
		DetachTrigger(trigger);
		MarkFinished(trigger);
		// An Execute failure is only logged; the step stays finished and is still disposed.
		try
		{
			trigger.Execute();
		}
		catch (Exception e)
		{
			Debug.LogError("MyTutorialManager: execute trigger " + trigger.TriggerConfig.id + " failed: " + e);
		}
		trigger.DeactiveTrigger();
		trigger.Dispose();
		AfterTrigger();
	}

	/// <summary>
	/// 这一步算完成（不执行）
	/// </summary>
	public void FinishTrigger(ITutorialTrigger trigger)
	{
		if (trigger == null)
		{
			return;
		}
		// Only a trigger the manager held is deactivated and disposed; any other is just marked
		// finished.
		bool registered = _trigger == trigger || _triggers.Contains(trigger);
		DetachTrigger(trigger);
		MarkFinished(trigger);
		if (registered)
		{
			trigger.DeactiveTrigger();
			trigger.Dispose();
		}
		AfterTrigger();
	}

	private void MarkFinished(ITutorialTrigger trigger)
	{
		// Saved only when the id is new.
		if (trigger.TriggerConfig != null && _finishedTriggers.Add(trigger.TriggerConfig.id))
		{
			SaveTriggers();
		}
	}

	private void DetachTrigger(ITutorialTrigger trigger)
	{
		_triggers.Remove(trigger);
		if (_trigger == trigger)
		{
			_trigger = null;
			ListenPress(false);
			HideDisplays();
		}
	}

	/// <summary>
	/// 一步完成后：没有下一步时引导结束，否则下一帧显示下一步
	/// </summary>
	private void AfterTrigger()
	{
		// Ending needs _activated. Before the screen has built triggers, empty queues only
		// schedule a refresh.
		if (_current != null && _activated && _trigger == null && _triggers.Count == 0)
		{
			FinishTutorial();
		}
		else
		{
			DelayRefresh(1);
		}
	}

	/// <summary>
	/// 去掉当前引导的所有未完成的触发器
	/// </summary>
	private void ClearTriggers()
	{
		// Copied and cleared before the callbacks, so DeactiveTrigger or Dispose calling back into
		// the manager finds nothing pending.
		List<ITutorialTrigger> triggers = new List<ITutorialTrigger>();
		if (_trigger != null)
		{
			triggers.Add(_trigger);
		}
		triggers.AddRange(_triggers);
		_trigger = null;
		_triggers.Clear();
		ListenPress(false);
		HideDisplays();
		foreach (ITutorialTrigger trigger in triggers)
		{
			trigger.DeactiveTrigger();
			trigger.Dispose();
		}
	}

	/// <summary>
	/// 当前引导结束（已完成），接着开始它的next
	/// </summary>
	public void FinishTutorial()
	{
		TutorialConfig done = _current;
		if (done == null)
		{
			return;
		}
		TutorialEvent e = _event;
		ClearTriggers();
		_current = null;
		_event = null;
		_activated = false;

		ITutorialActivator activator;
		// The screen is told to deactivate only if it is still registered.
		if (done.activator != TutorialActivatorID.None && _activators.TryGetValue(done.activator, out activator))
		{
			activator.DeactiveTutorialUI();
		}

		if (_finishedTutorials.Add(done.id))
		{
			SaveTutorials();
		}

		TutorialConfig next;
		// The chain goes on with the same event that started the tutorial that just finished.
		if (done.next != 0 && _tutorials.TryGetValue(done.next, out next) && !_finishedTutorials.Contains(next.id))
		{
			StartTutorial(next, e);
		}
	}

	/// <summary>
	/// 让引导在下一帧重新检查：显示下一步，或让界面再创建触发器
	/// </summary>
	public void CheckTutorials()
	{
		DelayRefresh(1);
	}
	#endregion

	#region update
	/// <summary>
	/// frames帧后重新检查（已有更早的检查时不推迟）
	/// </summary>
	public void DelayRefresh(int frames)
	{
		if (frames < 1)
		{
			frames = 1;
		}
		// Keeps the earliest pending refresh. With 3 frames pending, DelayRefresh(5) changes
		// nothing and DelayRefresh(1) moves it to 1.
		if (_refreshDelay == 0 || frames < _refreshDelay)
		{
			_refreshDelay = frames;
		}
	}

	private void OnUpdate(params object[] args)
	{
		// With a delay of 1, the next OnUpdate brings it to 0 and runs Refresh.
		if (_refreshDelay > 0)
		{
			_refreshDelay--;
			if (_refreshDelay == 0)
			{
				Refresh();
			}
		}
		ITutorialTrigger trigger = _trigger;
		if (trigger != null)
		{
			try
			{
				trigger.UpdateTrigger();
			}
			catch (Exception e)
			{
				Debug.LogError("MyTutorialManager: update trigger failed: " + e);
				// A failing update finishes the step.
				FinishTrigger(trigger);
			}
		}
		if (_trigger == null)
		{
			// 一步完成后触发器可能又显示了手指
			HideDisplays();
		}
	}

	private void Refresh()
	{
		if (_current == null)
		{
			HideDisplays();
			return;
		}
		if (_trigger != null)
		{
			return;
		}
		// Activation stops here if the screen declined, ended the tutorial, or started a trigger
		// itself.
		if (!_activated)
		{
			ActivateTutorial();
			if (!_activated || _current == null || _trigger != null)
			{
				return;
			}
		}
		// Steps are shown in the order they were registered.
		if (_triggers.Count > 0)
		{
			ActivateTrigger(_triggers[0]);
		}
		else
		{
			// Activated with no steps left, for example when all were already finished, so the
			// tutorial ends.
			FinishTutorial();
		}
	}
	#endregion

	#region displays
	private TutorialDisplayBase GetDisplay(TutorialDisplayType type)
	{
		TutorialDisplayBase display;
		// A cached display is reused; a null entry is created again by the factory.
		if (_displays.TryGetValue(type, out display) && display != null)
		{
			return display;
		}
		display = mySingleton<UIFactory>.Instance.CreateTutorialDisplay(type);
		if (display != null)
		{
			_displays[type] = display;
		}
		return display;
	}

	private void HideDisplays()
	{
		foreach (TutorialDisplayBase display in _displays.Values)
		{
			if (display != null && display.IsShow)
			{
				display.Hide();
			}
		}
	}

	/// <summary>
	/// 剧情对话时，点屏幕任何地方都是下一句
	/// </summary>
	private void ListenPress(bool listen)
	{
		// Guarded by _listeningPress, so the handler is never added or removed twice.
		if (listen == _listeningPress)
		{
			return;
		}
		_listeningPress = listen;
		if (listen)
		{
			tk2dUIManager.Instance.OnAnyPress += OnAnyPress;
		}
		else
		{
			tk2dUIManager.Instance.OnAnyPress -= OnAnyPress;
		}
	}

	private void OnAnyPress()
	{
		SendAction(TutorialActionType.ClickScreen);
	}
	#endregion
}
