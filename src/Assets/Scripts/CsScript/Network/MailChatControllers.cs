/*
 * Sends the mail requests, keyed by mail id, and maps the mail reply packets to models.
 * ChatController sends nothing; it only maps the two notice packet types to models. ChatController
 * sits outside the control namespace, but it still derives from control.Controller, so it goes to
 * MyNetManager on construction like the others.
 */
using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 邮件：读邮件、领附件；邮件列表和新邮件由服务器推送
    /// </summary>
    public partial class MailController
    {
        public void ReadMail(int id)
        {
            Net.Send((ushort)PacketType.Mail_Read, new proto.m_mail_read_tos { id = id });
        }

        public void GetAttachments(int id)
        {
            Net.Send((ushort)PacketType.Mail_Attachments, new proto.m_mail_get_attachment_tos { id = id });
        }

        protected override void Replies(PacketType type, ref Model model)
        {
            // Mail_List and Mail_Notify have no send method here; they get models only when they
            // arrive.
            switch (type)
            {
                case PacketType.Mail_List:
                    model = new MailListModel();
                    break;
                case PacketType.Mail_Read:
                    model = new MailReadModel();
                    break;
                case PacketType.Mail_Attachments:
                    model = new MailGetAttachmentsModel();
                    break;
                case PacketType.Mail_Notify:
                    model = new MailNotifyModel();
                    break;
            }
        }
    }
}

/// <summary>
/// 公告：游戏公告（模板）和GM公告，由服务器推送
/// </summary>
public partial class ChatController
{
    protected override void Replies(mypacket.PacketType type, ref model.Model model)
    {
        // Any other packet type leaves model unchanged, so it stays null.
        switch (type)
        {
            case mypacket.PacketType.Chat_Notice:
                model = new SystemNoticeModel();
                break;
            case mypacket.PacketType.Chat_GMNotice:
                model = new GMNoticeModel();
                break;
        }
    }
}
