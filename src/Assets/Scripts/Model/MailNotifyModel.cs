/*
 * Adds a newly arrived mail from the server message to MyMailManager. Update then queues a
 * MailClickUpdateModel so that the mailbox redraws if it is the top UI.
 */
using proto;

namespace model
{	
	/// <summary>
	///  新邮箱通知
	/// </summary>
		public class MailNotifyModel:Model
		{
			public MailNotifyModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				m_mail_has_new_toc message =new m_mail_has_new_toc();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
				myDebug.ProtoLog(16004,message);

				mySingleton<MyMailManager>.Instance.AddMail(message.mail);

			}

			public override bool Update ()
			{
				mySingleton<MyModelManager>.Instance.AddModel(new MailClickUpdateModel(),false);
				return false;
			}
		}
}
