/*
 * A key-type dungeon node that draws locked or unlocked body art, a halo for the current and
 * passed states, and mini stars showing the stars earned. The halo's alpha pulses every frame
 * while it is visible.
 */
using System.Collections.Generic;
using UnityEngine;

//关卡节点-钥匙
public class UIDungeonChapterNode_Key : UIDungeonChapterNode_Base
{
	public tk2dSpriteCollectionData SpriteCollection;
	public tk2dSprite Body;
	public tk2dSprite Halo;

	public string Body_Locked;
	public string Body_Unlocked;

	public string Halo_Current;
	public string Halo_Passed;

	UIDungenMiniStars _stars;

	protected override void _Awake()
	{
		base._Awake();

		NodeType = UIDungeonChapterNodeType.Key;
		// The stars are created once and placed at the node's center as its child.
		_stars = UIFactory.Instance.CreateDungeonMiniStars(UIDungeonMiniStarType.Normal);
		_stars.transform.parent = this.transform;
		_stars.transform.localPosition = Vector3.zero;
	}

	protected override void DoSetNodeData(LinkedListNode<DungeonState> data)
	{
		// The stars show only once the dungeon has server state.
		if (data.Value.dungeonState != null)
		{
			_stars.SetStars(data.Value.dungeonState.star);
			_stars.gameObject.SetActive(true);
		}
		else
		{
			_stars.gameObject.SetActive(false);
		}

		// The base call then picks the state, which runs the sprite overrides below.
		base.DoSetNodeData(data);
	}

	protected override void SetCurrent()
	{
		if (Body != null)
		{
			Body.SetSprite(Body_Unlocked);
		}

		if (Halo != null)
		{
			Halo.gameObject.SetActive(true);
			Halo.SetSprite(Halo_Current);
		}
	}

	protected override void SetLocked()
	{
		if (Body != null)
		{
			Body.SetSprite(Body_Locked);
		}
		if (Halo != null)
		{
			Halo.gameObject.SetActive(false);
		}
	}

	protected override void SetPassed()
	{
		if (Body != null)
		{
			Body.SetSprite(Body_Unlocked);
		}
		if (Halo != null)
		{
			Halo.gameObject.SetActive(true);
			Halo.SetSprite(Halo_Passed);
		}
	}

	Color _colorStep = new Color(0, 0, 0, 0.002f);
	void Update()
	{
		if (Halo != null && Halo.gameObject.activeInHierarchy)
		{
			Halo.color = Halo.color + _colorStep;
			// Alpha moves 0.002 per frame and the step flips sign at 1 or 0, so a full fade one
			// way takes about 500 frames.
			if (Halo.color.a >= 1 && _colorStep.a > 0 || Halo.color.a <= 0 && _colorStep.a < 0)
			{
				_colorStep.a = -_colorStep.a;
			}
		}
	}
}
