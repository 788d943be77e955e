/*
 * Decodes the account check reply and, only when result is 1, either resends reconnect data for a
 * player who is already logged in or requests player info and reports a registered login to
 * DCAccount.
 */
using System.IO;
using UnityEngine;

namespace model {
    using proto;

	public class CheckCountModel : Model
	{

		public CheckCountModel()
		{
		}

		public override void setData(MemoryStream stream)
		{
			m_account_check_toc message = new m_account_check_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
				stream, 
				message, 
				message.GetType());

			if(message.result == 1)
			{
				if(mySingleton<MyNetManager>.Instance.isLogin)
				{
                    //断线重连
					mySingleton<MyNetManager>.Instance.ReconnectSend();
				}
				else
				{
					//向服务端注册角色
					mySingleton<MyNetManager>.Instance.playerController.GetPlayerInfo();
					DCAccount.login(message.role_id.ToString());
					DCAccount.setAccountType(DCAccountType.Registered);
					// The server label is the server id with a fixed suffix appended.
					DCAccount.setGameServer(mySingleton<UserInfo>.Instance.server_id + "服");
				}
			}
		}

		public override bool Update()
		{
			return false;
		}
	}
}
