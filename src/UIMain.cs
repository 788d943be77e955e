/*
 * Shows or hides the parts of the main screen according to a bit-flag mode, and exposes that
 * screen to the UI and tutorial managers. SetMode turns the whole object off for Closed; for any
 * other mode it switches each child panel on exactly when its flag is set. Awake publishes the
 * instance to MyUIManager and registers it as a tutorial activator, and OnDestroy undoes both. The
 * tutorial hook can point a UI trigger at the back button.
 */
using UnityEngine;

/// <summary>
/// Flags combine with |. Full is 1|2|4|8 = 15, so it shows every panel except Back.
/// </summary>
public enum UIMainMode
{
	Undefined	 = -1,
	Closed		 = 0,
	Info_Extra	 = 1 << 0,
	Infos		 = 1 << 1,
	Head		 = 1 << 2,
	Menu		 = 1 << 3,	
	Back		 = 1 << 4,
	Battle_Timer = 1 << 5,
	None		 = Closed,
	Full		 = Info_Extra | Infos | Head | Menu,
}

/// <summary>
/// 主界面：按模式显示各部分
/// </summary>
public interface IUIMain
{
	UIMainMode Mode { get; }
	void SetMode(UIMainMode mode);
}

public class UIMain : MonoBehaviour, ITutorialActivator, IUIMain
{
	#region member
	public GameObject UI_Back;

	public GameObject UI_MainMenu;
	public GameObject UI_Infos;
	public GameObject UI_InfoExtra;
	public GameObject UI_Head;
    public GameObject UI_FirstCharge;
		
	public GameObject Mask;
    #endregion
	UIMainMode _Mode;
    TrackPoint _trackFirstCharge;

	#region Mono function

	void Awake()
	{
		if(Mask != null)
		{
			Mask.gameObject.SetActive(true);
		}
		mySingleton<MyUIManager>.Instance.UI_Main = this;

		// _Mode still holds its default here (0, Closed), so this call deactivates the object
		// until a mode is set.
		SetMode(_Mode);

		mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
	}

    void OnEnable()
    {
        // Created once and kept across disable/enable cycles; OnDestroy disposes it.
        if (_trackFirstCharge == null)
        {
            _trackFirstCharge = new TrackPoint(TrackPointType.FirstChargeButton, UI_FirstCharge);
        }
    }
	#endregion

	#region
	public UIMainMode Mode
	{
		get
		{
			return _Mode;
		}
	}
	
	public void SetMode(UIMainMode mode)
	{
		// Undefined is -1, which has every bit set, so without this guard it would switch every
		// panel on.
		if(mode == UIMainMode.Undefined)
			return;
		_Mode = mode;
		if (_Mode == UIMainMode.Closed)
		{
			gameObject.SetActive(false);
			return;
		}
		this.gameObject.SetActive(true);

		// Example: Head | Back (4 | 16 = 20) shows UI_Head and UI_Back and hides the other three
		// panels.
		UI_InfoExtra.SetActive((_Mode & UIMainMode.Info_Extra) != 0);
		UI_Infos.SetActive((_Mode & UIMainMode.Infos) != 0);
		UI_Head.SetActive((_Mode & UIMainMode.Head) != 0);
		UI_MainMenu.SetActive((_Mode & UIMainMode.Menu) != 0);
		UI_Back.SetActive((_Mode & UIMainMode.Back) != 0);
	}
	#endregion
	#region event function
	void _OnBtnClicked(tk2dUIItem item)
	{
		mySingleton<MyUIManager>.Instance.ButtonExecute(item.name);
	}

	void _OnMaskClicked(tk2dUIItem item)
	{
		mySingleton<MyUIManager>.Instance.UI_MainMenu.Show = false;
	}
	#endregion
	void OnDestroy()
	{
		mySingleton<MyUIManager>.Instance.UI_Main = null;
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);

        if (_trackFirstCharge != null)
        {
            _trackFirstCharge.Dispose();
            _trackFirstCharge = null;
        }
    }

	#region ITutorialActivator
	public TutorialActivatorID ActivatorID 
	{
		get {
			return TutorialActivatorID.MainUI;
		}
	}

	public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
	{
        // Declines, returning false, while the top UI of the current layer has a type above
        // Custom2.
        if (mySingleton<MyUIManager>.Instance.UI_Control != null && mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null 
			&& mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.NumUI > 0 && mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop().Type > UIType.Custom2)
			return false;

		if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[0]))
		{
			TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
			trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);

			int param = trigger.TriggerConfig.param;
			switch(param)
			{
				// Only the ui_matrix parameter binds an item (the back button); any other value
				// registers the trigger with no UIItem set.
				case (int)UIConfig.ui_matrix:
				trigger.UIItem = UI_Back.GetComponent<tk2dUIItem>();
				break;
			}
			mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
		}

		return true;
	}

	public void DeactiveTutorialUI()
	{
	}
	#endregion
}
