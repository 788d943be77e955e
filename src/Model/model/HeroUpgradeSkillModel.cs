/*
 * Handles two server replies for hero skills, skill upgrade and skill point purchase, each decoded
 * in setData and acted on in Update. On result 1, the first changed player, if there is one, is
 * passed into a GetPlayerInfoModel and queued with the model manager. The upgrade also passes its
 * hero changes to the hero manager. Update shows the server notice on failure and otherwise calls
 * HeroModules.Refresh, which updates the shown hero and goods UIs in the current layer.
 */
using UnityEngine;
using proto;
namespace model
{
	/// <summary>
	/// 英雄技能升级.
	/// </summary>
	public class HeroUpgradeSkillModel : Model
	{
		/// <summary>
		/// Set in setData and read in Update, so setData must run first; 1 means success.
		/// </summary>
		int result;
		public HeroUpgradeSkillModel()
		{
		}

		public override void setData (System.IO.MemoryStream stream)
		{
			m_hero_upgrade_skill_toc message = new m_hero_upgrade_skill_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(12008, message);

			result = message.result;
			if (message.result == 1)
			{
				if (message.player_change.Count > 0)
				{
					DC_MONEY_TYPE.DCStatLost("技能升级", message.player_change[0]);
					GetPlayerInfoModel playerModel = new GetPlayerInfoModel();
					playerModel.setData(message.player_change[0]);
					mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
				}
				// Hero changes are applied even when player_change is empty, unlike the player
				// update above.
				mySingleton<MyHeroManager>.Instance.UpdateHeros(message.hero_change);
			}
		}

		public override bool Update ()
		{
			if (result != 1)
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetServerNotice(result));
				return false;
			}
			HeroModules.Refresh();
			return false;
		}
	}

	/// <summary>
	/// 购买技能点.
	/// </summary>
	public class HeroBuySkillPointModel : Model
	{
		int result;
		public HeroBuySkillPointModel()
		{
		}

		public override void setData (System.IO.MemoryStream stream)
		{
			m_hero_buy_skill_point_toc message = new m_hero_buy_skill_point_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(12009, message);

			result = message.result;
			// A success with no player change still refreshes the UI in Update, but updates no
			// player data.
			if (message.result == 1 && message.player_change.Count > 0)
			{
				DC_MONEY_TYPE.DCStatLost("购买技能点", message.player_change[0]);
				GetPlayerInfoModel playerModel = new GetPlayerInfoModel();
				playerModel.setData(message.player_change[0]);
				mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
			}
		}

		public override bool Update ()
		{
			if (result != 1)
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetServerNotice(result));
				return false;
			}
			HeroModules.Refresh();
			return false;
		}
	}

	/// <summary>
	/// 刷新当前层里显示着的英雄界面和物品界面.
	/// </summary>
	public static class HeroModules
	{
		public static void Refresh()
		{
			if (mySingleton<MyUIManager>.Instance.UI_Control == null)
				return;
			System.Collections.IEnumerator enumerator = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetUIList ().GetEnumerator ();
			while (enumerator.MoveNext())
			{
				// Entries that are not a UIBase, or are hidden, are skipped. A UI implementing
				// both interfaces gets only the hero update, because that check comes first.
				UIBase temp = enumerator.Current as UIBase;
				if (temp == null || !temp.IsShow)
					continue;
				if (temp is IHeroModule)
				{
					(temp as IHeroModule).UpdateHeroModule();
				}
				else if (temp is IGoodsModule)
				{
					(temp as IGoodsModule).UpdateGoodsModule();
				}
			}
		}
	}
}
