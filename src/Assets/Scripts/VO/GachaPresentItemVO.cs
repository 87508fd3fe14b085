/*
 * One reward tier of a gacha present: the reward item or unit, the summon count it needs and the
 * reward count.
 */
using UnityEngine;

namespace Jalriren.VO
{
    public class GachaPresentItemVO
    {
        public ItemVO itemVO;
        public UnitVO unitVO;
        public int require_count;
        public int reward_item_count;

        public bool katagami_flg
        {
            get
            {
                // Always false, whatever itemVO holds.
                return false;
            }
        }

        public string item_name_with_count
        {
            get
            {
                // Produces text such as 「name」x3; itemVO and its master must both be non-null.
                return "「" + itemVO.master.name + "」" + "x" + reward_item_count.ToString();
            }
        }


    }
}
