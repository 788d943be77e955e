/*
 * Protobuf contracts for mail: a single mail with its coin, gold and goods attachments, plus the
 * messages for the mail list, reading, claiming attachments and new-mail pushes. The ProtoMember
 * numbers are the wire field tags, so changing or reusing one breaks decoding of server messages.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 一封邮件：附件是物品（goods_tid 1-5 是货币）和金币、元宝
    /// </summary>
    [ProtoContract]
    public class t_mail_one
    {
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int is_read;
        [ProtoMember(3)] public int send_time;
        [ProtoMember(4)] public string title;
        [ProtoMember(5)] public string content;
        [ProtoMember(6)] public string from;
        [ProtoMember(7)] public int coin;
        [ProtoMember(8)] public int gold;
        /// <summary>
        /// Lists start as empty lists rather than null, so a message with no entries still decodes
        /// to an empty list.
        /// </summary>
        [ProtoMember(9)] public List<t_mail_goods_one> mail_goods = new List<t_mail_goods_one>();
    }

    [ProtoContract]
    public class t_mail_goods_one
    {
        [ProtoMember(1)] public int goods_tid;
        [ProtoMember(2)] public int goods_num;
    }

    /// <summary>
    /// 16001 邮件列表（登录后服务器推送）
    /// </summary>
    [ProtoContract]
    public class m_mail_list_toc
    {
        [ProtoMember(1)] public List<t_mail_one> mail_list = new List<t_mail_one>();
    }

    [ProtoContract]
    public class m_mail_read_tos
    {
        [ProtoMember(1)] public int id;
    }

    /// <summary>
    /// 16002 读邮件：is_del 非0时邮件已删除（没有附件的邮件读后删除）
    /// </summary>
    [ProtoContract]
    public class m_mail_read_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int id;
        /// <summary>
        /// Test against zero: any nonzero value means the mail is gone and should be dropped from
        /// the local list.
        /// </summary>
        [ProtoMember(3)] public int is_del;
    }

    [ProtoContract]
    public class m_mail_get_attachment_tos
    {
        [ProtoMember(1)] public int id;
    }

    /// <summary>
    /// 16003 领取附件：is_del 非0时邮件已删除；变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_mail_get_attachment_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int id;
        [ProtoMember(3)] public int is_del;
        /// <summary>
        /// May be empty; check Count before reading the first player.
        /// </summary>
        [ProtoMember(4)] public List<p_player> player = new List<p_player>();
    }

    /// <summary>
    /// 16004 新邮件（服务器推送）
    /// </summary>
    [ProtoContract]
    public class m_mail_has_new_toc
    {
        [ProtoMember(1)] public t_mail_one mail;
    }
}
