/*
 * Holds one day's login bonus entry and resolves its item master from App.core.itemMasters by
 * item_code, keeping the first non-null result for later reads.
 */
using System;
using Jalriren.Core;

namespace Jalriren.VO {

    [Serializable]
    public class LoginBonusItemVO {

        public const int REWARD_TYPE_ITEM = 1;
        public const int REWARD_TYPE_POINT = 2;

        public int day;
        public int amount;
        public string name;
        public int item_code;

        private ItemMasterVO _itemMaster;

        public ItemMasterVO itemMasterVO {
            get {
                ItemMasterVO tmp = _itemMaster ?? App.core.itemMasters[ item_code ];
                _itemMaster = tmp;
                return tmp;
            }
        }
    }
}
