/*
 * Holds one owned or dropped item stack and resolves its master record from App.core.itemMasters
 * by item_code.
 */
using System;
using Jalriren.Core;

namespace Jalriren.VO {

    [Serializable]
    public class ItemVO {
        public int id;
        public int item_code;
        public int num;
        public int item_index;
        public int drop_type;               // 드롭에서 빌림..
        public bool is_wday_bonus = false;  // 드롭에서 빌림..

        private ItemMasterVO _itemMaster;

        public ItemMasterVO master {
            get {
                // The lookup runs only while nothing is cached; a non-null result is kept and
                // returned on later reads.
                ItemMasterVO tmp = _itemMaster ?? App.core.itemMasters[ item_code ];
                _itemMaster = tmp;
                return tmp;
            }
        }

        /// <summary>
        /// Copies the six data fields only; the cached master of this object is left as it was.
        /// </summary>
        public void copyFrom( ItemVO a_vo ) {
            id = a_vo.id;
            item_code = a_vo.item_code;
            num = a_vo.num;
            item_index = a_vo.item_index;
            drop_type = a_vo.drop_type;
            is_wday_bonus = a_vo.is_wday_bonus;
        }
    }
}
