/*
 * Popup showing how many midas uses remain and the gold and coin amounts of the next one. A click
 * sends a use request to the server, or opens the charge screen once uses run out. Displayed
 * values come from MyMidasManager, and activation shows them and then asks the server for fresh
 * data. ShowMidasEffect queues floating texts and plays a click effect; OnEffectUpdate, hooked to
 * the system update signal, releases the texts one by one with tick delays and unhooks itself once
 * the queue is empty.
 */
using Holoville.HOTween;
using UnityEngine;

public class UIMidas : UIPopBase, ITutorialActivator
{
	#region member
	public tk2dUIItem ButtonUse;
	public tk2dUIItem ButtonClose;
	public tk2dUIToggleButton ButtonUseToggle;

	public GameObject Content_Avail;
	public GameObject Content_Unavail;
	public TextMesh Text_Title;
	public TextMesh Text_Gold;
	public TextMesh Text_Coin;

	public tk2dSprite Icon;
	public UIMidasTextEffect Prefab_Effect;

	public TextMesh Text_Close;
	public TextMesh Text_Use;
	public TextMesh Text_Desc;
	public TextMesh Text_Usedup;
	#endregion

	#region egde effect
	/// <summary>
	/// One queued floating text; Delay is the number of update ticks to wait before releasing the
	/// next text.
	/// </summary>
	struct EffectObject
	{
		public string Content;
		public Color Color;
		public Vector3 Scale;
		public float Duration;
		public float Duration2;
		public int Delay;
		public Quaternion StartRotation;
		public Vector3 Shift;
		public EaseType EaseInType;
	}
	UIEffect uieffect;
	System.Collections.Generic.Queue<EffectObject> _effectQueue;
	int _counter;
	/// <summary>
	/// RGBA values for the multiplier text, indexed by mutiple / 2 and clamped to the last entry.
	/// </summary>
	uint[] _heroColors =
	{
		0xFFFFFFFF,
		0x199409FF,
		0x0A77A4FF,
		0x990FB2FF,
		0xE9640CFF,
	};
	#endregion

	#region UIPopBase function
	protected override void _Awake()
	{
		base._Awake();
		ButtonUse.OnClick += OnUseClick;
		ButtonClose.OnClick += OnCloseClick;
		Text_Close.text = mySingleton<MyLanguageManager>.Instance.GetSysText("system_close");
		Text_Desc.text = mySingleton<MyLanguageManager>.Instance.GetSysText("midas_desc");
		Text_Use.text = mySingleton<MyLanguageManager>.Instance.GetSysText("midas_use");
		Text_Usedup.text = mySingleton<MyLanguageManager>.Instance.GetSysText("midas_useup");
	}
	protected override void _OnActived()
	{
		base._OnActived();
		UpdateMidasInfo();
		// Shows the cached values at once, then requests current ones from the server.
		mySingleton<MyNetManager>.Instance.playerController.GetMidasInfo();

		mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
	}

	protected override void _OnDeactived()
	{
		base._OnDeactived();

		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
	}

	public override void Dispose()
	{
		base.Dispose();
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
		// Disconnects the update handler in case the popup goes away while texts are still queued.
		MySystemManager.Instance.UpdateSignal.Disconnect(OnEffectUpdate);
	}
	#endregion

	private void OnCloseClick()
	{
		Close();
	}

