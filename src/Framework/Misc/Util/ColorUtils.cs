using UnityEngine;

/// <summary>
/// 颜色工具
/// </summary>
public static class ColorUtils
{
    /// <summary>
    /// 0xRRGGBBAA 转为颜色
    /// </summary>
    public static Color FromRGBA(uint rgba)
    {
        return new Color((rgba >> 24 & 0xff) / 255f, (rgba >> 16 & 0xff) / 255f, (rgba >> 8 & 0xff) / 255f, (rgba & 0xff) / 255f);
    }
}
