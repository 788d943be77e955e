/*
 * Applies the server's answer to using a hero card and shows the outcome in the card panel. On
 * success with a hero change, setData updates the hero through MyHeroManager and keeps the
 * returned HeroInfo. Update needs UICardAcquired on top. It shows either the hero or the soul
 * stones, or marks the card as unused on failure.
 */
using UnityEngine;
using proto;
namespace model
{
	public class HeroCardModel : Model 
	{
		proto.m_hero_use_card_toc message;
		HeroInfo heroInfo;
		
		public HeroCardModel ()
		{
		}

		public override void setData (System.IO.MemoryStream stream)
		{
			message = new m_hero_use_card_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(12007,message);
			if (message.result == 1)
			{
				if(message.hero_change.Count>0)
				{
					heroInfo =mySingleton<MyHeroManager>.Instance.UpdateHero(message.hero_change[0]);
				}
			}
		}
		
		public override bool Update ()
		{
			UICardAcquired page = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop() as UICardAcquired;
			if(page==null)
			{
				myDebug.LogError("英雄卡错误","None");
				return false;
			}
			if(message.result==1)
			{//如果使用英雄卡成功
				// The panel must still show this card, matched in one of two ways. Either its id
				// equals goods_id, or it is an entry with id 0 whose type id equals card_goods_tid
				// (for example, Current.Id 0, TypeId 7 and card_goods_tid 7 match).
				if(page.Current!=null && //如果 当前UICardAcquired没有被清空
				   (page.Current.Id==message.goods_id || //多张卡的情况下
				   (page.Current.Id==0 && message.card_goods_tid == page.Current.TypeId)) //1次开多张 钻石卡 使用完后 显示后面一张不同钻石卡  等处理
				  )
				{
					// A positive goods id has its count set to 0 in the goods manager.
					if(message.goods_id>0)
					{
						mySingleton<MyGoodsManager>.Instance.ChangeGoodsNumber(message.goods_id,0);
					}

					// heroInfo is only set in setData when hero_change was not empty, the same
					// test used here.
					if(message.hero_change.Count>0)
					{
						page.ShowHero(heroInfo);
					}
					else
					{
						//显示英雄灵魂卡
						page.ShowHeroStones(message.goods_tid,message.goods_num);
					}
				}
				else
				{
					myDebug.LogError("card panel error","None");
				}
			}
			else
			{
				page.SetCardUsed(false);
			}
			return false;
		}
	}
}
