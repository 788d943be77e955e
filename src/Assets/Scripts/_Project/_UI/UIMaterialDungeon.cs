/*
 * Panel that closes itself when its background mask is clicked.
 */
using UnityEngine;

public class UIMaterialDungeon : UIPanelBase
{
    protected override void _OnMaskClick()
    {
        base._OnMaskClick();
        Close();
    }
}
