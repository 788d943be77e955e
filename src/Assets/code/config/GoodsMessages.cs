/*
 * Protocol-buffer contracts for the goods protocol: _tos types are requests the client sends, and
 * _toc types are the server's replies. Replies carry a result code plus the goods, hero and player
 * records that changed, for the client to apply. ProtoMember numbers are wire tags, so changing or
 * reusing one breaks compatibility with the other side. List fields start as empty lists, so a
 * message without entries yields an empty list rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
	/// <summary>
	/// 物品（hero_id 为穿着它的英雄，0 为在背包里）
	/// </summary>
	[ProtoContract]
	public class p_goods_goods_info
	{
		[ProtoMember(1)] public int goods_id;
		[ProtoMember(2)] public int goods_tid;
		[ProtoMember(3)] public int num;
		[ProtoMember(4)] public int stren;
		[ProtoMember(5)] public int star;
		[ProtoMember(6)] public int exp;
		[ProtoMember(7)] public int hero_id;
	}

	/// <summary>
	/// 物品id和数量（请求里是用掉的数量，回复里是剩下的数量）
	/// </summary>
	[ProtoContract]
	public class p_goods_list
	{
		[ProtoMember(1)] public int goods_id;
		[ProtoMember(2)] public int num;
	}

	[ProtoContract]
	public class m_goods_get_goods_list_tos
	{
		[ProtoMember(1)] public int location;
	}

	[ProtoContract]
	public class m_goods_get_goods_list_toc
	{
		[ProtoMember(1)] public List<p_goods_goods_info> goods_list = new List<p_goods_goods_info>();
	}

	/// <summary>
	/// 对某个英雄（hero_id，0 为不对英雄）使用 num 个物品
	/// </summary>
	[ProtoContract]
	public class t_goods_use_one
	{
		[ProtoMember(1)] public int goods_id;
		[ProtoMember(2)] public int hero_id;
		[ProtoMember(3)] public int num;
	}

	[ProtoContract]
	public class m_goods_use_tos
	{
		/// <summary>
		/// One request can use several goods, each with its own target hero and count.
		/// </summary>
		[ProtoMember(1)] public List<t_goods_use_one> goods_list = new List<t_goods_use_one>();
	}

	[ProtoContract]
	public class m_goods_use_toc
	{
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public List<p_player> player_change = new List<p_player>();
		[ProtoMember(3)] public List<p_goods_list> goods_change = new List<p_goods_list>();
		[ProtoMember(4)] public List<p_hero> hero_change = new List<p_hero>();
	}

	/// <summary>
	/// 把装备强化到 level 级（不超过玩家等级，金币不够时到付得起的等级为止）
	/// </summary>
	[ProtoContract]
	public class m_goods_strengthen_tos
	{
		[ProtoMember(1)] public int goods_id;
		[ProtoMember(2)] public int level;
	}

	[ProtoContract]
	public class m_goods_strengthen_toc
	{
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public int goods_id;
		/// <summary>
		/// The level actually reached, which can be lower than the requested level.
		/// </summary>
		[ProtoMember(3)] public int stren;
		[ProtoMember(4)] public List<p_hero> hero_change = new List<p_hero>();
		[ProtoMember(5)] public List<p_player> player = new List<p_player>();
	}

	[ProtoContract]
	public class m_goods_upgrade_star_tos
	{
		[ProtoMember(1)] public int goods_id;
		/// <summary>
		/// Goods spent on the star upgrade, each with the count used, following the request meaning
		/// of p_goods_list.
		/// </summary>
		[ProtoMember(2)] public List<p_goods_list> goods_list = new List<p_goods_list>();
	}

	[ProtoContract]
	public class m_goods_upgrade_star_toc
	{
		[ProtoMember(1)] public int result;
		/// <summary>
		/// The count left after the upgrade for each goods that changed.
		/// </summary>
		[ProtoMember(2)] public List<p_goods_list> goods_change = new List<p_goods_list>();
		/// <summary>
		/// goods_id, exp and star describe the upgraded item after the server has applied the
		/// change.
		/// </summary>
		[ProtoMember(3)] public int goods_id;
		[ProtoMember(4)] public int exp;
		[ProtoMember(5)] public int star;
		[ProtoMember(6)] public List<p_hero> hero_change = new List<p_hero>();
		[ProtoMember(7)] public List<p_player> player = new List<p_player>();
	}

	[ProtoContract]
	public class m_goods_shop_sell_tos
	{
		[ProtoMember(1)] public int goods_id;
		[ProtoMember(2)] public int num;
	}

	/// <summary>
	/// 出售：goods_change 为剩下的数量，player_change 为得到金币后的玩家
	/// </summary>
	[ProtoContract]
	public class m_goods_shop_sell_toc
	{
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public List<p_goods_list> goods_change = new List<p_goods_list>();
		[ProtoMember(3)] public List<p_player> player_change = new List<p_player>();
	}
}
