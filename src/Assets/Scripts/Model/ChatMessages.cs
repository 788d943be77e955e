/*
 * Defines the two protobuf notice messages sent by the server. Fields are matched by their
 * ProtoMember numbers, so those numbers must stay in step with the server.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 20001 游戏公告：模板编号和替换模板里 {0}..{4} 的参数
    /// </summary>
    [ProtoContract]
    public class m_chat_notice_toc
    {
        [ProtoMember(1)] public int notice_id;
        [ProtoMember(2)] public List<string> args = new List<string>();
    }

    /// <summary>
    /// 20002 GM公告：文字和可选的网址
    /// </summary>
    [ProtoContract]
    public class m_chat_notice_string_toc
    {
        [ProtoMember(1)] public string notice_str;
        [ProtoMember(2)] public string link_str;
    }
}
