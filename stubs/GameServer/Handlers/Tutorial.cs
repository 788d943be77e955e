using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Client values: the client saves a text under a key and reads all of them back after login.</summary>
    static class Tutorial
    {
        [Handles(PacketType.SetClientValue)]
        static void SetClientValue(Session s, m_player_set_client_value_tos request)
        {
            if (request.key <= 0)
            {
                s.Reply(PacketType.SetClientValue, new m_player_set_client_value_toc { result = 0, key = request.key });
                return;
            }
            p_client_value value = s.State.client_values.Find(v => v.key == request.key);
            if (value == null)
            {
                value = new p_client_value { key = request.key };
                s.State.client_values.Add(value);
            }
            value.value = request.value ?? "";
            s.Reply(PacketType.SetClientValue, new m_player_set_client_value_toc { result = 1, key = request.key });
        }

        [Handles(PacketType.GetClientValue)]
        static void GetClientValue(Session s)
        {
            m_player_get_client_value_toc reply = new m_player_get_client_value_toc();
            reply.values.AddRange(s.State.client_values);
            s.Reply(PacketType.GetClientValue, reply);
        }
    }
}
