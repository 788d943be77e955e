/*
 * Loads the hero list from the server message through MyHeroManager.InitHeros. Update then
 * refreshes the UIHeroes screen only if it is the top UI of the current layer.
 */
using UnityEngine;

namespace model
{
	/// <summary>
	/// 英雄列表.
	/// </summary>
	public class HeroListModel : Model
	{
		public HeroListModel ()
		{
		}

		public override void setData (System.IO.MemoryStream stream)
		{
			proto.m_hero_get_hero_list_toc _message = new proto.m_hero_get_hero_list_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, _message, _message.GetType ());
			myDebug.ProtoLog(12001,_message);

			mySingleton<MyHeroManager>.Instance.InitHeros(_message);
		}

		public override bool Update ()
		{
			// Without a UI controller the refresh is skipped, though the hero data was already
			// stored.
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
