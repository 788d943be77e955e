/*
 * Panels hide the main menu when shown, and closing a panel removes it from view, which destroys
 * it unless it is static.
 */
using UnityEngine;

public class UIPanelBase : UIBase
{
    public bool Irreplaceable = false;
    public UIPanelBase()
    {
        _Type = UIType.Panel;
    }
	protected override void _SetShow()
	{
        base._SetShow();
        if (mySingleton<MyUIManager>.Instance.UI_MainMenu != null)
        {
            mySingleton<MyUIManager>.Instance.UI_MainMenu.Show = false;
        }
	}
	
	protected override void _SetClose()
	{
        base._SetClose();
		RemoveFromView();
	}
}
