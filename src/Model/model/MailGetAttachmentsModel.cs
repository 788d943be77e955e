/*
 * Handles collecting a mail's attachments. On result 1, setData tells MyMailManager which mail was
 * collected and whether it was deleted. It also logs the gain, prepares a player info model and
 * requests the backpack list. Update queues a mailbox refresh and, if one was prepared, the player
 * model.
 */
using proto;
using UnityEngine;

namespace model
{	
	/// <summary>
	/// 邮件领取
	/// </summary>
		public class MailGetAttachmentsModel	:Model
		{	
			GetPlayerInfoModel playerModel;
			public MailGetAttachmentsModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				m_mail_get_attachment_toc message =new m_mail_get_attachment_toc();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
				myDebug.ProtoLog(16003,message);
				
				if(message.result==1)
				{
					// is_del 0 becomes false and any other value becomes true.
					mySingleton<MyMailManager>.Instance.CheckOnFetchAttachments(message.id,message.is_del==0?false:true);
					if(message.player.Count>0)
					{
						DC_MONEY_TYPE.DCStatGain("邮箱领取",message.player[0]);

						playerModel=new GetPlayerInfoModel();
						playerModel.setData(message.player[0]);
					}
					mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
				}
			}
			
			public override bool Update ()
			{
				mySingleton<MyModelManager>.Instance.AddModel(new MailClickUpdateModel(),false);
				if(playerModel!=null)
				{
					mySingleton<MyModelManager>.Instance.AddModel(playerModel,false);
				}
				return false;
			}
		}
}
