/*
 * Handles the server's reply to selling goods. setData decodes it and, on result 1, applies each
 * goods count change and passes the first changed player into a new GetPlayerInfoModel queued with
 * the model manager. Update then shows the server notice for any other result. On success it
 * closes the sell window if that window is the shown top UI, and refreshes every goods module in
 * the current layer.
 */
using UnityEngine;
using proto;
namespace model
{
	/// <summary>
	/// 物品出售.
	/// </summary>
	public class GoodsSellModel : Model
	{
		/// <summary>
		/// Carries the decoded result from setData to Update: 1 is success, and any other value is
		/// looked up as a server notice.
		/// </summary>
		int result;
		public GoodsSellModel()
		{
		}

		public override void setData (System.IO.MemoryStream stream)
		{
			m_goods_shop_sell_toc message = new m_goods_shop_sell_toc();
			mySingleton<MyNetManager>.Instance.serizlizer.Deserialize (stream, message, message.GetType ());
			myDebug.ProtoLog(13008, message);

			result = message.result;
			if (message.result == 1)
			{
				foreach (p_goods_list goods in message.goods_change)
				{
					mySingleton<MyGoodsManager>.Instance.ChangeGoodsNumber(goods.goods_id, goods.num);
				}
				if (message.player_change.Count > 0)
				{
					DC_MONEY_TYPE.DCStatGain("物品出售", message.player_change[0]);
					GetPlayerInfoModel playerModel = new GetPlayerInfoModel();
					playerModel.setData(message.player_change[0]);
					mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
				}
			}
		}

		public override bool Update ()
		{
			if (result != 1)
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetServerNotice(result));
				return false;
			}
			if (mySingleton<MyUIManager>.Instance.UI_Control == null)
				return false;

			//关闭出售框，刷新背包
			UIBase topBase = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
			// Only the top UI of the current layer is checked, so a sell window under another UI
			// stays open.
			if (topBase != null && topBase.Name == UIConfig.ui_GoodsSell && topBase.IsShow)
			{
				topBase.Close();
			}
			System.Collections.IEnumerator enumerator = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetUIList ().GetEnumerator ();
			while (enumerator.MoveNext())
			{
				if (enumerator.Current is IGoodsModule)
				{
					(enumerator.Current as IGoodsModule).UpdateGoodsModule();
				}
			}
			return false;
		}
	}
}
