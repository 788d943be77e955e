/*
 * Applies the result of strengthening an equipment item. On result 1, setData writes the new
 * strengthen level to the goods node, flags it dirty and updates the affected hero. It also logs
 * the cost and queues a player info model right away rather than in Update. Update passes the
 * message to the blacksmith UI when it is on top, and shows the server notice on failure.
 */
using UnityEngine;
namespace model
{	
		/// <summary>
		/// 装备强化.
		/// </summary>
		public class EquipStrengthenModel:Model
		{	
			GetPlayerInfoModel playerModel;
			proto.m_goods_strengthen_toc message;
			public EquipStrengthenModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				message = new proto.m_goods_strengthen_toc();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
				myDebug.ProtoLog(13003,message);
				
				if(message.result==1)
				{
					GoodsNode temp=mySingleton<MyGoodsManager>.Instance.Get(message.goods_id);
					temp.Strengthen=message.stren;
					temp.SetStrengthenDirty();
					
					if(message.hero_change.Count>0)
					{
						proto.p_hero heroInfo=message.hero_change[0];
						mySingleton<MyHeroManager>.Instance.UpdateHero(heroInfo);
					}	
					if(message.player.Count>0)
					{
						DC_MONEY_TYPE.DCStatLost("装备强化",message.player[0]);
						playerModel=new GetPlayerInfoModel();
						playerModel.setData(message.player[0]);
						mySingleton<MyModelManager>.Instance.AddModel(playerModel,false);
					}
				}
			}

			public override bool Update ()
			{
				if(message.result==1)
				{
					UIBase curr=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
					// Only the blacksmith screen receives a success result; with any other UI on
					// top, the success shows nothing.
					if(curr.Name==UIConfig.ui_Blacksmith)
					{
						(curr as UIBlacksmith).SetEquipStrenthenResult(message);
					}
				}
				else
				{
					mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
						mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
				}
				return false;
			}
		}
}
