/// <summary>
/// 奖励项的类型（名字也是奖励图标的图片名，和奖励项的资源名）
/// </summary>
public enum AwardItemType
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, so reordering them changes their values.
    /// </summary>
    awardsmall_exp,
    awardsmall_coin,
    awardsmall_gold,
    awardsmall_energy,
    awardsmall_towercoin,
    awardsmall_arenacoin,
    awardsmall_goods,
}
