using UnityEngine;

/// <summary>
/// 带说明文字的切换按钮（页签）
/// </summary>
public class UIToggleControl : tk2dUIToggleButton
{
    public TextMesh descriptionTextMesh;
}
