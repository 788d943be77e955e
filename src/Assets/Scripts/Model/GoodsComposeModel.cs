/*
 * Handles the server reply to combining goods into a new item. On result 1, setData logs the
 * currency loss and prepares a GetPlayerInfoModel from the first player change. Update then queues
 * that model and shows a card reveal when the produced goods is a hero card. It also refreshes the
 * top goods UI and requests the backpack list again. Any other result is shown as a server notice
 * text.
 */
using UnityEngine;

namespace model
{
	public class GoodsComposeModel : Model
	{
		/// <summary>
		/// Kept from setData so that Update can read result, compose_id and goods_id, which means
		/// setData must run first.
		/// </summary>
		proto.m_goods_compose_toc	message;
		GetPlayerInfoModel			playerModel;
		public GoodsComposeModel ()
		{
		}
		public override void setData (System.IO.MemoryStream stream)
		{
			message = new proto.m_goods_compose_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(13011,message);

			if(message.result==1)
			{
				DC_MONEY_TYPE.DCStatLost("物品合成",message.player_change[0]);
				playerModel=new GetPlayerInfoModel();
				playerModel.setData(message.player_change[0]);
			}
		}
		public override bool Update ()
		{
			if(message.result==1)
			{
				mySingleton<MyModelManager>.Instance.AddModel(playerModel,false);
				// The compose config gives the produced goods type id, and that goods config's
				// type picks the branch. Only HeroCard has a case; other types skip the card
				// reveal.
				ComposeConfig config=mySingleton<MyGoodsManager>.Instance.GetComposeConfig(message.compose_id);
				if(config!=null)
				{
					GoodsConfig goodsConfig=mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(config.goods_tid);
					GoodsType type=goodsConfig.type;
					switch(type)
					{
					case GoodsType.HeroCard:
					{
						HeroCardShowModel model=new HeroCardShowModel();
						model.HeroCardGoods=new GoodsNode().Init(message.goods_id,config.goods_tid,1,0,1,0,
			                                                         mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(config.goods_tid));
						mySingleton<MyModelManager>.Instance.AddModel(model,false);
						break;
					}
					}
				}
				//update goodslist
				IGoodsModule curr=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop() as IGoodsModule;
				if(curr!=null)
				{
					curr.UpdateGoodsModule();
				}
				mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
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
