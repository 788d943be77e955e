/*
 * Points the scene hand at a building's tk2dUIItem and keeps it there, reprojecting the target on
 * every update because the building moves. The trigger caches the item's BoxCollider on activation
 * and receives the hand and bubble displays through ApplyDisplay. SetHand repositions and shows
 * them on each UpdateTrigger, and Execute completes the step by simulating a click on the item.
 * Any exception ends the trigger through FinishTrigger.
 */
using System;
using UnityEngine;

/// <summary>
/// 主城建筑的引导：主城手指跟着建筑（地球在转），点手指即点建筑
/// </summary>
public class TutorialTrigger_Building : ITutorialTrigger
{
	public TutorialTriggerConfig TriggerConfig { get; set; }

	private TutorialSceneHand _hand;
	private TutorialBubble _bubble;

	private BoxCollider _collider;

	public tk2dUIItem UIItem { get; set; }

	private bool _directionSetted;

	public void ActiveTrigger()
	{
		try
		{
			// A missing UIItem throws here and the catch finishes the trigger at once; a collider
			// that is not a BoxCollider just leaves _collider null.
			_collider = UIItem.collider as BoxCollider;
		}
		catch (Exception e)
		{
			myDebug.Log(e.Message, "None");
			mySingleton<MyTutorialManager>.Instance.FinishTrigger(this);
		}
	}

	public void DeactiveTrigger()
	{
	}

	public void Dispose()
	{
		// Disposing the step makes the manager run CheckTutorials again.
		mySingleton<MyTutorialManager>.Instance.CheckTutorials();
	}

	private void SetHand()
	{
		try
		{
			// While the item is hidden, the hand and bubble are neither moved nor shown.
			if (!UIItem.gameObject.activeInHierarchy)
			{
				return;
			}

			if (_hand != null)
			{
				// Without a BoxCollider, the hand targets the item's own transform with a zero
				// size.
				Transform target = _collider != null ? _collider.transform : UIItem.transform;
				Vector3 size = _collider != null ? _collider.size : Vector3.zero;
				Camera camera = Camera.main;
				if (camera != null)
				{
					// With a main camera, the building's world position is projected to screen
					// space; otherwise the world position is passed directly.
					_hand.SetPositionFromScreenPos(camera.WorldToScreenPoint(target.position), size, target.rotation);
				}
				else
				{
					_hand.SetPosition(target.position, size, target.rotation);
				}

				if (!_hand.IsShow)
				{
					_hand.Show();
				}
			}

			if (_bubble != null)
			{
				if (!_bubble.IsShow)
				{
					_bubble.Show();
				}
				// The bubble side is chosen once, from the hand's first placement: a hand at local
				// x 50 gives Left, and one at x -200 gives Right.
				if (!_directionSetted && _hand != null)
				{
					_directionSetted = true;
					_bubble.SetDirection(_hand.Container.transform.localPosition.x > -100 ? TutorialBubble.Direction.Left : TutorialBubble.Direction.Right);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
			mySingleton<MyTutorialManager>.Instance.FinishTrigger(this);
		}
	}

	public void ApplyDisplay(TutorialDisplayBase display)
	{
		if (display.DisplayType == TutorialDisplayType.ui_SceneHand)
		{
			_hand = display as TutorialSceneHand;
			// A non-zero lock_screen makes the hand block the screen. The hand starts hidden, and
			// SetHand shows it only while the item is active.
			_hand.SetBlockScreen(TriggerConfig.lock_screen != 0);
			_hand.Hide();
		}
		else if (display.DisplayType == TutorialDisplayType.ui_Bubble)
		{
			_bubble = display as TutorialBubble;
			_bubble.SetContent(TriggerConfig.bubble);
		}
		SetHand();
	}

	public void UpdateTrigger()
	{
		SetHand();
	}

	public void Execute()
	{
		UIItem.SimulateClick();
	}

	public bool Valid(TutorialActionType action)
	{
		// Only ClickUIItem completes this step; ClickScreen does not.
		return action == TutorialActionType.ClickUIItem;
	}
}
