/*
 * Applies the result of raising a hero's star level and plays the upgrade effect. On result 1,
 * setData sets the first changed goods count and swaps the hero's data for the new data, keeping
 * the old data for comparison. It also logs the cost and queues a player info model. On failure,
 * Update shows the server notice. Otherwise it plays the effect on the hero detail screen and
 * refreshes the top UI.
 */
using UnityEngine;
using proto;
namespace model
{
	/// <summary>
	/// 英雄升星
	/// </summary>
		public class HeroUpgradeStarModel:Model
		{	proto.p_hero last_hero_info;
			proto.p_hero current_hero_info;
			HeroInfo heroInfo;
			int result;
			GetPlayerInfoModel playerModel;
			public HeroUpgradeStarModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				m_hero_upgrade_star_toc message = new proto.m_hero_upgrade_star_toc ();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
				myDebug.ProtoLog(12006,message);

				result = message.result;
				if(message.result==1)
				{
					if(message.goods_change.Count>0)
					{
						mySingleton<MyGoodsManager>.Instance.ChangeGoodsNumber(message.goods_change[0].goods_id,message.goods_change[0].num);
					}
					if(message.hero_change.Count>0)
					{
						heroInfo =mySingleton<MyHeroManager>.Instance.getHeroInfo(message.hero_change[0].id);
						// The old data must be read before the next line replaces it.
						last_hero_info=heroInfo.heroData;
						heroInfo.heroData=message.hero_change[0];
						current_hero_info=heroInfo.heroData;
						heroInfo.SetHeroDirty();
						heroInfo.SetEquipDirty();
					}
					if(message.player_change.Count>0)
					{
						DC_MONEY_TYPE.DCStatLost("英雄升星",message.player_change[0]);
						proto.p_player player=message.player_change[0];
						playerModel=new GetPlayerInfoModel();
						playerModel.setData(player);
						mySingleton<MyModelManager>.Instance.AddModel(playerModel,false);
					}
				}
			}
			public override bool Update ()
			{
				if(result!=1)
				{
					mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetServerNotice(result));
					return false;
				}
				UIBase page=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
				if(page.Name==UIConfig.ui_HeroDetail)
				{
					((UIHeroDetails)page).ShowUpgradeEffect(heroInfo,last_hero_info,current_hero_info);
				}
				
				UIBase top=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
				if(top.IsShow)
				{
					if (top is IHeroModule)
					{
						(top as IHeroModule).UpdateHeroModule();
					}

					// A separate if rather than else-if, so a UI that implements both interfaces
					// gets both refreshes.
					if (top is IGoodsModule)
					{
						(top as IGoodsModule).UpdateGoodsModule();
					}
				}
				return false;
			}
		}
}
