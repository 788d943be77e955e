/*
 * Records which dungeon chests have been collected and refreshes the dungeon UI. The chest ids
 * arrive in one of two ways: as a deserialized server message in setData(stream), or as an id list
 * that DungeonChestOpenModel already holds. Either way they go to MyDungeonManager.SetChestGetted.
 * Update then refreshes the top UI only if it implements IDungeonModule.
 */
using UnityEngine;

namespace model
{
	/// <summary>
	/// 玩家进入副本后，显示副本信息
	/// </summary>
	public class DungeonChestStateModel : Model
	{
		proto.m_dungeon_treasure_state_toc message;
		public DungeonChestStateModel()
		{
		}
		public override void setData (System.IO.MemoryStream stream)
		{
			message = new proto.m_dungeon_treasure_state_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(14006,message);
			mySingleton<MyDungeonManager>.Instance.SetChestGetted(message.treasure_id_got);
		}
		/// <summary>
		/// Lets another model pass an id list it already has, without reparsing a stream.
		/// </summary>
		public void setData (System.Collections.Generic.List<int> list)
		{
			mySingleton<MyDungeonManager>.Instance.SetChestGetted(list);
		}
		public override bool Update ()
		{
			if(mySingleton<MyUIManager>.Instance.UI_Control!=null)
			{
				if(mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer!=null)
				{
					IDungeonModule temp=mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop()as IDungeonModule;
					if(temp!=null)
					{
						temp.UpdateDungeonModule();
					}
				}
			}
			return false;
		}
		
	}
}
