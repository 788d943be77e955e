/*
 * Base class for a dungeon node on a chapter map. It holds the node's place in the chapter's
 * linked list, derives a Locked, Current or Passed state from it, and opens the dungeon entry UI
 * when a playable node is clicked. Subclasses extend DoSetNodeData and override the SetLocked,
 * SetCurrent and SetPassed hooks to draw each state; these hooks do nothing here.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDungeonChapterNode_Base : AbstractUIBase
{
	public int Index;
	public UIDungeonChapterNodeType NodeType;

	UIDungeonChapterNodeState _state = UIDungeonChapterNodeState.Locked;
	public UIDungeonChapterNodeState State
	{
		get { return _state; }
	}

	public tk2dUIItem UIItem;

	LinkedListNode<DungeonState> _data;
	public LinkedListNode<DungeonState> Data
	{
		get { return _data; }
	}

	public void SetNodeData(LinkedListNode<DungeonState> data)
	{
		_data = data;
		DoSetNodeData(data);
	}

	protected virtual void DoSetNodeData(LinkedListNode<DungeonState> data)
	{
		//判断当前关卡状态
		var current = mySingleton<MyDungeonManager>.Instance.GetDungeonNext(data.Value.dungeonConfig.type);

		// Current is decided by comparing linked-list nodes, not values; any other node is Passed
		// if it has server state and Locked if it has none.
		if (current != null)
		{
			if (current == data)
			{
				SetState(UIDungeonChapterNodeState.Current);
			}
			else
			{
				if (data.Value.dungeonState == null)
				{
					SetState(UIDungeonChapterNodeState.Locked);
				}
				else
				{
					SetState(UIDungeonChapterNodeState.Passed);
				}
			}
		}
		else
		{
			if (data.Value.dungeonState == null)
			{
				SetState(UIDungeonChapterNodeState.Locked);
			}
			else
			{
				SetState(UIDungeonChapterNodeState.Passed);
			}
		}
	}

	public void SetState(UIDungeonChapterNodeState state)
	{
		_state = state;
		switch (_state)
		{
			case UIDungeonChapterNodeState.Locked:
				SetLocked();
				break;
			case UIDungeonChapterNodeState.Current:
				SetCurrent();
				break;
			case UIDungeonChapterNodeState.Passed:
				SetPassed();
				break;
			case UIDungeonChapterNodeState.None:
				SetPassed();
				break;
			default:
				break;
		}
	}

	protected override void _OnEnable()
	{
		if (UIItem == null)
		{
			UIItem = base.GetComponent<tk2dUIItem>();
		}

		if (UIItem != null)
		{
			// The handler is added on enable and removed on disable, so it is never attached
			// twice.
			UIItem.OnClick += OnItemClick;
			UIItem.UpdateParent();
		}
	}

	protected override void _OnDisable()
	{
		if (UIItem != null)
		{
			UIItem.OnClick -= OnItemClick;
			UIItem.RemoveParent();
		}
	}

	void OnItemClick()
	{
		// Current nodes always open; passed nodes open only when time_limit is 0 or above 1, so a
		// time_limit of exactly 1 does not open.
		if (_data != null &&
			(//当前关卡
			_state == UIDungeonChapterNodeState.Current ||
			//已通关关卡；无时限
			(_state == UIDungeonChapterNodeState.Passed && (_data.Value.dungeonConfig.time_limit == 0||_data.Value.dungeonConfig.time_limit > 1))
			)
			)
		{
			var dungeonEntry = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_DungeonEntry) as UIDungeonEntry;
			if (dungeonEntry != null)
			{
				dungeonEntry.SetDungeon(_data.Value);
			}
		}
	}

	protected virtual void SetPassed()
	{
	}

	protected virtual void SetLocked()
	{
	}


	protected virtual void SetCurrent()
	{
	}
}
