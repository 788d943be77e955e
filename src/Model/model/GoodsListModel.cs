/*
 * Replaces the local goods data with the full list sent by the server. Update then walks every UI
 * in the current layer, shown or hidden, and calls UpdateGoodsModule on each one that implements
 * IGoodsModule. This way every goods view in the layer redraws, not just the top one.
 */
using UnityEngine;
namespace model
{		/// <summary>
		/// 物品列表.
		/// </summary>
		public class GoodsListModel: Model
		{
			public GoodsListModel ()
			{
			}

			public override void setData (System.IO.MemoryStream stream)
			{
				proto.m_goods_get_goods_list_toc _message = new proto.m_goods_get_goods_list_toc();
				mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, _message, _message.GetType ());
				myDebug.ProtoLog(13001,_message);
				//add good to backpack
				mySingleton<MyGoodsManager>.Instance.Init(_message.goods_list);
			}
			
			public override bool Update ()
			{
				if (mySingleton<MyUIManager>.Instance.UI_Control != null)
				{
					System.Collections.IEnumerator enumerator = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetUIList().GetEnumerator();
					while (enumerator.MoveNext())
					{
						if (enumerator.Current is IGoodsModule)
						{
							(enumerator.Current as IGoodsModule).UpdateGoodsModule();
						}
					}
				}
				return false;
			}
		}
}
