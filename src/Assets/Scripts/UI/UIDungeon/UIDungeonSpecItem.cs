/*
 * Makes a dungeon chapter button that is usable only on the weekdays listed in open_week of the
 * chapter's first DungeonState. Awake looks up the chapter for ChapterID and Type, so both must be
 * set before it runs, and hooks the click. OnEnable greys the image when the chapter is closed
 * today. A click on an open day shows the difficulty screen for that chapter.
 */
using System;
using UnityEngine;

public class UIDungeonSpecItem : MonoBehaviour
{
	public DungeonType Type;
	public int ChapterID;
	public tk2dUIItem UIItem;
	public tk2dSprite Image;
	
	private System.Collections.Generic.LinkedListNode<DungeonChapter> _dungeonChapter;
	
	void Awake ()
	{
		_dungeonChapter = mySingleton<MyDungeonManager>.Instance.GetChapter(ChapterID, Type);
		UIItem.OnClick += OnItemClick;
	}
		
	void OnEnable()
	{
		DungeonState state = null;
		if (_dungeonChapter != null && (state = _dungeonChapter.Value.First.Value) != null)
		{
			DateTime datetime = GameUtility.GetDateTime(ServerTime.Time);
			int week = (int)datetime.DayOfWeek;
			// DayOfWeek gives Sunday as 0. It is mapped to 7 so days run from 1 for Monday to 7
			// for Sunday, the numbering that open_week is matched against.
			if (week == 0) 
			{
				week = 7;
			}
			SetAvailable(Array.IndexOf(state.dungeonConfig.open_week, week) >= 0);
		}
		else
		{
			SetAvailable(false);
		}
	}
	
	private void SetAvailable(bool value)
	{
		if (value)
		{
			Image.renderer.material.SetFloat("_Sat", 1f);
			Image.renderer.material.SetFloat("_Val", 1f);
		}
		else
		{
			Image.renderer.material.SetFloat("_Sat", 0f);
			Image.renderer.material.SetFloat("_Val", 0.6f);
		}
	}
	
	private void OnItemClick()
	{
		DungeonState state = null;
		if (_dungeonChapter != null && (state = _dungeonChapter.Value.First.Value) != null)
		{
			DateTime datetime = GameUtility.GetDateTime(ServerTime.Time);
			int week = (int)datetime.DayOfWeek;
			if (week == 0) 
			{
				week = 7;
			}
			if (Array.IndexOf(state.dungeonConfig.open_week, week) >= 0)
			{
				UIDungeonDifficulty difficulty = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_DungeonDifficulty) as UIDungeonDifficulty;
				difficulty.SetChapter(_dungeonChapter);
			}
		}
	}
}
