/*
 * Defines the protobuf-net contracts for hero data and hero operations. p_hero carries one hero
 * with its skill slots, equip slots and server-computed attributes. p_hero_formation and
 * p_hero_attr carry lineups and per-battle state. The m_hero_* classes wrap these into messages
 * for listing, formations, equipping, star upgrades, card use, skill upgrades and skill-point
 * purchases. Replies pair a result code with lists of changed heroes, goods and players. Each
 * ProtoMember number is the field's wire tag, so renumbering one breaks decoding of data written
 * with the old tags.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 英雄（属性为服务器算好的最终值，含装备）
    /// </summary>
    [ProtoContract]
    public class p_hero
    {
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int hero_tid;
        [ProtoMember(3)] public int level;
        [ProtoMember(4)] public int star;
        [ProtoMember(5)] public int exp;
        [ProtoMember(6)] public int exp_max;
        [ProtoMember(7)] public int battle_force;
        /// <summary>
        /// Repeated fields start as empty lists, so a message that carries no entries still yields
        /// a non-null, empty list after deserialization.
        /// </summary>
        [ProtoMember(8)] public List<p_hero_skill> skills = new List<p_hero_skill>();
        [ProtoMember(9)] public List<p_hero_equip> equips = new List<p_hero_equip>();
        [ProtoMember(10)] public string name;
        [ProtoMember(11)] public int avatar;
        [ProtoMember(12)] public int color;
        [ProtoMember(13)] public int row;
        [ProtoMember(14)] public int seq;
        /// <summary>
        /// The attribute fields from here down are read through MyAttributesManager, since HeroInfo
        /// passes the whole p_hero to it to build attribute type and value arrays.
        /// </summary>
        [ProtoMember(15)] public int hp;
        [ProtoMember(16)] public int phy_att;
        [ProtoMember(17)] public int mag_att;
        [ProtoMember(18)] public int phy_def;
        [ProtoMember(19)] public int mag_def;
        [ProtoMember(20)] public int phy_break;
        [ProtoMember(21)] public int mag_break;
        [ProtoMember(22)] public int crit;
        [ProtoMember(23)] public int crit_avoid;
        [ProtoMember(24)] public int dodge;
        [ProtoMember(25)] public int hit;
        [ProtoMember(26)] public int hp_recover;
        [ProtoMember(27)] public int energy;
        [ProtoMember(28)] public int energy_recover;
        [ProtoMember(29)] public int att_speed;
        [ProtoMember(30)] public int speed;
    }

    /// <summary>
    /// 英雄的技能槽（skill_id 为 0 表示未解锁）
    /// </summary>
    [ProtoContract]
    public class p_hero_skill
    {
        /// <summary>
        /// A zero skill_id has to be treated as an empty slot, not looked up as a skill.
        /// </summary>
        [ProtoMember(1)] public int skill_id;
    }

    /// <summary>
    /// 英雄的装备槽（子类型 10+序号；id 为物品id，tid 为物品类型id，空槽为 0）
    /// </summary>
    [ProtoContract]
    public class p_hero_equip
    {
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int tid;
    }

    /// <summary>
    /// 某种战斗的阵型
    /// </summary>
    [ProtoContract]
    public class p_hero_formation
    {
        /// <summary>
        /// heroid lists the heroes in the lineup for the battle kind named by type; protobuf keeps
        /// the order of repeated entries.
        /// </summary>
        [ProtoMember(1)] public int type;
        [ProtoMember(2)] public List<int> heroid = new List<int>();
    }

    /// <summary>
    /// 英雄在某种战斗中的当前状态
    /// </summary>
    [ProtoContract]
    public class p_hero_attr
    {
        /// <summary>
        /// These hp and energy values describe one battle kind's current state, separate from the
        /// hp and energy fields of p_hero.
        /// </summary>
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int hp;
        [ProtoMember(3)] public int energy;
    }

    [ProtoContract]
    public class m_hero_get_hero_list_toc
    {
        /// <summary>
        /// Assigning an entry to HeroInfo.heroData marks both of that HeroInfo's cached attribute
        /// sets dirty.
        /// </summary>
        [ProtoMember(1)] public List<p_hero> hero_list = new List<p_hero>();
    }

    [ProtoContract]
    public class m_hero_get_formation_toc
    {
        [ProtoMember(1)] public List<p_hero_formation> formation = new List<p_hero_formation>();
    }

    [ProtoContract]
    public class m_hero_equip_tos
    {
        [ProtoMember(1)] public int goods_id;
        [ProtoMember(2)] public int hero_id;
    }

    [ProtoContract]
    public class m_hero_equip_toc
    {
        [ProtoMember(1)] public int result;
        /// <summary>
        /// A HeroInfo updated from hero_new recomputes its attributes on the next read, because the
        /// heroData setter marks them dirty.
        /// </summary>
        [ProtoMember(2)] public List<p_hero> hero_new = new List<p_hero>();
        [ProtoMember(3)] public List<p_goods_goods_info> equip_change = new List<p_goods_goods_info>();
    }

    [ProtoContract]
    public class m_hero_unequip_tos
    {
        [ProtoMember(1)] public int goods_id;
        [ProtoMember(2)] public int hero_id;
    }

    [ProtoContract]
    public class m_hero_unequip_toc
    {
        [ProtoMember(1)] public int result;
        /// <summary>
        /// Same shape as m_hero_equip_toc, so the same code can apply either reply.
        /// </summary>
        [ProtoMember(2)] public List<p_hero> hero_new = new List<p_hero>();
        [ProtoMember(3)] public List<p_goods_goods_info> equip_change = new List<p_goods_goods_info>();
    }

    [ProtoContract]
    public class m_hero_upgrade_star_tos
    {
        [ProtoMember(1)] public int hero_id;
        /// <summary>
        /// HeroInfo.MaterialCurrent and MaterialNeeded hold the soul-stone counts shown for this
        /// upgrade; goods_list sends goods entries with the request.
        /// </summary>
        [ProtoMember(2)] public List<p_goods_list> goods_list = new List<p_goods_list>();
    }

    [ProtoContract]
    public class m_hero_upgrade_star_toc
    {
        /// <summary>
        /// A single reply reports three kinds of change: goods, heroes and player records.
        /// </summary>
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_goods_list> goods_change = new List<p_goods_list>();
        [ProtoMember(3)] public List<p_hero> hero_change = new List<p_hero>();
        [ProtoMember(4)] public List<p_player> player_change = new List<p_player>();
    }

    [ProtoContract]
    public class m_hero_use_card_tos
    {
        [ProtoMember(1)] public int goods_id;
        [ProtoMember(2)] public int goods_tid;
    }

    /// <summary>
    /// 使用英雄卡：得到新英雄（hero_change），或已有该英雄时得到灵魂石（goods_tid, goods_num）
    /// </summary>
    [ProtoContract]
    public class m_hero_use_card_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_hero> hero_change = new List<p_hero>();
        /// <summary>
        /// Per the summary, either hero_change holds the new hero, or goods_tid with goods_num
        /// gives the soul stones received instead.
        /// </summary>
        [ProtoMember(3)] public int goods_id;
        [ProtoMember(4)] public int card_goods_tid;
        [ProtoMember(5)] public int goods_tid;
        [ProtoMember(6)] public int goods_num;
    }

    [ProtoContract]
    public class m_hero_upgrade_skill_tos
    {
        /// <summary>
        /// skill_id names one of the hero's unlocked skills, a non-zero p_hero_skill.skill_id.
        /// </summary>
        [ProtoMember(1)] public int hero_id;
        [ProtoMember(2)] public int skill_id;
    }

    /// <summary>
    /// 技能升级：花一个技能点和金币
    /// </summary>
    [ProtoContract]
    public class m_hero_upgrade_skill_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_hero> hero_change = new List<p_hero>();
        /// <summary>
        /// hero_change holds the upgraded hero, and player_change the player record after the skill
        /// point and gold are spent.
        /// </summary>
        [ProtoMember(3)] public List<p_player> player_change = new List<p_player>();
    }

    /// <summary>
    /// 购买技能点：花钻石补满技能点
    /// </summary>
    [ProtoContract]
    public class m_hero_buy_skill_point_toc
    {
        [ProtoMember(1)] public int result;
        /// <summary>
        /// Only player changes come back, as buying skill points changes no hero.
        /// </summary>
        [ProtoMember(2)] public List<p_player> player_change = new List<p_player>();
    }
}
