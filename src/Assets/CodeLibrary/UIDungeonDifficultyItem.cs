/*
 * A grid item for one difficulty level of a dungeon, showing its label, its energy cost and an
 * icon that dims when the player's level is too low. A click first checks the level. It then
 * checks the cooldown of the chapter's most recently finished dungeon, then the runs left. It
 * opens the dungeon entry UI only when all three pass; otherwise a hint names what blocks entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDungeonDifficultyItem : UIGridItem
{
	public tk2dUIItem UIItem;
	public TextMesh TextDifficulty;
	public TextMesh TextEnergyCost;
	public tk2dSprite Icon;

	DungeonState _state;
	BattleType _type;
	void Awake()
	{
		UIItem.OnClick += OnItemClick;
	}

	void OnItemClick()
	{
		if (_state != null)
		{
			// The item is redrawn from its stored state before the checks run.
			DoSetData(_state);

			if (_state.dungeonConfig.lv > mySingleton<PlayerInfo>.Instance.level)
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_level_locked")
																				 ,_state.dungeonConfig.lv));
			}
			else
			{
				LinkedListNode<DungeonState> item = null;
				var node = _state.Chapter.Value.First;
				// The scan starts at the chapter's first node, stops at the first node of another
				// chapter, and keeps the node with the latest last_finish_time.
				for (; node != null && node.Value.Chapter == _state.Chapter; node = node.Next)
				{
					if (node.Value.dungeonState != null)
					{
						if (item == null
							|| item.Value.dungeonState == null
							|| item.Value.dungeonState.last_finish_time < node.Value.dungeonState.last_finish_time)
						{
							item = node;
						}
					}
				}

				// The cooldown is over once server time reaches that dungeon's cd plus its last
				// finish time; with no finished dungeon there is no cooldown.
				if (item == null || item.Value.dungeonState == null || ServerTime.Time >= item.Value.dungeonConfig.cd + item.Value.dungeonState.last_finish_time)
				{
					// Runs left are this dungeon's limit minus the latest finished dungeon's runs;
					// e.g. limit 5 with 3 runs leaves 2.
					int leftTimes = _state.dungeonConfig.times;
					if (item != null && item.Value.dungeonState != null)
					{
						leftTimes -= item.Value.dungeonState.times;
					}
					if (leftTimes > 0)
					{
						var dungeonEntry = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_DungeonEntry) as UIDungeonEntry;
						dungeonEntry.SetDungeon(_state);
					}
					else
					{
						mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_times_locked"));
					}
				}
				else
				{
					mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_time_locked"));
				}
			}
		}
	}

	protected override void DoSetData(IGridDataHolder data)
	{
		_state = data as DungeonState;

		// Index is zero-based, so the first item is labelled 1 and uses the sprite difficulty_1.
		TextDifficulty.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_difficulity_label"), Index + 1);
		TextEnergyCost.text = _state.dungeonConfig.power.ToString();
		Icon.SetSprite("difficulty_" + (Index + 1));

		if (_state.dungeonConfig.lv <= mySingleton<PlayerInfo>.Instance.level)
		{
			Icon.color = Color.white;
		}
		else
		{
			Icon.color = new Color(0.3f, 0.3f, 0.3f);
		}

	}

	public DungeonState GetState()
	{
		return _state;
	}

	void EnterBattle(int[] heroes)
	{
		if (_state != null)
		{
			mySingleton<MyNetManager>.Instance.dungeonController.EnterDungeonRequest(_state.dungeonConfig.id, _type, heroes);
		}
	}
}
