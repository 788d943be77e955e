/*
 * Drives one stage button on a tower-defense stage map through four looks (locked, current,
 * current with chest, passed). Each look tints the image sprite by writing "_Val", "_Sat" and
 * "_HueShift" to its material, switches the bubble and flag, and creates or destroys a UI effect.
 * Activate must run before any state setter, because it builds the TowerSpriteProps and binds the
 * material they write to. A click flips the shown flag and, in the Current and Passed states, asks
 * the tower controller for the team info of this Index.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class UITowerItem : MonoBehaviour
{
	public enum TowerItemState
	{
		Passed = 0,
		Current,
		CurrentChest,
		Locked
	}

	public tk2dSprite ImageSprite;
	public tk2dSprite FlagSprite;
	
	public tk2dUIItem UIItem;
	public UITowerBubble Bubble;

	private Vector3 _originPos, _originPosWorld;
	private TowerSpriteProps _props;

	private UIEffect _effect;

	public Vector3 ShowPos { get; set; }

	private bool _isShow;
	private TowerItemState _state;
	private TowerStageInfo _stageInfo;

	public int Index { get; set; }

	void Awake()
	{
		UIItem.OnClick += OnUIItemClick;
	} 

	/// <summary>
	/// The shown flag is toggled before the state switch. CurrentChest has no case and Locked has
	/// an empty one, so neither sends a request.
	/// </summary>
	void OnUIItemClick ()
	{
		if (_isShow)
		{
			Hide ();
		} else {
			Show ();
		}

		switch (_state)
		{
		case TowerItemState.Current:
			mySingleton<MyNetManager>.Instance.towerController.GetTowerTeamInfo(Index);
			break;
		case TowerItemState.Locked:
			break;
		case TowerItemState.Passed:
			mySingleton<MyNetManager>.Instance.towerController.GetTowerTeamInfo(Index);
			break;
		}
	}

	/// <summary>
	/// The props start at 0.3/0.3, the same values SetLocked tweens to. They reach the material
	/// only when a tween or SetPassed calls Update. Bubble.Index is set before Bubble.Activate so
	/// the bubble activates with this item's index.
	/// </summary>
	public void Activate()
	{
		gameObject.SetActive(true);
		_originPos = transform.localPosition;
		_originPosWorld = this.transform.position;
		_props = new TowerSpriteProps();
		_props.Sat = 0.3f;
		_props.Val = 0.3f;
		_props.Material = ImageSprite.renderer.material;
		
		Bubble.Index = Index;
		Bubble.Activate();
	}

	public void SetInfo(TowerStageInfo info)
	{
		_stageInfo = info;
	}

	public void Show()
	{
		if (_isShow)
		{
			return;
		}
		_isShow = true;
	}

	public void Hide()
	{
		if (!_isShow)
		{
			return;
		}
		_isShow = false;
	}

	/// <summary>
	/// Killing tweens on _props first stops an earlier tween from fighting this one over Val and
	/// Sat. The 0.5 s tween calls _props.Update on each step so the material follows.
	/// </summary>
	private void TweenProps(float val, float sat, float hue = 0)
	{
		HOTween.Kill(_props);

		HOTween.To(_props, 0.5f, new TweenParms().Prop("Val", val).Prop("Sat", sat).OnUpdate(_props.Update));
	}



	public void SetLocked()
	{
		TweenProps(0.3f, 0.3f);

		Bubble.SetLocked();
		FlagSprite.gameObject.SetActive(false);

		_state = TowerItemState.Locked;

		if (_effect != null)
		{
			_effect.Destroy ();
			_effect = null;
		}
	}

	/// <summary>
	/// The effect is created only when none exists, and it is replayed 25 units above the item. The
	/// other state setters destroy it and null the field, so the next SetCurrent creates a fresh
	/// one.
	/// </summary>
	public void SetCurrent()
	{
		TweenProps(1, 1);

		Bubble.SetLocked();
		FlagSprite.gameObject.SetActive(false);

		_state = TowerItemState.Current;

		if (_effect == null)
		{
			_effect = UIFactory.Instance.CreateUIEffect (UIEffectType.tower_effect1);
		}
		_effect.Play (transform, new Vector3(0, 25));
	}

	public void SetCurrentChest()
	{
		TweenProps(1, 0.3f);

		Bubble.SetCurrent();
		FlagSprite.gameObject.SetActive(true);

		_state = TowerItemState.CurrentChest;

		if (_effect != null)
		{
			_effect.Destroy ();
			_effect = null;
		}
	}
	
	/// <summary>
	/// Values are set instantly without a tween. The running tween is killed first so it cannot
	/// overwrite the 0.8/0.8 afterwards.
	/// </summary>
	public void SetPassed()
	{
		HOTween.Kill(_props);
		_props.Sat = 0.8f;
		_props.Val = 0.8f;
		_props.Update();

		Bubble.SetPassed();
		FlagSprite.gameObject.SetActive(true);
		
		_state = TowerItemState.Passed;

		if (_effect != null)
		{
			_effect.Destroy ();
			_effect = null;
		}
	}

	public void Dispose()
	{
	}
}

/// <summary>
/// Holds the tweenable shader values. Material must be assigned before Update is called.
/// </summary>
public class TowerSpriteProps
{
	public float HueShift;
	public float Val;
	public float Sat;

	public Material Material { get; set; }

	public void Update()
	{
		Material.SetFloat("_Val", Val);
		Material.SetFloat("_Sat", Sat);
		Material.SetFloat("_HueShift", HueShift);
	}
}
