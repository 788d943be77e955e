/// <summary>
/// 一个战斗单位的数据：属性（英雄数据的副本或由怪物配置生成）、技能、音效、头像、站排和血量上限
/// </summary>
public class HeroFightInfo
{
    public int id;
    public proto.p_hero heroData;
    public int[] skills;
    public string[] sounds;
    public int icon;
    public int row;
    public int attType;
    /// <summary>
    /// HpUnit treats any value below 1 as 1 when scaling the health bar.
    /// </summary>
    public int hpMax;
    public int mpMax;
    public int initMp;
    public int skill_first;
    public int boss_type;
}
