/*
 * Shows the charge shop grid: each show activates the object and gives the grid the list returned
 * by GetChargeShopList, while hiding only deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharge_Main : UISubBase
{
    public GridLayout Content;
	
	private readonly List<IGridDataHolder> _list = new List<IGridDataHolder>();

    protected override void _SetShow()
    {
        base._SetShow();
        gameObject.SetActive(true);
        RefreshSubUI();
    }

    protected override void _SetHide()
    {
        base._SetHide();
        gameObject.SetActive(false);
    }

    protected override void _RefreshSubUI()
    {
        base._RefreshSubUI();
		
		Content.SetData(mySingleton<MyChargeManager>.Instance.GetChargeShopList());
    }
}
