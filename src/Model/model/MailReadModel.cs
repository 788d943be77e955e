/*
 * Marks a mail as read through MyMailManager.CheckOnRead when result is 1, passing is_del as a
 * flag where 0 is false and anything else is true. Update queues a mailbox refresh whatever the
 * result.
 */
using proto;

namespace model
{	
		/// <summary>
		/// 查阅邮箱
		/// </summary>
		public class MailReadModel:Model
		{
			public MailReadModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				m_mail_read_toc message =new m_mail_read_toc();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
				myDebug.ProtoLog(16002,message);

				if(message.result==1)
				{
					mySingleton<MyMailManager>.Instance.CheckOnRead(message.id,message.is_del==0?false:true);
				}
			}

			public override bool Update ()
			{
				mySingleton<MyModelManager>.Instance.AddModel(new MailClickUpdateModel(),false);
				return false;
			}
		}
}
