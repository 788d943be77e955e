/*
 * Handles account check and player info requests, filling replies from the session's state.
 */
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Login: any account is accepted (the stand-in checks no password or sign-in), then the player.</summary>
    static class Account
    {
        [Handles(PacketType.CheckAccount)]
        static void CheckAccount(Session s, m_account_check_tos request)
        {
            bool ok = !string.IsNullOrEmpty(request.accid);
            if (ok)
                s.State.account = request.accid;
            s.Reply(PacketType.CheckAccount, new m_account_check_toc { result = ok ? 1 : 0, role_id = ok ? s.State.player.id : 0 });
        }

        [Handles(PacketType.GetPlayerInfo)]
        static void GetPlayerInfo(Session s)
        {
            s.State.RegenEnergy();
            s.Reply(PacketType.GetPlayerInfo, new m_player_get_info_toc { player = s.State.player, server_time = State.Now });
        }
    }
}
