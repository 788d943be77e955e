/*
 * Lets the server store small key/value strings for the client, which the tutorial system uses to
 * keep its progress. PlayerController.SetClientValue and GetClientValue send the requests.
 * TutorialReplies maps each reply's packet type to a model, and the model's setData decodes the
 * protobuf body. For the get reply, Update then hands the decoded list to MyTutorialManager; set
 * replies only log a failure.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 服务器为客户端保存的一个值
    /// </summary>
    [ProtoContract]
    public class p_client_value
    {
        [ProtoMember(1)] public int key;
        [ProtoMember(2)] public string value;
    }

    [ProtoContract]
    public class m_player_set_client_value_tos
    {
        [ProtoMember(1)] public int key;
        [ProtoMember(2)] public string value;
    }

    [ProtoContract]
    public class m_player_set_client_value_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int key;
    }

    [ProtoContract]
    public class m_player_get_client_value_tos
    {
    }

    [ProtoContract]
    public class m_player_get_client_value_toc
    {
        [ProtoMember(1)] public List<p_client_value> values = new List<p_client_value>();
    }
}

namespace model
{
    using proto;

    /// <summary>
    /// 保存客户端值的回复（11011）
    /// </summary>
    public class SetClientValueModel : Model
    {
        public override void setData(MemoryStream stream)
        {
            m_player_set_client_value_toc message = new m_player_set_client_value_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11011, message);
            // Any result other than 1 counts as failure, and the key from the reply is logged so
            // the failed value can be identified; nothing is retried or reported further.
            if (message.result != 1)
            {
                myDebug.LogError("SetClientValue failed: key " + message.key + " result " + message.result);
            }
        }

        public override bool Update()
        {
            return false;
        }
    }

    /// <summary>
    /// 客户端值（11012）：引导进度
    /// </summary>
    public class GetClientValueModel : Model
    {
        /// <summary>
        /// Null until setData runs; Update passes it on unchanged, so setData has to run first.
        /// </summary>
        private List<p_client_value> _values;

        public override void setData(MemoryStream stream)
        {
            m_player_get_client_value_toc message = new m_player_get_client_value_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11012, message);
            // Keeps a reference to the message's own list rather than a copy.
            _values = message.values;
        }

        public override bool Update()
        {
            // The tutorial manager receives every stored value at once, not a single key.
            mySingleton<MyTutorialManager>.Instance.SetClientValues(_values);
            return false;
        }
    }
}

namespace control
{
    using mypacket;
    using model;

    public partial class PlayerController
    {
        /// <summary>
        /// 让服务器保存一个客户端值
        /// </summary>
        public void SetClientValue(int key, string value)
        {
            // Nothing comes back from this call; the outcome arrives later as a SetClientValue
            // reply handled by SetClientValueModel.
            Net.Send((ushort)PacketType.SetClientValue, new proto.m_player_set_client_value_tos
            {
                key = key,
                value = value
            }, false);
        }

        /// <summary>
        /// 取服务器保存的全部客户端值
        /// </summary>
        public void GetClientValue()
        {
            // The request has no fields; the reply carries all stored values and is handled by
            // GetClientValueModel.
            Net.Send((ushort)PacketType.GetClientValue, new proto.m_player_get_client_value_tos(), false);
        }

        /// <summary>
        /// Sets model only for the two packet types of this file; for any other type, model keeps
        /// the value it was passed with.
        /// </summary>
        partial void TutorialReplies(PacketType type, ref Model model)
        {
            switch (type)
            {
                case PacketType.SetClientValue:
                    model = new SetClientValueModel();
                    break;
                case PacketType.GetClientValue:
                    model = new GetClientValueModel();
                    break;
            }
        }
    }
}
