/*
 * Applies the result of raising an equipment item's star level. On result 1, setData sets each
 * changed goods count and writes the new exp and star to the item if it is still found. It also
 * updates the affected hero, logs the cost and queues a player info model. Update forwards the
 * message to the blacksmith UI when it is on top, and shows the server notice for any other
 * result.
 */
using UnityEngine;
namespace model
{
	/// <summary>
	/// 装备升级
	/// </summary>
	public class EquipUpgradeModel:Model
	{	
		GetPlayerInfoModel playerModel;
		proto.m_goods_upgrade_star_toc message;
		public EquipUpgradeModel()
		{
		}
		
		public override void setData (System.IO.MemoryStream stream)
		{
			message=new proto.m_goods_upgrade_star_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(13004,message);
			
			if(message.result==1)
			{
				foreach(proto.p_goods_list goods in message.goods_change)
				{
					// Each entry sets that goods item's count to the num the server sent.
					mySingleton<MyGoodsManager>.Instance.ChangeGoodsNumber(goods.goods_id,goods.num);
				}
				GoodsNode temp=mySingleton<MyGoodsManager>.Instance.Get(message.goods_id);
				if(temp!=null)
				{
					temp.Exp=message.exp;
					temp.Star=message.star;
					temp.SetBaseDirty();
				}
				if(message.hero_change.Count>0)
				{
					proto.p_hero heroInfo=message.hero_change[0];
					mySingleton<MyHeroManager>.Instance.UpdateHero(heroInfo);
				}	
				if(message.player.Count>0)
				{
					DC_MONEY_TYPE.DCStatLost("装备升星",message.player[0]);
					playerModel=new GetPlayerInfoModel();
					playerModel.setData(message.player[0]);
					mySingleton<MyModelManager>.Instance.AddModel(playerModel,false);
				}
			}
		}
		
		public override bool Update ()
		{	
			UIBase curr=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
			// A success while another UI is on top falls through both branches and shows nothing.
			if(message.result==1 && curr.Name==UIConfig.ui_Blacksmith)
			{
				(curr as UIBlacksmith).SetEquipUpgradeResult(message);
			}
			else if(message.result!=1)
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
					mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
			}
			return false;
		}
	}
}
