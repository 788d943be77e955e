/*
 * Builds a skill tooltip from the skill name, level and unescaped description, wrapped at width
 * 30. A missing skill or config gives an empty string; name Fire at level 3 starts with "Fire
 * Lv.3".
 */
using System.Text.RegularExpressions;

public static partial class GameUtility
{
    /// <summary>
    /// 技能描述：技能名、等级和说明（说明按宽度折行）
    /// </summary>
    public static string GetSkillDesc(HeroInfo hero, SkillLvConfigInfo skill)
    {
        if (skill == null || skill.config == null)
        {
            return string.Empty;
        }
        string desc = string.IsNullOrEmpty(skill.config.desc) ? string.Empty : Regex.Unescape(skill.config.desc);
        return StringUtil.WarpWord(skill.config.name + " Lv." + skill.lv + "\n" + desc, 30);
    }
}
