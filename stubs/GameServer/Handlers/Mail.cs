using System.Threading;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>Mail: reading marks a mail read; claiming grants its coin, gold and goods and deletes it; a mail added while
    /// playing is pushed (16004). The list (16001) is the login's.</summary>
    public static class Mail
    {
        static readonly System.Collections.Generic.List<Timer> _timers = new System.Collections.Generic.List<Timer>();

        [Handles(PacketType.Mail_Read)]
        static void Read(Session s, m_mail_read_tos request)
        {
            t_mail_one mail = s.State.mails.Find(m => m.id == request.id);
            if (mail != null)
                mail.is_read = 1;
            s.Reply(PacketType.Mail_Read, new m_mail_read_toc { result = mail != null ? 1 : 0, id = request.id });
        }

        [Handles(PacketType.Mail_Attachments)]
        static void Attachments(Session s, m_mail_get_attachment_tos request)
        {
            t_mail_one mail = s.State.mails.Find(m => m.id == request.id);
            m_mail_get_attachment_toc reply = new m_mail_get_attachment_toc { id = request.id };
            if (mail == null)
            {
                s.Reply(PacketType.Mail_Attachments, reply);
                return;
            }
            s.State.Grant(mail.coin, mail.gold, 0, 0, null, null);
            foreach (t_mail_goods_one g in mail.mail_goods)
                s.State.Grant(g.goods_tid, g.goods_num);
            s.State.mails.Remove(mail);
            reply.result = 1;
            reply.is_del = 1;
            reply.player.Add(s.State.player);
            s.Reply(PacketType.Mail_Attachments, reply);
        }

        /// <summary>Adds a mail to the state (new id, sent now, unread) and tells the connected client.</summary>
        public static void Deliver(ServerHost host, t_mail_one mail)
        {
            lock (State.Lock)
            {
                int id = 0;
                foreach (t_mail_one m in host.State.mails)
                    id = System.Math.Max(id, m.id);
                mail.id = id + 1;
                mail.is_read = 0;
                mail.send_time = State.Now;
                host.State.mails.Add(mail);
            }
            host.Push(PacketType.Mail_Notify, new m_mail_has_new_toc { mail = mail });
        }

        /// <summary>The seed's later mails arrive after their delay.</summary>
        public static void Schedule(ServerHost host)
        {
            foreach (LaterMail later in host.State.mails_later)
            {
                LaterMail one = later;
                _timers.Add(new Timer(_ => { if (!host.Stopped) Deliver(host, one.mail); }, null, one.after * 1000, Timeout.Infinite));
            }
        }
    }
}
