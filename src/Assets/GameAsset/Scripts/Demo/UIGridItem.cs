/*
 * A base grid cell: the layout records its index, column and row, passes data through SetData to
 * the overridable DoSetData (which does nothing here), and shows or hides the cell by activating
 * its GameObject.
 */
using System;
using UnityEngine;

/// <summary>
/// 格子数据（各种列表项的数据）
/// </summary>
public interface IGridDataHolder
{
}

/// <summary>
/// GridLayout的格子：位置、数据和点击
/// </summary>
public class UIGridItem : MonoBehaviour
{
    public Action<UIGridItem> OnClick;

    public int Index { get; set; }
    public int Col { get; set; }
    public int Row { get; set; }

    public void SetData(IGridDataHolder data)
    {
        DoSetData(data);
    }

    protected virtual void DoSetData(IGridDataHolder data)
    {
    }

    /// <summary>
    /// 滚动区域外的格子不显示
    /// </summary>
    public void SetItemActivated(bool value)
    {
        gameObject.SetActive(value);
    }
}
