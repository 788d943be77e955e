/*
 * Drives the drop-down main menu: a background panel and toggle buttons that slide out of a
 * collapsed spot when the main toggle opens it and slide back when it closes. Awake records each
 * child's resting position and collapses it, and Show animates between the two states with
 * HOTween. SetSelectedButton keeps one toggle on and forwards its name to MyUIManager, rolling
 * back if the manager refuses. The tutorial hook points triggers at the main toggle and at a menu
 * button picked by index into ButtonNames.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMainMenu : MonoBehaviour, ITutorialActivator
{
	#region member
	/// <summary>
	/// Indexed by tutorial trigger params; each entry must be a child name that ended up in
	/// _ButtonList.
	/// </summary>
	public string[] ButtonNames;
	Dictionary<string, tk2dUIToggleButton> _ButtonList = new Dictionary<string, tk2dUIToggleButton>();
	Dictionary<string, Vector3> _ButtonLocation = new Dictionary<string, Vector3>();
	bool _Show = false;
	tk2dUIToggleButton _SelectedItem;

	GameObject _Bg;
	Vector3 _StartBg;
	Vector3 _EndBg;
	tk2dUIToggleButton _MainButton;
	Vector3 _ButtonEnd;


	void Awake()
	{
		mySingleton<MyUIManager>.Instance.UI_MainMenu = this;
		foreach (Transform c in transform)
		{
			if (null != c)
			{
				switch (c.name)
				{
					// The authored position is the open one; the panel starts 615 units higher, at
					// its closed position.
					case "Background":
						_Bg = c.gameObject;
						_StartBg = c.localPosition;
						_EndBg = new Vector3(_StartBg.x, _StartBg.y + 615, _StartBg.z);
						c.localPosition = _EndBg;
					break;
					case "Button0":
						_MainButton = c.GetComponent<tk2dUIToggleButton>();
						break;
					case "DepthMask":
						break;
					default:
						// Dictionary.Add throws on a repeated key, so these child names must be
						// unique.
						_ButtonList.Add(c.name, c.GetComponent<tk2dUIToggleButton>());
						_ButtonLocation.Add(c.name, c.localPosition);
						// Every menu button collapses to the same point, (0, 100, 0), and tweens
						// back there when the menu closes.
						_ButtonEnd = Vector3.zero;
						_ButtonEnd.y += 100;
						c.transform.localPosition = _ButtonEnd;
						break;
				}
			}
		}
	}

	void Start()
	{
		SetInvisible();
	}
	#endregion

	#region property
	public Dictionary<string, tk2dUIToggleButton>.KeyCollection GetButtonNames()
	{
		return _ButtonList.Keys;
	}

	public bool Show
	{
		get
		{
			return _Show;
		}
		set
		{
			// Setting the current value does nothing, so the tweens and the mask update run only
			// on a real change.
			if (_Show == value)
				return;
			_Show = value;
            _MainButton.IsOn = _Show;

			if (_Show)
			{
				SetVisible();
				// Killing running tweens first stops a quick reopen from racing the closing tween,
				// whose completion callback would otherwise hide everything.
				Holoville.HOTween.HOTween.Kill(_Bg.transform);
				Holoville.HOTween.HOTween.To(_Bg.transform, 0.1f, "localPosition", _StartBg, false, Holoville.HOTween.EaseType.Linear, 0.05f);
				foreach(string name in _ButtonList.Keys)
				{
					tk2dUIToggleButton button = _ButtonList[name];
					Vector3 p =  _ButtonLocation[name];
			
					Holoville.HOTween.HOTween.Kill(button.transform);
					Holoville.HOTween.HOTween.To(button.transform, 0.29f, "localPosition", p, false, Holoville.HOTween.EaseType.EaseOutBack, 0);
				}
			}
			else
			{
				Holoville.HOTween.TweenParms p = new Holoville.HOTween.TweenParms();
				// Objects are deactivated only after the slide-back ends, so the panel stays
				// visible while it moves.
				p.OnComplete(SetInvisible);
				p.Prop("localPosition", _EndBg);
				Holoville.HOTween.HOTween.Kill(_Bg.transform);
				Holoville.HOTween.HOTween.To(_Bg.transform, 0.15f, p);

				foreach (string name in _ButtonList.Keys)
				{
					tk2dUIToggleButton button = _ButtonList[name];
			
					Holoville.HOTween.HOTween.Kill(button.transform);
					Holoville.HOTween.HOTween.To(button.transform, 0.12f, "localPosition", _ButtonEnd);
				}
			}
			mySingleton<MyUIManager>.Instance.UpdateMainUIMask();
		}
	}

	void SetInvisible()
	{
		_Bg.SetActive(false);
		foreach (tk2dUIToggleButton button in _ButtonList.Values)
		{
			button.gameObject.SetActive(false);
		}
	}
		
	void SetVisible()
	{
		_Bg.SetActive(true);
		foreach (tk2dUIToggleButton button in _ButtonList.Values)
		{
			button.gameObject.SetActive(true);
		}
	}
	
	public string SelectedButton
	{
		get
		{
			return (_SelectedItem != null ? _SelectedItem.name : null);
		}
	}

	public void SetSelectedButton(string name, bool dispatchEvent)
	{
		string lastName = string.Empty;
		if (_SelectedItem != null)
		{
			// Reselecting the current button just keeps it on and does not execute it again.
			if (_SelectedItem.name == name)
			{
				_SelectedItem.IsOn = true;
				return;
			}
			lastName = _SelectedItem.name;
			_SelectedItem.IsOn = false;
			_SelectedItem = null;
		}

		// A null, empty or unknown name leaves nothing selected, since the previous button has
		// already been turned off.
		if (string.IsNullOrEmpty(name))
			return;

		if (!_ButtonList.ContainsKey(name))
			return;

		_SelectedItem = _ButtonList[name];
		_SelectedItem.IsOn = true;
		if (dispatchEvent)
		{
			if (!mySingleton<MyUIManager>.Instance.ButtonExecute(name))
			{
				// Rollback: with A selected, a refused B turns B off and reselects A without
				// dispatching; with nothing selected before, lastName is empty and nothing stays
				// selected.
				SetSelectedButton(lastName, false);
			}
		}
	}

	public void SetSelectedButton(string name)
	{
		SetSelectedButton(name, true);
	}
	#endregion

	#region UI event handle

	void OnMainButtonClick()
	{
		Show = _MainButton.IsOn;
	}

	void OnToggleButtonClick(tk2dUIToggleButton button)
	{
		SetSelectedButton(button.name, true);
	}
	#endregion

	#region ITutorialActivator
	public TutorialActivatorID ActivatorID
	{
		get
		{
			return TutorialActivatorID.MainMenu;
		}
	}

	public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
	{
		if (mySingleton<MyUIManager>.Instance.UI_Control != null && mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null
			&& mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.NumUI > 0)
		{
			UIBase ui = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
			// items[1]'s param picks the target button name; if the top UI is already that
			// button's screen, the tutorial step counts as done.
			UIConfig currentUI = mySingleton<MyUIManager>.Instance.MainMenuButtonReflect(ButtonNames[mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[1]).param]);
			if (ui.Name == currentUI)
			{
				mySingleton<MyTutorialManager>.Instance.FinishTutorial();
				return false;
			}
			else if (ui.Type > UIType.Custom2)
			{
				Debug.Log("MyTutorialManager:DelayRefresh");
				// Any other top UI above Custom2 blocks the menu, so the check is retried later
				// through DelayRefresh(50).
				mySingleton<MyTutorialManager>.Instance.DelayRefresh(50);
				return false;
			}
		}

		int index = 0;
		TutorialTrigger_UI trigger;
		// The step on the main toggle is added only while the menu is closed; the button step from
		// items[1] is always added.
		if (!Show)
		{
			trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
			trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[index]);
			trigger.UIItem = _MainButton.uiItem;
			mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
		}

		index++;
		trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
		trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[index]);
		trigger.UIItem = _ButtonList[ButtonNames[trigger.TriggerConfig.param]].uiItem;
		mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
		return true;
	}

	public void DeactiveTutorialUI()
	{
	}
	#endregion

    void OnEnable()
    {
		mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
    }

    void OnDisable()
    {
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }
}
