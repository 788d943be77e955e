/*
 * Handles the server reply to taking equipment off a hero. setData decodes it and, on success,
 * updates the hero and adds the returned goods to the inventory. Update then shows a notice for a
 * failed result, or closes the equipment list and refreshes the visible panels, so it relies on
 * setData running first.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;
namespace model
{	
		/// <summary>
		/// 脱装备
		/// </summary>
		public class HeroEquipOffModel:Model
		{	
			/// <summary>
			/// Result code from the last reply; 1 means success, and any other value is looked up
			/// as a server notice.
			/// </summary>
			int result;
			public HeroEquipOffModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				m_hero_unequip_toc message = new proto.m_hero_unequip_toc ();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
				myDebug.ProtoLog(12005,message);
				
				result = message.result;
				if(message.result==1)
				{
					// Only the first hero in hero_new is applied.
					mySingleton<MyHeroManager>.Instance.UpdateHero(message.hero_new[0]);
					foreach(p_goods_goods_info goodsInfo in message.equip_change)
					{
						mySingleton<MyGoodsManager>.Instance.Add(goodsInfo);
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

				UIBase topBase=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
				// The equipment list is closed only when it is the topmost UI.
				if(topBase.Name==UIConfig.ui_HeroEquipList)
				{
					topBase.Close();
				}
				
				System.Collections.IEnumerator enumerator = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetUIList ().GetEnumerator ();
				while (enumerator.MoveNext())
				{
					UIBase temp=enumerator.Current as UIBase;
					if(!temp.IsShow)
					continue;

					// A panel implementing both interfaces gets only the hero refresh.
					if (temp is IHeroModule)
					{
						(temp as IHeroModule).UpdateHeroModule();
					}
					else if (temp is IGoodsModule)
					{
						(temp as IGoodsModule).UpdateGoodsModule();
					}
				}
				return false;
			}
		}
}
