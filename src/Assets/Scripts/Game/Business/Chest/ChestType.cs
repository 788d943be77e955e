/// <summary>
/// 宝箱（转盘）编号：1为普通（金币），2为VIP（元宝）
/// </summary>
public enum ChestType
{
    Normal = 1,
    VIP = 2,
}
