/*
 * Base for tutorial displays: it tracks a shown flag and hands the visuals to the overridable
 * _SetShow and _SetHide.
 */
using UnityEngine;

public class TutorialDisplayBase : AbstractDisplayBase
{
	public TutorialDisplayType DisplayType;
	private bool _isShow;

	protected override void _Awake()
	{
		base._Awake();
	}

	public void Show()
	{
		_isShow = true;
		_SetShow();
	}

	public void Hide()
	{
		_SetHide();
		_isShow = false;
	}

	protected virtual void _SetShow()
	{
	}

	protected virtual void _SetHide()
	{
	}

	/// <summary>
	/// Reports the last Show or Hide call, not whether an animation has finished.
	/// </summary>
	public bool IsShow
	{
		get
		{
			return _isShow;
		}
	}
}
