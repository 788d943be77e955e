/*
 * Shows a goods item in the card reveal panel. Update reuses a UICardAcquired already on top, or
 * else creates a new layer and opens one. HeroCardGoods must be set before the model is queued.
 */
using UnityEngine;

namespace model
{
	/// <summary>
	/// 显示英雄卡.
	/// </summary>
	public class HeroCardShowModel : Model
	{
		public GoodsNode HeroCardGoods;
		
		public HeroCardShowModel ()
		{
		}

		public override bool Update ()
		{
			UICardAcquired panel=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop()as UICardAcquired;
			if(panel==null)
			{
				mySingleton<MyUIManager>.Instance.UI_Control.CreateLayer();
				panel=mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_CardAcquired) as UICardAcquired;
			}
			panel.ShowCardAcquired(HeroCardGoods);

			return false;
		}
	}
}
