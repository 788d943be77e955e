/*
 * Fills MyMailManager with the full mail list from the server message. Update then queues a
 * MailClickUpdateModel so that a mailbox on top redraws.
 */
using proto;

namespace model
{	
	/// <summary>
	///  邮件初始化.
	/// </summary>
		public class MailListModel : Model
		{
			public MailListModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				m_mail_list_toc message = new m_mail_list_toc();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
				myDebug.ProtoLog(16001,message);

				mySingleton<MyMailManager>.Instance.InitMailList(message.mail_list);

			}

			public override bool Update ()
			{
				mySingleton<MyModelManager>.Instance.AddModel(new MailClickUpdateModel(),false);
				return false;
			}
		}
}
