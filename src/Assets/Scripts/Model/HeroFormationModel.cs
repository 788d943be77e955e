/*
 * Deserializes the hero formation sent by the server and passes the whole message to
 * MyHeroManager.InitHeroFormation; Update has no UI work.
 */
using UnityEngine;

namespace model
{
	public class HeroFormationModel : Model
	{
		public HeroFormationModel()
		{
		}
		public override void setData (System.IO.MemoryStream stream)
		{
			proto.m_hero_get_formation_toc message = new proto.m_hero_get_formation_toc ();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(12002,message);
			mySingleton<MyHeroManager>.Instance.InitHeroFormation(message);
		}
		public override bool Update ()
		{
			return false;
		}
	}
}
