/*
 * A bone-type map node: it sets its type on awake and switches its Body sprite to the locked,
 * current or passed sprite name for each state, doing nothing when Body is unset.
 */
using UnityEngine;

//关卡节点-骨头
public class UIDungeonChapterNode_Bone : UIDungeonChapterNode_Base
{
	public tk2dSpriteCollectionData SpriteCollection;
	public tk2dSprite Body;

	public string Body_Locked;
	public string Body_Current;
	public string Body_Passed;

	protected override void _Awake()
	{
		base._Awake();

		NodeType = UIDungeonChapterNodeType.Bone;
	}

	protected override void SetCurrent()
	{
		//current说明前面关卡肯定已完成
		if (Body != null)
		{
			Body.SetSprite(Body_Current);
		}
	}

	protected override void SetLocked()
	{
		if (Body != null)
		{
			Body.SetSprite(Body_Locked);
		}
	}

	protected override void SetPassed()
	{
		if (Body != null)
		{
			Body.SetSprite(Body_Passed);
		}
	}
}
