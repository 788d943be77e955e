/*
 * Redraws the mailbox only when UIMailbox is the top UI; the other mail models queue it after
 * changing mail data.
 */
using proto;

namespace model
{
	/// <summary>
	/// 更新邮件
	/// </summary>
	public class MailClickUpdateModel : Model
	{
		public MailClickUpdateModel ()
		{
		}

		public override bool Update ()
		{
			UIMailbox page=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop()as UIMailbox;
			if(page!=null)
			{
				page.UpdateMailbox();
			}
			return false;
		}
	}
}
