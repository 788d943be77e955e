/*
 * Shows one tower-stage bubble in one of three states: locked, current or passed, and opens the
 * chest when the current bubble is clicked. Activate must run first, because it creates the shared
 * _props that every Set method retargets at the icon's material and resets. Each Set method does
 * the same steps: swap the sprite, rebind the material, record the state, kill any running tween
 * and reset Val to 1. Only SetCurrent starts a looping tween and plays a particle effect. The
 * other two states destroy that effect.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class UITowerBubble : MonoBehaviour
{
	
	public tk2dSprite Icon;
	public tk2dUIItem UIItem;
	
	public int Index { get; set; }

	/// <summary>
	/// Read by OnItemClick. Only Current reacts to a click.
	/// </summary>
	private UITowerItem.TowerItemState _state;
	private TowerSpriteProps _props;

	private UIEffect _effect;

	void Awake()
	{
		UIItem.OnClick += OnItemClick;
	}

	public void Activate()
	{
		_props = new TowerSpriteProps();
		_props.Sat = 1f;
		_props.Val = 1f;
		// The material is captured again after each SetSprite call, so the tweened values always
		// reach the renderer's current material.
		_props.Material = Icon.renderer.material;
	}

	private void OnItemClick()
	{
		if (_state == UITowerItem.TowerItemState.Current)
		{
			mySingleton<MyNetManager>.Instance.towerController.OpenChest();
		}
		else
		{
		}
	}

	public void SetLocked()
	{
		gameObject.SetActive(true);
		Icon.SetSprite("bubble_grey");
		_props.Material = Icon.renderer.material;
		_state = UITowerItem.TowerItemState.Locked;

		// Stops a looping tween from an earlier SetCurrent. Without this it would keep writing Val
		// after the state changed.
		HOTween.Kill(_props);
		_props.Val = 1;
		_props.Update();

		if (_effect != null)
		{
			_effect.Destroy ();
			_effect = null;
		}
	}

	public void SetCurrent()
	{
		gameObject.SetActive(true);
		Icon.SetSprite("bubble_normal");
		_props.Material = Icon.renderer.material;
		_state = UITowerItem.TowerItemState.Current;

		HOTween.Kill(_props);
		_props.Val = 1;
		_props.Update();

		// Val goes from 1 to 1.5 in 0.5 s and back again, endlessly (Loops -1, Yoyo).
		// _props.Update pushes each step to the material.
		HOTween.To(_props, 0.5f, new TweenParms().Prop("Val", 1.5f).Loops(-1, LoopType.Yoyo).OnUpdate(_props.Update));

		// The effect is created once and reused, so calling SetCurrent again only replays it.
		if (_effect == null)
		{
			_effect = UIFactory.Instance.CreateUIEffect (UIEffectType.tower_effect2);
		}
		_effect.Play (transform, Vector3.zero);
	}

	public void SetPassed()
	{
		gameObject.SetActive(false);
		Icon.SetSprite("bubble_broken");
		_props.Material = Icon.renderer.material;
		_state = UITowerItem.TowerItemState.Passed;

		HOTween.Kill(_props);
		_props.Val = 1;
		_props.Update();

		if (_effect != null)
		{
			_effect.Destroy ();
			_effect = null;
		}
	}
}
