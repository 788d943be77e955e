/*
 * Shows one dungeon chapter page. SetChapter pairs each map node with the chapter's states in list
 * order. It moves the arrow onto the node whose state is the next dungeon to play, and the hand
 * onto the state given earlier to SetQuery. It also fills the chests from the chapter's chest
 * dictionary. Show slides the map in and fades the title in, flagging TweenCompleted at the end;
 * Remove reverses this and then destroys the object through the factory.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;

public class UIDungeonChapter : MonoBehaviour
{
	tk2dSpriteCollectionData _spriteCollection;
	DungeonState _queryState;

	public int Key;

	public tk2dSprite Title;
	public UIDungeonChapter_Map Map;
	float ScrollTime = 0.1f;

	public tk2dSpriteCollectionData SpriteCollection
	{
		get
		{
			// Cached from the first map node, which must be a bone or key node; while the result
			// is still null, each get tries again.
			if (_spriteCollection == null && this.Map.Nodes.Count > 0)
			{
				var item = this.Map.Nodes[0];

				if (item.NodeType == UIDungeonChapterNodeType.Bone)
				{
					_spriteCollection = (item as UIDungeonChapterNode_Bone).SpriteCollection;
				}
				else if (item.NodeType == UIDungeonChapterNodeType.Key)
				{
					_spriteCollection = (item as UIDungeonChapterNode_Key).SpriteCollection;
				}
			}


			return _spriteCollection;
		}
	}

	public LinkedListNode<DungeonChapter> Chapter
	{
		get
		{
			return _chapter;
		}
	}

	public void SetQuery(DungeonState queryState)
	{
		_queryState = queryState;
	}


	public void SetChapter (LinkedListNode<DungeonChapter> chapter)
	{
		_chapter = chapter;
		// Nodes are filled only when the chapter has exactly one state per map node, which also
		// keeps cur from running out during the walk.
		if (_chapter.Value.Count == this.Map.Nodes.Count)
		{
			//正常的关卡
			var current = mySingleton<MyDungeonManager>.Instance.GetDungeonNext(_chapter.Value.Type);

			var itr = Map.Nodes.GetEnumerator();
			var cur = _chapter.Value.First;

			bool foundArrow = false;
			bool foundHand = false;
			while (itr.MoveNext())
			{
				itr.Current.SetNodeData(cur);

				//找到完成此关后，下一要打的关卡,箭头跟随他位置改变
				if (current == cur && Map.Arrow != null)
				{
					foundArrow = true;
					Map.Arrow.SetActive(true);
					// Parenting to the node makes the arrow follow it; it sits 40 units above bone
					// nodes and 60 above key nodes.
					Map.Arrow.transform.parent = itr.Current.transform;
					switch (itr.Current.NodeType)
					{
						case UIDungeonChapterNodeType.Bone:
							Map.Arrow.transform.localPosition = new Vector3(0, 40, 0);
							break;
						case UIDungeonChapterNodeType.Key:
							Map.Arrow.transform.localPosition = new Vector3(0, 60, 0);
							break;
						default:
							break;
					}
				}

				if (cur.Value == _queryState && Map.Hand != null)
				{
					foundHand = true;
					Map.Hand.gameObject.SetActive(true);
					Map.Hand.transform.parent = itr.Current.transform;
					Map.Hand.transform.localPosition = Vector3.zero;
				}

				cur = cur.Next;
			}

			// A marker that matched no node is hidden so it doesn't stay where an earlier call
			// placed it.
			if (Map.Arrow != null && !foundArrow)
			{
				Map.Arrow.SetActive(false);
			}

			if (Map.Hand != null && !foundHand)
			{
				Map.Hand.gameObject.SetActive(false);
			}

			foreach (var item in this.Map.Chests)
			{
				if (_chapter.Value.ChestStates.ContainsKey(item.ID))
				{
					item.SetNodeData(_chapter.Value.ChestStates[item.ID]);
				}
				else
				{
					item.SetNodeData(null);
				}
			}


			itr.Dispose();
		}
		else
		{
			//模板
		}
	}
	
	public void Show (Vector3 start)
	{
		// Cleared here and set in OnShowComplete when the map tween ends; the Kill calls first
		// stop earlier tweens on the same targets.
		_TweenCompleted = false;

		Map.transform.localPosition = start;
		Title.color = new Color(1, 1, 1, 0);

		HOTween.Kill(Map.transform);
		HOTween.Kill(Title);

		HOTween.To(Map.transform, ScrollTime, new TweenParms()
			.Prop("localPosition", Vector3.zero)
			.Ease(EaseType.Linear)
			.OnComplete(OnShowComplete)
			);

		HOTween.To(Title, ScrollTime, new TweenParms()
			.Prop("color", new Color(1, 1, 1, 1))
			);
	}

	public void Show()
	{
		HOTween.Kill(Map.transform);
		HOTween.Kill(Title);


		Map.transform.localPosition = Vector3.zero;
		Title.color = Color.white;
		
		OnShowComplete();
	}
	bool _TweenCompleted = false;
	void OnShowComplete ()
	{
		_TweenCompleted = true;
	}
	
	public bool TweenCompleted
	{
		get { return _TweenCompleted; }
	}

	public void RemoveFromView()
	{
		this.Dispose();
		UIFactory.Instance.DestroyStageChapter(this.gameObject);
	}

	public void Remove (Vector3 end)
	{
		HOTween.Kill(Map.transform);
		HOTween.Kill(Title);
		

		HOTween.To(Map.transform, ScrollTime, new TweenParms()
			.Prop("localPosition", end)
			.Ease(EaseType.Linear)
			.OnComplete(RemoveFromView)
			);

		HOTween.To(Title, ScrollTime, new TweenParms()
			.Prop("color", new Color(1, 1, 1, 0))
			);


		
	}

	protected void Dispose()
	{
	}

	LinkedListNode<DungeonChapter> _chapter = null;
}
