/*
 * Renders one row of the drop query grid: the dungeon's chapter number and name, an elite tag, the
 * runs left and the sprite of its node on the chapter map. A click either opens the dungeon query
 * UI at that dungeon or shows a locked hint.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class UIDropQueryItem : UIGridItem
{
	public TextMesh Name;
	public TextMesh Type;
	public TextMesh Count;
	public tk2dSprite Icon;

	public tk2dUIItem UIItem;

	DungeonState _state;
	
	void Awake ()
	{
		UIItem.OnClick += OnItemClicked;
	}

	void OnItemClicked ()
	{
		if (this.OnClick != null)
		{
			var next = mySingleton<MyDungeonManager>.Instance.GetDungeonNext(_state.dungeonConfig.type);
			// A dungeon counts as locked when it has no server state yet and is not the next
			// dungeon of its type to play.
			if (_state.dungeonState == null && (next == null || _state != next.Value))
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("drop_query_locked"));
			}
			else
			{
				var ui = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_QueryDungeons) as UIDungeons;
				ui.SetQuery(_state);
			}
		}
	}

	protected override void DoSetData (IGridDataHolder data)
	{
		_state = data as DungeonState;
		
		// Names longer than 20 characters are cut to 20 plus an ellipsis; Regex.Unescape turns
		// escape sequences in the localized pattern into real characters.
		Name.text = Regex.Unescape(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("drop_query_chapter")//"第{0}章·{1}"
											   , _state.Chapter.Value.ChapterID	, _state.dungeonConfig.name.Length>20 ? _state.dungeonConfig.name.Substring(0,20)+"..." : _state.dungeonConfig.name));
		Type.text = _state.dungeonConfig.type == DungeonType.Elite ? mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_elite"/*"英雄"*/) : string.Empty;
		if (_state.dungeonConfig.times > 0 && _state.dungeonState != null)
		{
			// Runs made since the last reset are times minus reset × limit; e.g. limit 3, times 7,
			// reset 2 gives 7 − 6 = 1 used, so the text is "2/3".
			Count.text = (_state.dungeonConfig.times - (_state.dungeonState.times - _state.dungeonState.reset * _state.dungeonConfig.times)) + "/" + _state.dungeonConfig.times;
		}
		else
		{
			Count.text = string.Empty;
		}
		

		// A chapter view is built only to read this dungeon's node sprite and is destroyed again
		// below.
		var chapter_go = UIFactory.Instance.CreateDungeonChapter(_state.Chapter.Value);
		if (chapter_go != null)
		{
			var ui_chapter = chapter_go.GetComponent<UIDungeonChapter>();
			if (ui_chapter != null)
			{
				var spriteCollection = ui_chapter.SpriteCollection;
				int count = 0;
				string sprite_name = string.Empty;
				var node = _state.Chapter.Value.First;
				// count ends as this dungeon's position in the chapter's list, which indexes the
				// map's node views in the same order.
				while(node != null) 
				{
					if (node.Value == _state)
					{
						break;
					}
					count++;
					node = node.Next;
				} 

				if (count < ui_chapter.Map.Nodes.Count)
				{
					var nodeUI = ui_chapter.Map.Nodes[count];
					if (nodeUI.NodeType == UIDungeonChapterNodeType.Key)
						sprite_name = (nodeUI as UIDungeonChapterNode_Key).Body_Unlocked;
				}

				if (spriteCollection != null && !string.IsNullOrEmpty(sprite_name))
				{
					Icon.SetSprite(spriteCollection, sprite_name);
				}
			}
		}

		UIFactory.Instance.DestroyStageChapter(chapter_go);
	}
	
}
