/// <summary>
/// 星星的点亮状态
/// </summary>
public enum UIStarItemState
{
    Off,
    On,
}
