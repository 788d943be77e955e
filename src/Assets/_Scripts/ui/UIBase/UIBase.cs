/*
 * Shows and closes a UI and ties it to the layer mask that the UI manager returns for its layer
 * index. Show claims that mask so its clicks reach OnMaskClick, and Close releases the mask only
 * if this UI still owns it, then runs _SetClose and raises OnClose. On enable, the layer index is
 * written into the local z position.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 所有UI的基础类，所有UI继承自该类
/// </summary>
public class UIBase : AbstractUIBase
{
    /// <summary>
    /// 当关闭UI的时候会回调
    /// </summary>
    public event System.Action<UIBase> OnClose;

	public UILayerIndex Index;
    public UIConfig Name;
	public UIMainMode UIMainMode;
	public bool IsStatic = false;

	/// <summary>
	/// 虽然是静态UI，在关卡转换的时候这个UI也应该被释放。
	/// </summary>
	public bool DisposeWhenLevelLoading = false;
    public bool DestroyInFactory = false;

	
	UILayerMask _UIMask;
	bool _IsShow = false;
	
    public UIType Type { get { return _Type; } }

	protected UIType _Type = UIType.Common;

    protected override void _OnEnable()
    {
        if (Index != UILayerIndex.None)
        {
            Vector3 pos = transform.localPosition;
            pos.z = (int)Index;
            transform.localPosition = pos;
        }
        base._OnEnable();
    }

	public virtual UILayerMask GetMask()
	{
		return mySingleton<MyUIManager>.Instance.GetLayerMask(Index);
	}

	public void Show()
	{
		_IsShow = true;
		CheckMask();
		_SetShow();
	}
	
	public void Close()
	{
		_IsShow = false;
        _UIMask = GetMask();
        // Checking the send target keeps this close from hiding a mask that another UI has claimed
        // since.
        if (_UIMask != null && _UIMask.UIItem.sendMessageTarget == gameObject)
        {
            _UIMask.UIItem.sendMessageTarget = null;
            _UIMask.UIItem.SendMessageOnClickMethodName = null;
            _UIMask.gameObject.SetActive(false);
        }
		_SetClose();
        if (OnClose != null)
        {
            OnClose(this);
        }
	}
	

	/// <summary>
	/// Called by name through the mask's SendMessage target set in CheckMask, so the method name
	/// string there must match this method.
	/// </summary>
	void OnMaskClick()
	{
        _OnMaskClick();
	}
	
	public bool IsShow
	{
		get{return _IsShow;}
	}
	
	public void CheckMask()
	{
        if (_UIMask == null)
        {
            _UIMask = GetMask();
        }
		if(_UIMask != null)
		{
			_UIMask.UIItem.sendMessageTarget     = gameObject;
			_UIMask.UIItem.SendMessageOnClickMethodName = "OnMaskClick";
			_UIMask.gameObject.SetActive(true);
		}
	}


    /// <summary>
    /// 从UI工厂中彻底删除该UI
    /// </summary>
    public void DestroyUI()
    {
        _IsShow = false;
        UIFactory.Instance.DestroyUI(gameObject);
    }

	/// <summary>
	/// 从界面中移除UI
	/// </summary>
	protected void RemoveFromView()
	{
        _IsShow = false;
		// Non-static UIs are removed from the manager's control list and destroyed through the
		// factory, while static ones are only deactivated.
		if (!IsStatic)
		{
            if (mySingleton<MyUIManager>.Instance.UI_Control != null)
            {
                mySingleton<MyUIManager>.Instance.UI_Control.Remove(this);
            }
            DestroyUI();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	protected override void _OnDestroy()
	{
	}
	
	protected virtual void _OnMaskClick(){}
	protected virtual void _SetShow(){}
	protected virtual void _SetClose(){}
}
