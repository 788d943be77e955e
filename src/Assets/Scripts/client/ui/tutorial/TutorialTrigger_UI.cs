/*
 * Tutorial trigger that points at a live tk2d UI item. ActiveTrigger takes the item's BoxCollider.
 * ApplyDisplay and each UpdateTrigger then place the hand over that collider and show the hand and
 * bubble. Any exception during activation or placement finishes the trigger through the tutorial
 * manager. Execute presses the item by simulating a click.
 */
using System;
using UnityEngine;

public class TutorialTrigger_UI : ITutorialTrigger
{
	public TutorialTriggerConfig TriggerConfig { get; set; }
	
	private TutorialHand _hand;
	private TutorialBubble _bubble;

	private BoxCollider _collider;

	private tk2dUIItem _uiitem;
	public tk2dUIItem UIItem
	{
		get
		{ 
			return _uiitem; 
		}
		// The old item's handler is removed before the new one is attached, so replacing the item
		// never leaves two subscriptions.
		set
		{
			if (_uiitem != null)
			{
				_uiitem.OnClick -= OnUIItemClick;
				_uiitem = null;
			}
			_uiitem = value;
			if (_uiitem != null)
			{
				_uiitem.OnClick += OnUIItemClick;
			}
		}
	}

	void OnUIItemClick ()
	{
	}

	/// <summary>
	/// A null UIItem throws here and ends the trigger. A non-box collider yields null instead, and
	/// that null then throws inside SetHand, which is caught there.
	/// </summary>
	public void ActiveTrigger()
	{
        try
        {
            _collider = UIItem.collider as BoxCollider;
        }catch(Exception e){
            myDebug.Log(e.Message, "None");
            mySingleton<MyTutorialManager>.Instance.FinishTrigger(this);
        }
	}

	public void DeactiveTrigger()
	{
	}
	
	public void Dispose()
	{
		mySingleton<MyTutorialManager>.Instance.CheckTutorials();
    }
	
	private bool _activated = false;

	private void SetHand()
	{
        try
        {
            // Before the first full pass, an inactive item just waits. After it, with lock_screen
            // 0, waiting continues. With lock_screen non-zero the check falls through to the hide
            // branch below.
            if (!UIItem.gameObject.activeInHierarchy && (!_activated || TriggerConfig.lock_screen == 0))
            {
                return;
            }
            // If the item is disabled after activation, FinishTrigger is called, and the rest of
            // the pass still runs.
            if (_activated && !UIItem.enabled)
            {
                mySingleton<MyTutorialManager>.Instance.FinishTrigger(this);
            }

            if (_activated && TriggerConfig.lock_screen != 0)
            {
                if (!UIItem.gameObject.activeInHierarchy || !UIItem.enabled)
                {
                    if (_hand != null)
                    {
                        _hand.Hide();
                    }

                    if (_bubble != null)
                    {
                        _bubble.Hide();
                    }
                    return;
                }
            }

            if (_hand != null)
            {
                Vector3 pos = _collider.transform.position;
                _hand.SetPosition(pos, _collider.size, _collider.transform.rotation);

                if (!_hand.IsShow)
                {
                    _hand.Show();
                }

                _positionSetted = true;
            }

            if (_bubble != null)
            {
                if (!_bubble.IsShow)
                {
                    _bubble.Show();
                }
            }

            // The side is picked once, after the hand has a position. For example, a local x of
            // -50 gives Left and -150 gives Right.
            if (!_directionSetted && _positionSetted && _bubble != null && _hand != null)
            {
                _directionSetted = true;
                _bubble.SetDirection(_hand.TargetLocalPosition.x > -100 ? TutorialBubble.Direction.Left : TutorialBubble.Direction.Right);
            }

            // Set only at the end of a pass that got this far, so early returns keep the waiting
            // behaviour.
            _activated = true;
        }catch(Exception e){
            Debug.LogError(e.Message);
            mySingleton<MyTutorialManager>.Instance.FinishTrigger(this);
        }
    }

	/// <summary>
	/// The hand blocks the screen according to lock_screen and stays hidden until SetHand places
	/// it. Because SetHand runs after each display is applied, the hand and the bubble may arrive
	/// in either order.
	/// </summary>
	public void ApplyDisplay(TutorialDisplayBase display)
	{
		if (display.DisplayType == TutorialDisplayType.ui_Hand)
		{
			_hand = display as TutorialHand;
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
	
	private bool _directionSetted;
	private bool _positionSetted;

	public void Execute()
	{
		UIItem.SimulateClick();
	}

	/// <summary>
	/// Any action is accepted.
	/// </summary>
	public bool Valid(TutorialActionType action)
	{
		return true;
	}
}
