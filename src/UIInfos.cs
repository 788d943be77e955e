using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// 货币栏按钮（与按钮物体同名）
/// </summary>
public enum UIBtnConfig
{
	btn_addcoin,
	btn_addgold,
	btn_addenergy,
}

/// <summary>
/// <c> UIInfos </c> displays player's coin, gold, and energy information on the user interface.
/// </summary>
public class UIInfos : MonoBehaviour, ITutorialActivator
{
	#region member

    /*==========[Definitions]==========*/
    public EnergyTips Tips;
	public tk2dUIItem TipUIItem;
    /*==========[Components]==========*/
    TextMesh _Coin;
    TextMesh _Gold;
    TextMesh _Energy;

    tk2dUIItem _button_gold;
    tk2dUIItem _button_coin;
    tk2dUIItem _button_energy;
    /*==========[Property]==========*/
    int _numcoin = -1;
    int _numgolds = -1;
    int _numenergy = -1;

    Vector3 _originSize = Vector3.one;
    Vector3 _scaleSize = new Vector3(1.3f, 1.3f, 1);
	#endregion

	#if !DEMO
	void Awake()
	{
		Tips.Register(TipUIItem);

		mySingleton<MyUIManager>.Instance.UI_Infos = this;
		foreach(Transform c in transform)
		{
			if (null != c)
			{
				switch (c.name)
				{
					case "Coin":
						_Coin = c.GetComponentInChildren<TextMesh>();
						break;
					case "Energy":
						_Energy = c.GetComponentInChildren<TextMesh>();
						break;
					case "Gold":
						_Gold = c.GetComponentInChildren<TextMesh>();
						break;
				}
			}
		}

        tk2dUIItem[] btn_list = gameObject.GetComponentsInChildren<tk2dUIItem>();
        foreach (tk2dUIItem current_btn in btn_list)
        {
            if (current_btn.name == UIBtnConfig.btn_addcoin.ToString())
                _button_coin = current_btn;
            else if (current_btn.name == UIBtnConfig.btn_addgold.ToString())
                _button_gold = current_btn;
            else if (current_btn.name == UIBtnConfig.btn_addenergy.ToString())
                _button_energy = current_btn;
        }
	}
	#endif

	#region UI functions
	/// <summary>
	/// Update the user's <see cref="PlayerInfo"/> data on the UI.
	/// </summary>
	public void UpdatePlayerInfo()
	{
		_Coin.text = mySingleton<PlayerInfo>.Instance.coin.ToString();
		_Gold.text = mySingleton<PlayerInfo>.Instance.gold.ToString();
		_Energy.text = mySingleton<PlayerInfo>.Instance.energy.ToString() + "/" + mySingleton<PlayerInfo>.Instance.energy_max;

        if (_numcoin != mySingleton<PlayerInfo>.Instance.coin && _numcoin >= 0)
        {
            ShowEffect(_Coin);
        }

        if (_numgolds != mySingleton<PlayerInfo>.Instance.gold && _numgolds >= 0)
        {
            ShowEffect(_Gold);
        }

        if (_numenergy != mySingleton<PlayerInfo>.Instance.energy && _numenergy >= 0)
        {
            ShowEffect(_Energy);
        }

        _numcoin = mySingleton<PlayerInfo>.Instance.coin;
        _numenergy = mySingleton<PlayerInfo>.Instance.energy;
        _numgolds = mySingleton<PlayerInfo>.Instance.gold;
	}

    void ShowEffect(TextMesh target)
    {
        Holoville.HOTween.HOTween.Kill(target.transform);
        target.transform.localScale = _originSize;
        if (target.gameObject.activeInHierarchy == true)
        {
            Holoville.HOTween.HOTween.To(target.transform, 0.15f, new Holoville.HOTween.TweenParms().Prop("localScale", _scaleSize).Loops(2, Holoville.HOTween.LoopType.Yoyo));
        }
    }
	#endregion

	#region MonoBehaviour function
	void OnEnable()
	{
		UpdatePlayerInfo();
		mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
	}

	void OnDisable()
	{
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
	}

	void OnDestroy()
	{
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
	}
	#endregion

	#region ITutorialActivator
	public TutorialActivatorID ActivatorID
	{
		get
		{
			return TutorialActivatorID.Infos;
		}
	}

	public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
	{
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
				case (int)UIConfig.ui_AddCoin:
					trigger.UIItem = _button_coin;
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
