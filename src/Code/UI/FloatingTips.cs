/*
 * Tip that hides itself whenever the assigned mask item is clicked.
 */
using UnityEngine;

public class FloatingTips : TipBase
{
    public tk2dUIItem MaskUIItem;
    protected override void _Awake()
    {
        MaskUIItem.OnClick += OnMaskClick;
    }

    void OnMaskClick()
    {
        Hide();
    }
}
