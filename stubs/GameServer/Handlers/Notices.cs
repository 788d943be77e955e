using System.Threading;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Notices the server raises by itself: a game notice from a template (20001) when something notable
    /// happens, and the GM notices of its data (20002), one every gm_notice_interval seconds.</summary>
    public static class Notices
    {
        static Timer _gm;
        static int _next;

        public static void System(ServerHost host, int noticeId, params string[] args)
        {
            m_chat_notice_toc notice = new m_chat_notice_toc { notice_id = noticeId };
            notice.args.AddRange(args);
            host.Push(PacketType.Chat_Notice, notice);
        }

        public static void Gm(ServerHost host, string text)
        {
            host.Push(PacketType.Chat_GMNotice, new m_chat_notice_string_toc { notice_str = text, link_str = "" });
        }

        /// <summary>Starts the GM notices and the later mails.</summary>
        [OnStart]
        public static void Start(ServerHost host)
        {
            int period = host.State.gm_notice_interval * 1000;
            _gm = new Timer(_ =>
            {
                if (!host.Stopped && host.State.gm_notices.Count > 0)
                    Gm(host, host.State.gm_notices[_next++ % host.State.gm_notices.Count]);
            }, null, period > 0 ? period : Timeout.Infinite, period > 0 ? period : Timeout.Infinite);
            Mail.Schedule(host);
        }
    }
}
