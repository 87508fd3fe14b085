/*
 * Keeps App.core.items, the shared inventory list, in step with the server. LoadInventory fetches
 * the full list and UpdateItemVOs syncs it by item_code. AddItemVOs applies gains locally without
 * a request, sending some item kinds into player values instead of the list. GetItemTotalNum reads
 * one count back, returning 0 when the code is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy {
    public class InventoryProxy : BaseProxy // 持ち物
    {
        public InventoryProxy()
        {

        }

        // 持ち物の一覧を取得する
        public void LoadInventory(System.Action callback)
        {
            loader.GetJSON("/api/inventories.json", null, (data) => {
                UpdateItemVOs(data);
                callback();
            });
        }

        /// <summary>
        /// Syncs in two passes keyed on item_code. For example, if items hold codes 1 and 2 and the
        /// reply holds 2 and 3, pass one replaces 2 in place and appends 3, giving 1, 2, 3. Pass
        /// two then drops 1, leaving 2, 3. Kept entries stay in their positions and new ones go to
        /// the end.
        /// </summary>
        public void UpdateItemVOs(JsonData json)
        {
            List<ItemVO> retItemVOs = new List<ItemVO>();
            for (int i = 0; i < json.Count; i ++) {
                ItemVO newItemVO = BuildItemVO(json[i]);
                retItemVOs.Add(newItemVO);
                bool hasAdded = false;
                for (int j = 0; j < App.core.items.Count; j++) {
                    ItemVO oldItemVO = App.core.items[j];
                    if (oldItemVO.item_code == newItemVO.item_code) {
                        App.core.items[j] = newItemVO;
                        hasAdded = true;
                        break;
                    }
                }
                if (!hasAdded) {
                    App.core.items.Add(newItemVO);
                }
            }
            // Walks backwards so that RemoveAt does not shift an unvisited element into the
            // current index, which would skip it.
            for (int i = App.core.items.Count - 1; i >= 0; i--) {
                var oldItemVO = App.core.items[i];
                ItemVO findItemVO = retItemVOs.Find((x) => x.item_code == oldItemVO.item_code);
                if (findItemVO == null) {
                    App.core.items.RemoveAt(i);
                }
            }
        }

        public void AddItemVOs(List<ItemVO> itemVOs) {
            foreach (ItemVO itemVO in itemVOs) {
                // Kinds 6, 3 and 4 add num to money, point and ap on playerVO and never enter the
                // item list. Only the money and ap branches call CheckLimitOver.
                if (itemVO.master.kind == 6) {
                    App.core.playerVO.money += itemVO.num;
                    App.core.playerVO.CheckLimitOver();
                } else if (itemVO.master.kind == 3) {
                    App.core.playerVO.point += itemVO.num;
                } else if (itemVO.master.kind == 4) {
                    App.core.playerVO.ap += itemVO.num;
                    App.core.playerVO.CheckLimitOver();
                } else if (App.core.items.Exists((vo) => vo.item_code == itemVO.item_code)) {
                    // Exists has just confirmed a match, so FirstOrDefault cannot return null
                    // here.
                    App.core.items.FirstOrDefault((vo) => vo.item_code == itemVO.item_code).num += itemVO.num;
                } else {
                    ItemVO tmpItem = new ItemVO();
                    tmpItem.copyFrom(itemVO);
                    App.core.items.Add(tmpItem);
                }
            }
        }

        public static int GetItemTotalNum(int code)
        {
            ItemVO itemVO = App.core.items.FirstOrDefault((vo) => vo.item_code == code);
            if (itemVO != null) {
                return itemVO.num;
            } else {
                return 0;
            }
        }
    }
}
