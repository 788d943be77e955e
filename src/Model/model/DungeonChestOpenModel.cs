/*
 * Handles opening a dungeon chest. setData marks the collected chest ids, and when a player change
 * is sent it logs the gain and prepares a GetPlayerInfoModel. On result 1, Update queues a
 * DungeonChestStateModel built from the same id list, requests the backpack list and shows the
 * chest's configured awards. Otherwise it shows the server notice.
 */
using UnityEngine;

namespace model
{
	public class DungeonChestOpenModel : Model
	{
		proto.m_dungeon_treasure_open_toc		message;
		GetPlayerInfoModel						playerModel;
		public DungeonChestOpenModel () 
		{
		}
		public override void setData (System.IO.MemoryStream stream)
		{
			message = new proto.m_dungeon_treasure_open_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(14007, message);
			mySingleton<MyDungeonManager>.Instance.SetChestGetted(message.treasure_id_got);
			if(message.player.Count>0)
			{
				DC_MONEY_TYPE.DCStatGain("副本宝箱",message.player[0]);
				playerModel=new GetPlayerInfoModel();
				playerModel.setData(message.player[0]);
			}
		}
		
		public override bool Update ()
		{
			if(message.result==1)
			{
				DungeonChestStateModel model=new DungeonChestStateModel();
				model.setData(message.treasure_id_got);
				mySingleton<MyModelManager>.Instance.AddModel(model,false);	

				mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
				//显示提示
				DungeonChestConfig config=mySingleton<MyDungeonManager>.Instance.GetChestConfig(message.treasure_id);
				if(config!=null)
				{
					AwardData awards=new AwardData();
					// The arrays are cloned so AwardData works on its own copies, not the config's
					// arrays, before converting goods to money.
					awards.goods_num=(int[])config.goods_num.Clone();
					awards.goods_tid=(int[])config.goods_tid.Clone();
					awards.ConvertGoodsToMoney();
					UIAwardPanel awardPanel=mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_AwardPanel) as UIAwardPanel;
					awardPanel.SetTitle(mySingleton<MyLanguageManager>.Instance.GetSysText("tower_award_title"));
					awardPanel.SetAwards(awards);
				}
			}
			else
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
			}
			// Same test as in setData, so playerModel is always set when it is queued here,
			// whatever the result.
			if(message.player.Count>0)
			{
				mySingleton<MyModelManager>.Instance.AddModel(playerModel,false);
			}
			return false;
		}
	}
}
