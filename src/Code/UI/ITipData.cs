/// <summary>
/// 提示框的数据（物品、技能、怪物、竞技场玩家等）
/// </summary>
public interface ITipData
{
}