	private void OnUseClick()
	{

		if (mySingleton<MyMidasManager>.Instance.midas_times < mySingleton<MyMidasManager>.Instance.midas_max_times)
		{
			mySingleton<MyNetManager>.Instance.playerController.MidasClick();
		}
		else
		{
			// Out of uses: the charge screen opens on tab 1 only when a higher VIP level exists
			// and has a config.
			if (mySingleton<PlayerInfo>.Instance.vip_level < mySingleton<MyChargeManager>.Instance.MaxVipLevel)
			{
				VipConfig config = mySingleton<MyChargeManager>.Instance.GetVipConfig(mySingleton<PlayerInfo>.Instance.vip_level + 1);
				if (config != null)
				{
					UICharge ui = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Charge) as UICharge;
					ui.SetTab(1);
				}
			}
		}
	}

	public void UpdateMidasInfo()
	{
		// Arguments are remaining and maximum uses; with 3 of 10 used, this passes 7 and 10.
		Text_Title.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("midas_title"),
			mySingleton<MyMidasManager>.Instance.midas_max_times - mySingleton<MyMidasManager>.Instance.midas_times,
			mySingleton<MyMidasManager>.Instance.midas_max_times);

		if (mySingleton<MyMidasManager>.Instance.midas_times < mySingleton<MyMidasManager>.Instance.midas_max_times)
		{
			Content_Avail.gameObject.SetActive(true);
			Content_Unavail.gameObject.SetActive(false);
			// Looks up the config for the next use, capped at MAX_CONFIG_MIDAS_TIMES; with a cap
			// of 10 and 12 uses made, config 10 is used.
			MidasConfig config = mySingleton<MyMidasManager>.Instance.GetMidasConfig(mySingleton<MyMidasManager>.Instance.midas_times + 1 > mySingleton<MyMidasManager>.Instance.MAX_CONFIG_MIDAS_TIMES? mySingleton<MyMidasManager>.Instance.MAX_CONFIG_MIDAS_TIMES: mySingleton<MyMidasManager>.Instance.midas_times + 1);
			Text_Gold.text = config.gold.ToString();
			Text_Coin.text = mySingleton<MyMidasManager>.Instance.GetMidasCoin(mySingleton<PlayerInfo>.Instance.level).ToString();
			ButtonUseToggle.IsOn = true;
		}
		else
		{
			ButtonUseToggle.IsOn = false;
			Content_Avail.gameObject.SetActive(false);
			Content_Unavail.gameObject.SetActive(true);
		}
	}

	public void ShowMidasEffect(int count, int mutiple)
	{
		if (_effectQueue == null)
		{
			_effectQueue = new System.Collections.Generic.Queue<EffectObject>();
		}
		Color color;
		int idx = 0;
		if (mutiple > 1)
		{
			// mutiple is above 1 here, so idx is at least 1. For mutiple 3: idx 1, durations 0.45
			// and 0.9, scale 1.3, an 18° tilt, and 41 ticks before the coin text.
			idx = Mathf.Max(0, Mathf.FloorToInt(mutiple / 2f));
			_effectQueue.Enqueue(new EffectObject()
			{
				Content = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("midas_mutiple"), mutiple),
				Color = ColorUtils.FromRGBA(idx < _heroColors.Length ? _heroColors[idx] : _heroColors[_heroColors.Length - 1]),
				Duration = 0.3f + mutiple * 0.05f,
				Duration2 = 0.6f + mutiple * 0.1f,
				Scale = new Vector3(0.85f + mutiple * 0.15f, 0.85f + mutiple * 0.15f, 1),
				Delay = 20 + mutiple * 7,
				StartRotation = Quaternion.AngleAxis(mutiple * 6, Vector3.forward),
				Shift = new Vector3(0, 0),
				EaseInType = EaseType.EaseOutBounce,
			});
		}

		color = ColorUtils.FromRGBA(0xFAFD14FF);
		// The coin text is always queued; for mutiple 1 it lasts 0.25 and 0.55 and sets a 24-tick
		// wait.
		_effectQueue.Enqueue(new EffectObject()
		{
			Content = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("midas_coin"), count),
			Color = color,
			Duration = 0.2f + mutiple * 0.05f,
			Duration2 = 0.45f + mutiple * 0.1f,
			Scale = new Vector3(0.85f, 0.85f, 1),
			Delay = 20 + mutiple * 4,
			StartRotation = Quaternion.identity,
			Shift = new Vector3(0, 80),
			EaseInType = EaseType.EaseOutQuint,
		});

		// Only one click effect exists at a time, because a new call destroys the previous one.
		if (uieffect != null)
		{
			uieffect.Destroy();
			uieffect = null;
		}
		uieffect = UIFactory.Instance.CreateUIEffect(UIEffectType.midas_click);
		uieffect.Play(Icon.transform, new Vector3(0, 0, 0));

		MySystemManager.Instance.UpdateSignal.Connect(OnEffectUpdate);
	}

	private void OnEffectUpdate(params object[] parameters)
	{
		if (_effectQueue.Count > 0)
		{
			// Post-decrement: a count of 0 releases a text on this tick, while a count of D skips
			// D ticks first. _counter is not reset when the queue empties, so a later burst first
			// waits out the last Delay.
			if (_counter-- > 0) return;

			EffectObject effect = _effectQueue.Dequeue();
			_counter = effect.Delay;

			UIMidasTextEffect eft = UnityEngine.Object.Instantiate(Prefab_Effect) as UIMidasTextEffect;
			// Parented to the popup's parent rather than the popup itself, at local (0, 50).
			eft.transform.parent = this.transform.parent;
			eft.transform.localPosition = new Vector3(0, 50);
			eft.Show(effect.Content, effect.Color, effect.Duration, effect.Duration2, effect.Scale, effect.Shift, effect.StartRotation, effect.EaseInType);
		}
		else
		{
			MySystemManager.Instance.UpdateSignal.Disconnect(OnEffectUpdate);
		}
	}

	#region ITutorialActivator
	public TutorialActivatorID ActivatorID
	{
		get
		{
			return TutorialActivatorID.Midas;
		}
	}

	public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
	{
		TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
		trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
		// Always points the step at the use button and accepts, whatever the current screen.
		trigger.UIItem = ButtonUse;
		mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);

		return true;
	}

	public void DeactiveTutorialUI()
	{
	}
	#endregion
}
