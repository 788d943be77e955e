/// <summary>
/// 玩家信息（服务器的 p_player）
/// </summary>
public class PlayerInfo : mySingleton<PlayerInfo>
{
    public int id;
    /// <summary>
    /// playerName starts empty rather than null, and SetData keeps it that way by turning a null
    /// name into an empty string. GameStart.OnLevelLoaded depends on this, because it treats an
    /// empty name as a newcomer.
    /// </summary>
    public string playerName = string.Empty;
    public int head;
    public int level;
    public int exp;
    public int exp_max;
    public int hero_level;
    public int vip_level;
    public int vip_exp;
    public int coin;
    public int gold;
    public int coin_tower;
    public int coin_arena;
    public int energy;
    public int energy_max;
    public int skill_point;
    public int skill_point_last_time;
    public int month_card_end_time;

    /// <summary>
    /// Copies all eighteen fields of the received p_player over this shared instance and overwrites
    /// every earlier value, so every reader of mySingleton&lt;PlayerInfo&gt; sees the new values at
    /// once.
    /// </summary>
    public void SetData(proto.p_player player)
    {
        id = player.id;
        playerName = player.name ?? string.Empty;
        head = player.head;
        level = player.level;
        exp = player.exp;
        exp_max = player.exp_max;
        hero_level = player.hero_level;
        vip_level = player.vip_level;
        vip_exp = player.vip_exp;
        coin = player.coin;
        gold = player.gold;
        coin_tower = player.coin_tower;
        coin_arena = player.coin_arena;
        energy = player.energy;
        energy_max = player.energy_max;
        skill_point = player.skill_point;
        skill_point_last_time = player.skill_point_last_time;
        month_card_end_time = player.month_card_end_time;
    }
}

/// <summary>
/// 登录用户：账号和所选服务器
/// </summary>
public class UserInfo : mySingleton<UserInfo>
{
    /// <summary>
    /// accid and server_id together form the suffix of the local save keys built by
    /// GameUtility.GetPlayerIdentifier, so changing either one changes which saved values are read.
    /// </summary>
    public string accid = string.Empty;
    public int timestamp;
    public string safecode = string.Empty;
    public int server_id;
}

public enum UpDateType
{
    None,
    UpdateList,
    AppForceUpdate,
}

/// <summary>
/// 客户端版本和更新方式
/// </summary>
public static class GameInfo
{
    /// <summary>
    /// GameUtil.LastVersion replaces this built-in value when a resource version has been saved,
    /// and MySystemManager.LogGameStart prints it.
    /// </summary>
    public static string Version = "1.0.0";
    /// <summary>
    /// GameStart.EnterCity reads this value. UpdateList puts the resource update task ahead of the
    /// loading queue, and AppForceUpdate stops the game at an update prompt.
    /// </summary>
    public static UpDateType UpType = UpDateType.None;
}

public enum MyPlatformType
{
    android1,
}
