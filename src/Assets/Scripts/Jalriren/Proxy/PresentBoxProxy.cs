/*
 * Keeps the shared present list in Core.App.core.presentVOs in line with the server's present box.
 * UpdatePresentBox replaces the list with the server's copy. Receiving one or all presents posts
 * to the server, reloads the inventory through InventoryProxy, and only then removes that entry or
 * clears the list before calling back. Each PresentVO carries an ItemVO holding just the item code
 * taken from attach_code.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
	public class PresentBoxProxy : BaseProxy
	{
		public PresentBoxProxy()
		{
		}

		// ------------------------------------------------------------
		/// <summary>
		/// プレゼントボックスを更新する
		/// </summary>
		public void UpdatePresentBox( System.Action callback )
		{
			loader.GetJSON("/api/present_boxes.json", null,
			               delegate(JsonData json) {
				// The whole list is replaced rather than merged with the old one.
				Core.App.core.presentVOs = BuildPresentVOs( json );
				callback();
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// プレゼントを取得する
		/// </summary>
		public void ReceivePresent( PresentVO vo, System.Action callback )
		{
			loader.PostJSON("/api/present_boxes/" + vo.id + "/receive.json", null,
			delegate(JsonData json) {
				// The local list is changed only after the inventory reload finishes, so the item
				// reaches the inventory before it leaves the present list.
				Core.App.proxy.inventoryProxy.LoadInventory(() => {
					Core.App.core.presentVOs.Remove(vo);
					callback();
				});
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// プレゼントを全部取得する
		/// </summary>
		public void ReceiveAllPresent( System.Action callback )
		{
			loader.PostJSON("/api/present_boxes/receive_all.json", null,
				delegate(JsonData json) {
					Core.App.proxy.inventoryProxy.LoadInventory(() => {
						Core.App.core.presentVOs.Clear();
						callback();
					});
				}, null);
		}

		//-------------------------------------------------------------------------------------
		private PresentVO BuildPresentVO( JsonData json )
		{
			PresentVO vo = new PresentVO();

			//basic
			json2vo(vo, json);

			// Only item_code is set on the ItemVO, taken from attach_code; every other item field
			// stays at its default.
			ItemVO itemVO = new ItemVO();
			itemVO.item_code = vo.attach_code;
			vo.itemVO = itemVO;

			return vo;
		}

		//-------------------------------------------------------------------------------------
		private List<PresentVO> BuildPresentVOs( JsonData json )
		{
			List<PresentVO> list = new List<PresentVO>();

			for ( int i = 0; i < json.Count; i++ ) {
				PresentVO vo = BuildPresentVO(json[i]);
				list.Add(vo);
			}

			return list;
		}
	}
}
