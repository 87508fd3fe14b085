/*
 * Sends key ring actions to the server and then refreshes client state in a fixed chain. Each
 * success handler first reloads the player's units, then, depending on the action, the inventory
 * and the player, and runs callback only at the end of that chain. The error callback is handed to
 * the first request only; the follow-up loads get none. Equip and unequip also patch the matching
 * KeyRingVO entries in App.core.playerVO.keyRings after the unit reload.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Core;

namespace Jalriren.Proxy {
    public class KeyRingProxy : BaseProxy
    {
        public KeyRingProxy()
        {

        }

        public void EquipKeyRing(int position, int unit_id, int keyRing_id, System.Action callback, AppLoader.ErrorCallback errorCallBack = null)
        {
            JsonData jsonData = new JsonData();
            jsonData["unit_id"] = unit_id;
            jsonData["position"] = position;
            loader.PostJSON("/api/key_rings/" + keyRing_id + "/equip.json", jsonData, (data) => {
                App.proxy.unitProxy.LoadSelfUnits(() => {
                    // Position 0 with unit_id 0 marks a key ring as not equipped. The ring already
                    // in the target slot is cleared before the new one is placed. If the new ring
                    // was itself in that slot, it is cleared and then set again, ending in the
                    // right state.
                    KeyRingVO oldKeyRing = App.core.playerVO.keyRings.Find(x => x.position == position && x.unit_id == unit_id);
                    if (oldKeyRing != null) {
                        oldKeyRing.position = 0;
                        oldKeyRing.unit_id = 0;
                    }
                    KeyRingVO newKeyRing = App.core.playerVO.keyRings.Find(x => x.id == keyRing_id);
                    if (newKeyRing != null) {
                        newKeyRing.position = position;
                        newKeyRing.unit_id = unit_id;
                    }
                    callback();
                } );
            }, errorCallBack);
        }

        public void UnEquipKeyRing(int unit_id, int keyRing_id, System.Action callback, AppLoader.ErrorCallback errorCallBack = null)
        {
            JsonData jsonData = new JsonData();
            jsonData["unit_id"] = unit_id;
            loader.PostJSON("/api/key_rings/" + keyRing_id + "/unequip.json", jsonData, (data) => {
                App.proxy.unitProxy.LoadSelfUnits(() => {
                    // Only this ring's fields are reset. The unit_id argument is sent to the
                    // server but not used in the local lookup.
                    KeyRingVO newKeyRing = App.core.playerVO.keyRings.Find(x => x.id == keyRing_id);
                    if (newKeyRing != null) {
                        newKeyRing.position = 0;
                        newKeyRing.unit_id = 0;
                    }
                    callback();
                } );
            }, errorCallBack);
        }

        public void ComposeKeyRing(int base_keyRing_id, List<int> target_keyRing_ids, System.Action callback, AppLoader.ErrorCallback errorCallBack = null)
        {
            JsonData jsonData = new JsonData();
            jsonData["key_ring_ids"] = target_keyRing_ids.ToJsonData();
            loader.PostJSON("/api/key_rings/" + base_keyRing_id + "/compose.json", jsonData, (data) => {
                App.proxy.unitProxy.LoadSelfUnits(() => {
                    App.proxy.playerProxy.LoadSelf(callback);
                } );
            }, errorCallBack);
        }

        public void SellKeyRings(List<int> target_keyRing_ids, System.Action callback, AppLoader.ErrorCallback errorCallBack = null)
        {
            JsonData jsonData = new JsonData();
            jsonData["ids"] = target_keyRing_ids.ToJsonData();
            loader.PostJSON("/api/key_rings/sell.json", jsonData, (data) => {
                // Reloads units, then inventory, then the player, each started from the previous
                // one's callback, so callback runs after all three have finished.
                App.proxy.unitProxy.LoadSelfUnits(() => {
                    App.proxy.inventoryProxy.LoadInventory(() => {
                        App.proxy.playerProxy.LoadSelf(callback);
                    } );
                } );
            }, errorCallBack);
        }

        public void Expand(System.Action callback, AppLoader.ErrorCallback errorCallBack = null)
        {
            loader.PostJSON("/api/key_rings/expand.json", null, (data) => {
                // No reload follows. The cost and the added capacity are read from MasterVO's
                // GameInfoVO. The spend is reported through AppsFlyerManager,
                // point_to_expand_key_ring_count is deducted from point, and
                // key_ring_count_to_be_expanded is added to max_key_ring_count.
                var point = (int)MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count;
                AppsFlyerManager.Instance.trackSpentingPower(AppsFlyerManager.SpentPowerType.ExpandKeyRing, point);
                App.core.playerVO.point -= point;
                App.core.playerVO.max_key_ring_count += (int)MasterVO.Instance.GameInfoVO.key_ring_count_to_be_expanded;
                callback();
            }, errorCallBack);
        }
    }
}
