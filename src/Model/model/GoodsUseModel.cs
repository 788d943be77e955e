/*
 * Applies the effects of using an item. setData prepares the player change, sets each changed
 * goods count and updates all changed heroes in one call. Update queues the player model and
 * refreshes the hero list found by name. It also closes a shown consumable hero picker on top and
 * refreshes the backpack if it is on top.
 */
using UnityEngine;


namespace model
{	
	/// <summary>
	/// 物品使用.
	/// 使用消耗型英雄之后消耗的数据也是在用这里.
	/// 当使用的是消耗型英雄的时候,所通知的HERO也是可以消耗的英雄.....
	/// hero_tid,exp..所以通知的英雄表是一样的.......
	/// </summary>
		public class GoodsUseModel:Model
		{
			GetPlayerInfoModel playerModel;
			public GoodsUseModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				proto.m_goods_use_toc _message = new proto.m_goods_use_toc();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, _message, _message.GetType ());
				myDebug.ProtoLog(13002,_message);

				// playerModel stays null when no player change is sent, and Update checks for that
				// before queuing it.
				if(_message.player_change.Count>0)
				{
					DC_MONEY_TYPE.DCStatGain("使用物品",_message.player_change[0]);

					playerModel=new GetPlayerInfoModel();
					playerModel.setData(_message.player_change[0]);
				}
				foreach(proto.p_goods_list goods in _message.goods_change)
				{
					mySingleton<MyGoodsManager>.Instance.ChangeGoodsNumber(goods.goods_id,goods.num);
				}

				if(_message.hero_change.Count>0)
				{
					mySingleton<MyHeroManager>.Instance.UpdateHeros(_message.hero_change);
				}
			}
			
			public override bool Update ()
			{
				if(playerModel!=null)
				{
					mySingleton<MyModelManager>.Instance.AddModel(playerModel,false);
				}

				// update heroList
				if (mySingleton<MyUIManager>.Instance.UI_Control != null)
				{
					// The hero list is looked up by name anywhere in the layer, so it refreshes
					// even when other panels cover it.
					UIHeroes heroList=(UIHeroes)mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer
						.GetUIByName(UIConfig.ui_Heroes);
					if(heroList!=null)
					{
						heroList.Refresh();
					}

					//显示界面上面如果弹出了英雄选择界面 就去关闭它
					UIBase topBase=mySingleton<MyUIManager>
						.Instance.UI_Control.CurrentLayer.GetTop();
					// The picker is closed only when it is both the top UI and still shown.
					if(topBase!=null && topBase.Name==UIConfig.ui_ConsumableHeroList)
					{
						if(topBase.IsShow)
						{
							topBase.Close();
						}
					}

					// Only a backpack that is the top UI of the layer gets its goods view
					// refreshed.
					UIBackpack topBackpack=mySingleton<MyUIManager>
						.Instance.UI_Control.CurrentLayer.GetTop() as UIBackpack;
					if(topBackpack!=null)
					{
						topBackpack.UpdateGoodsModule();
					}
				}
				
				return false;
			}
		}
}
