/*
 * Child panel that records whether it is shown and forwards Show, Hide, UpdateContent and
 * RefreshSubUI to empty virtual hooks for subclasses to override.
 */
using UnityEngine;

public class UISubBase : AbstractUIBase
{
    public int Index;
    
    public void Show()
    {
        // The flag is set before the hook runs, so an override already sees the new IsShow value.
        this._isShow = true;
        this._SetShow();
    }

    public void Hide()
    {
        this._isShow = false;
        this._SetHide();  
    }

    public void UpdateContent()
    {
        this._SetUpdate();
    }

    private bool _isShow = false;
    public bool IsShow
    {
        get { return this._isShow; }
    }

    protected virtual void _SetShow()
    {

    }
    protected virtual void _SetHide()
    {
        
    }

    protected virtual void _SetUpdate()
    {

    }
    public void RefreshSubUI()
    {
        _RefreshSubUI();
    }
    protected virtual void _RefreshSubUI()
    { }
}
