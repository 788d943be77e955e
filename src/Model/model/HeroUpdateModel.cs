/*
 * Carries no data; Update only refreshes the UIHeroes screen when it is the top UI of the current
 * layer.
 */
using UnityEngine;

namespace model
{	
	/// <summary>
	/// 刷新显示英雄
	/// </summary>
		public class HeroUpdateModel:Model
		{
			public HeroUpdateModel ()
			{
			}
			public override bool Update ()
			{
				if (mySingleton<MyUIManager>.Instance.UI_Control != null)
				{
					UIHeroes heroList=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer
						.GetTop() as UIHeroes;
					
					if(heroList!=null)
					{
						heroList.Refresh();
					}	
				}
				return false;
			}
		}
}
