/*
 * Fills a grid from MyChargeManager's GetChargeContList under a localized description. Showing
 * activates the object and then refreshes, so the list is rebuilt on each open, while hiding only
 * deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharge_Cont : UISubBase
{
    public GridLayout Content;
    public TextMesh Desc;

    private List<IGridDataHolder> _list = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        base._Awake();
        Desc.text = mySingleton<MyLanguageManager>.Instance.GetSysText("charge_cont_desc");
    }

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

        // One _list instance is reused on every refresh: passed to the manager first, then to the
        // grid.
        mySingleton<MyChargeManager>.Instance.GetChargeContList(_list);
        Content.SetData(_list);
    }
}
