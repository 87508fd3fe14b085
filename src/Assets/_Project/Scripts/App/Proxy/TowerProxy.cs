/*
 * Wraps the tower endpoints: loading the tower list, entering a tower, taking an area, opening a
 * chest and reviving a unit. Responses are mapped into value objects through json2vo and the Build
 * helpers. Entered towers and taken areas are merged into App.core.playerVO before the callback
 * fires, so the caller already sees the updated player state. Chest rewards go to the inventory
 * proxy before the caller receives them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using UnityEngine;
using Jalriren.Util;

namespace Jalriren.Proxy {
	public class TowerProxy : BaseProxy {
		
		public TowerProxy () {}
		
		/// <summary>塔のリスト取得</summary>
		public void Load (System.Action< List<TowerMasterVO> > callback, bool showTips = false) {
			this.loader.GetJSON ("/api/towers.json", null, (json) => {
				List<TowerMasterVO> towerMasterVOs = new List<TowerMasterVO> ();
				// The response is read as a top-level array of towers; the two date fields are
				// parsed separately after json2vo.
				for (int i=0; i < json.Count; i ++) {
					var j = json [i];
					var towerMasterVO = new TowerMasterVO ();
					json2vo (towerMasterVO, j);
					// A missing or null date leaves the field as json2vo or the VO default set it;
					// DateTime.Parse reads the text with the current culture.
					if (j ["beginning_at"] != null) {
						towerMasterVO.beginning_at = DateTime.Parse (j ["beginning_at"].ToString ());
					}
					if (j ["end_at"] != null) {
						towerMasterVO.end_at = DateTime.Parse (j ["end_at"].ToString ());
					}
					towerMasterVOs.Add (towerMasterVO);
				}
				callback (towerMasterVOs);
			}, null, null, true, true, showTips);
		}
		
		/// <summary>塔に入る</summary>
		public void EnterTower (int code, System.Action<TowerVO> callback) {
			this.loader.GetJSON (string.Format ("/api/towers/{0}.json", code), null, (json) => {
				TowerVO towerVO = this.BuildTowerVO(json);
				// Upsert keyed by tower_code: re-entering a tower replaces the cached entry,
				// because Add would throw on a duplicate key.
				if (App.core.playerVO.towers.Keys.Contains(towerVO.tower_code)) {
					App.core.playerVO.towers[towerVO.tower_code] = towerVO;
				} 
				else  {
					App.core.playerVO.towers.Add(towerVO.tower_code, towerVO);
				}
				callback (towerVO);
			}, null, null, true, true, false);
		}
		
		/// <summary>エリアは手に入れたよ</summary>
		public void AttackWall (int area_code, List<int> ids, System.Action<AreaVO> callback) {
			var json = new JsonData ();
			json ["area_code"] = area_code;
			json ["unit_ids"] = ids.ToJsonData ();
			this.loader.PostJSON ("/api/towers/attack_wall.json", json, (results) => {
				// Looks up the area with the returned area_code and passes it, or null when none
				// exists, to BuildOrUpdateAreaVO; the Contains check below then adds the result
				// only when it is not already that listed object.
				AreaVO areaVO = this.BuildOrUpdateAreaVO (results, App.core.playerVO.areas.FirstOrDefault (a => a.area_code == (int)results ["area_code"]));
				if (!App.core.playerVO.areas.Contains(areaVO)) {
					App.core.playerVO.areas.Add(areaVO);
				}
				callback (areaVO);
			});
		}

		/// <summary>宝箱を開ける</summary>
		public void OpenChest (int tower_chest_id, System.Action<List<ItemVO>> callback) {
			var json = new JsonData ();
			json ["tower_chest_id"] = tower_chest_id;
			this.loader.PostJSON ("/api/towers/open_chest.json", json, (results) => {
				var itemVOs = new List<ItemVO> ();
				for (int i=0; i < results.Count; i ++) {
					var item = new ItemVO ();
					json2vo (item, results [i]);
					itemVOs.Add(item);
				}
				// Items are added to the inventory before the callback, so the list the caller
				// gets has already been applied.
				App.proxy.inventoryProxy.AddItemVOs (itemVOs);
				callback (itemVOs);
			});
		}
		
		/// <summary>メンバーと一緒に回復チャレンジ</summary>
		public void ReviveUnit (int tower_unit_id, Action callback) {
			var json = new JsonData ();
			json ["tower_unit_id"] = tower_unit_id;
			// The response body is ignored, and callback may be null here, unlike in the other
			// methods.
			this.loader.PostJSON ("/api/towers/revive_unit.json", json, (results) => {
				if (callback != null) {
					callback ();
				}
			});
		}
	}
}
