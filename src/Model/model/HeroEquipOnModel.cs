/*
 * Applies the result of equipping a hero. On result 1, setData updates the hero from the first
 * hero_new entry and adds each changed equipment item to the goods manager. On failure, Update
 * shows the server notice. On success it closes an equipment or consumable hero picker on top,
 * then refreshes every shown UI in the layer.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;
namespace model
{
	/// <summary>
	/// 穿装备.
	/// </summary>
	public class HeroEquipOnModel : Model
	{
		/// <summary>
		/// Kept as a field because the message itself is local to setData and is gone by the time
		/// Update runs.
		/// </summary>
		int result;
		public HeroEquipOnModel()
		{
		}
		public override void setData (System.IO.MemoryStream stream)
		{
			m_hero_equip_toc message = new proto.m_hero_equip_toc ();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(12004,message);
			result = message.result;
			if(message.result==1)
			{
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
			if(topBase.Name==UIConfig.ui_HeroEquipList || topBase.Name==UIConfig.ui_ConsumableHeroList)
			{
				topBase.Close();
			}

			System.Collections.IEnumerator enumerator = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetUIList ().GetEnumerator ();
			while (enumerator.MoveNext())
			{
				UIBase temp=enumerator.Current as UIBase;
				if(!temp.IsShow)
					continue;
				// The else-if means a UI that is both a hero and a goods module gets only the hero
				// refresh.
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
