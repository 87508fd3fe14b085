/*
 * Applies one push from the player's own channel to the cached player state. The constructor runs
 * the handler straight away, so callers never need to keep the instance. The handler reads
 * data.command and then replaces a region, refreshes badges, inserts or replaces a key ring by id,
 * or removes a key ring. A message without data or command, or with an unknown command, is only
 * logged.
 */
using System.Linq;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.Util;
using Jalriren.VO;
using LitJson;

namespace Jalriren.Proxy.Faye
{
	public class PlayerEventHandler {
		public PlayerEventHandler (JsonData json)
		{
			HandlePlayerEvent (json);
		}

		private void HandlePlayerEvent (JsonData json)
		{
			if (!json.Keys.Contains ("data")) {
				Utils.Log ("not contain data.", Utils.LogLevel.INFO);
				return;
			}

			var data = json ["data"];
			if (!data.Keys.Contains ("command")) {
				Utils.Log ("not contain command.", Utils.LogLevel.INFO);
				return;
			}

			var command = (string)data ["command"];
			switch (command) {
			case "update_region":
				var regionVO = App.proxy.gameProxy.BuildRegionVO (data ["info"]);

				// Any existing region with the same region_code is removed before the new one is
				// added at the end, so a replaced region moves to the back of charRegions.
				if (App.core.playerVO.charRegions.Exists (a => a.region_code == regionVO.region_code)) {
					var tmpVO = App.core.playerVO.charRegions.FirstOrDefault (a => a.region_code == regionVO.region_code);
					App.core.playerVO.charRegions.Remove (tmpVO);
				}

				App.core.playerVO.charRegions.Add (regionVO);
				break;
			case "update_badge":
				App.core.badgeVO.UpdateBy (data ["info"]);
				break;
			case "update_key_ring":
				var updateKeyRingVO = App.proxy.playerProxy.BuildKeyRingVO (data ["info"]);
				// This is an upsert by id: an unknown id appends the ring, and a known id is
				// overwritten in place.
				var foundKeyRingVO = App.core.playerVO.keyRings.FirstOrDefault (a => a.id == updateKeyRingVO.id);
				if (foundKeyRingVO == null) {
					App.core.playerVO.keyRings.Add (updateKeyRingVO);
				} else {
					// Assigning by index keeps the ring at its old position in keyRings, unlike
					// the region case above.
					var foundIndex = App.core.playerVO.keyRings.IndexOf (foundKeyRingVO);
					App.core.playerVO.keyRings [foundIndex] = updateKeyRingVO;
				}
				break;
			case "destroy_key_ring":
				// Only the id is read from info; an id with no matching ring leaves keyRings
				// unchanged.
				var deleteId = (int)data ["info"] ["id"];
				var foundDestroyKeyRingVO = App.core.playerVO.keyRings.FirstOrDefault (a => a.id == deleteId);
				if (foundDestroyKeyRingVO != null) {
					App.core.playerVO.keyRings.Remove (foundDestroyKeyRingVO);
				}
				break;
			default:
				Utils.LogError ("HandlePlayerEvent, not implemented: " + command);
				break;
			}
		}
	}
}
