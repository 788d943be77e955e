/*
 * Tutorial speech bubble that slides in from the left and back out, faces left or right, and wraps
 * its text.
 */
using System;
using System.Text.RegularExpressions;
using Holoville.HOTween;
using UnityEngine;

public class TutorialBubble : TutorialDisplayBase
{
	public enum Direction
	{
		Left = 0,
		Right
    }
	
	public tk2dCameraAnchor Anchor;
	public GameObject Container;
	public TextMesh Content;

	protected override void _Awake()
	{
		gameObject.SetActive(false);
	}

	protected override void _SetShow()
	{
		// The anchor camera is looked up only on the first show.
		if (Anchor.AnchorCamera == null)
		{
			Anchor.AnchorCamera = tk2dUIManager.Instance.GetUICameraForControl(Anchor.gameObject);
		}
		
		gameObject.SetActive(true);

		// Kills any tween still running. Otherwise an earlier hide's OnComplete could deactivate
		// the bubble just after it was shown.
		HOTween.Kill(Container.transform);

		var saved = Container.transform.localPosition;
		saved.x = -500;
		Container.transform.localPosition = saved;
		// The container starts at x = -500 and animates to the origin in 0.3 s, so y and z also
		// end at zero.
		HOTween.To(Container.transform, 0.3f, new TweenParms().Prop("localPosition", Vector3.zero));
	}

	protected override void _SetHide()
	{
		HOTween.Kill(Container.transform);
		var saved = Container.transform.localPosition;
		saved.x = -500;
		// Keeps the current y and z, slides back to x = -500 and deactivates only when the slide
		// finishes.
		HOTween.To(Container.transform, 0.3f, new TweenParms().Prop("localPosition", saved).OnComplete(()=>{
			gameObject.SetActive(false);
		}));
	}

	protected override void _OnDisable()
	{
		HOTween.Kill(Container.transform);
	}

	protected override void _OnDestroy()
	{
	}

	public void SetDirection(Direction direction)
	{
		switch (direction)
		{
			case Direction.Left:
				Anchor.AnchorPoint = tk2dBaseSprite.Anchor.MiddleLeft;
				Anchor.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
				Content.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
				break;
			case Direction.Right:
				Anchor.AnchorPoint = tk2dBaseSprite.Anchor.MiddleRight;
				// Right-facing mirrors the anchor by turning it 180° about Y. The text gets the
				// same 180° turn.
				Anchor.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
				Content.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
				break;
		}
	}

    public void SetContent(string content)
    {
        // Unescape turns escaped sequences in the source string into real characters before the
        // text is split on newlines and wrapped with a width of 20.
        Content.text = StringUtil.WarpWord(Regex.Unescape(content).Split(new char[] { '\n' }), 20);
    }
}
