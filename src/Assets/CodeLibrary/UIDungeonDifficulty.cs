/*
 * A popup for choosing a chapter's difficulty. It slides down from 600 units above when shown and
 * back up when closed, and the close button and both side masks close it. Once it is activated
 * with a chapter set, it lists up to one grid row of the chapter's states, shows the attempts left
 * and runs a cooldown counter from the most recently finished state.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween;

//副本难度选择
public class UIDungeonDifficulty : UIPopBase
{
	public GridLayout Content;
	public tk2dUIItem ButtonClose;
	public tk2dUIItem LeftMask;
	public tk2dUIItem RightMask;
	public TextMesh Desc;
	public TextMesh Title;
	public UITimerCounter Counter;
	protected override void _Awake ()
	{
		ButtonClose.OnClick += this.Close;
		LeftMask.OnClick += this.Close;
		RightMask.OnClick += this.Close;
		Title.text = mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_difficulity_title"/*"选择难度章节"*/);
		Counter.Format = mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_coolingdown" /*"剩余时间 {0}"*/); 
	}

	protected override void _SetShow ()
	{
		HOTween.Kill(this.transform);
		this.gameObject.SetActive(true);
		this.transform.localPosition = new Vector3(0, 600f, this.transform.localPosition.z);
		HOTween.To(this.transform, 0.3f, new TweenParms()
			.Prop("localPosition", new Vector3(0, 0, this.transform.localPosition.z))
			.Ease(EaseType.EaseOutBack)
			.OnComplete(_SetShowComplete)
			);
	}

	protected override void _SetClose ()
	{
		HOTween.Kill(this.transform);
		HOTween.To(this.transform, 0.1f, new TweenParms()
			.OnComplete(OnTweenComplete)
			.Prop("localPosition", new Vector3(0, 600f, this.transform.localPosition.z))
			.Ease(EaseType.EaseInBack)
			);
	}

	protected override void _OnActived ()
	{
		if (_chapter != null)
		{
			_listData.Clear();

			int count = 0;
			int max = Content.Column;
			LinkedListNode<DungeonState> item = null;
			var node = _chapter.Value.First;
			// Takes at most Content.Column states; among those with server state, item ends up as
			// the one with the latest last_finish_time, and a tie keeps the earlier one.
			for (; count < max && node != null; count++, node = node.Next)
			{
				_listData.Add(node.Value);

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
			node = _chapter.Value.First;

			Content.SetData(_listData);
			Content.ScrollableArea.Value = 0;

			// Attempts left are the first state's configured times minus the times recorded on the
			// latest finished state; for example, 5 configured and 2 recorded gives 3 left.
			int leftTime = node.Value.dungeonConfig.times;
			int coldTime = 0;
			if (item != null && item.Value.dungeonState != null)
			{
				{
					leftTime -= item.Value.dungeonState.times;
					// Cooldown ends at last_finish_time plus cd; for example, finished at 1000
					// with cd 600 and server time 1300 gives 300, which starts the counter, while
					// zero or less hides it.
					coldTime = item.Value.dungeonState.last_finish_time + item.Value.dungeonConfig.cd - ServerTime.Time;
				}
			}
			else
			{
			}
            
            this.Desc.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonentry_timesleft"), leftTime, _chapter.Value.First.Value.dungeonConfig.times);
            
			if (coldTime > 0)
			{
				this.Counter.gameObject.SetActive(true);
				this.Counter.StartCountDown(coldTime, 0);
			}
			else
			{
				this.Counter.Stop();
				this.Counter.gameObject.SetActive(false);
			}
        }
	}

	public void SetChapter (LinkedListNode<DungeonChapter> chapter)
	{
		_chapter = chapter;
	}

	readonly List<IGridDataHolder> _listData = new List<IGridDataHolder>();
	LinkedListNode<DungeonChapter> _chapter;
}
