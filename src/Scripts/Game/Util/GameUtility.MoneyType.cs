/// <summary>
/// 货币名称
/// </summary>
public static partial class GameUtility
{
    /// <summary>
    /// Looks up system text keyed by the enum number; for example, Gold gives money_type_2.
    /// </summary>
    public static string GetMoneyTypeDesc(MoneyType type)
    {
        return mySingleton<MyLanguageManager>.Instance.GetSysText("money_type_" + (int)type);
    }
}
