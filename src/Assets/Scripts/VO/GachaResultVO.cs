/*
 * Holds the result of a gacha draw: the rewards in rewardList, an optional stopper reward, and the
 * power and money balances after the draw. Each GachaResultRewardVO carries a unit, key ring or
 * item and derives its rarity from whichever is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class GachaResultItemVO
    {
        public ItemVO itemVO;
        public bool is_new;
    }

    public class GachaResultVO
    {
        public List<GachaResultRewardVO> rewardList = new List<GachaResultRewardVO>();
        public GachaResultRewardVO gachaStopperReward;
        public int afterPower;
        public int afterMoney;
    }

    public class GachaResultRewardVO
    {
        public ItemVO itemVO;
        public UnitVO unitVO;
        public KeyRingVO keyRingVO;

        public int rarity
        {
            get
            {
                // Checks unitVO first, then keyRingVO, then itemVO, so when several are set the
                // earliest one decides.
                if (unitVO != null) return unitVO.rarity;
                if (keyRingVO != null) return keyRingVO.master.rarity;
                if (itemVO != null)
                {
                    if (itemVO.master.kind == (int)ItemMasterVO.ITEM_KIND.KATAGAMI)
                    {
                        // A KATAGAMI item takes the first rarity of the shikihime master found by
                        // its kind_code. A key ring ticket counts as 3, and any other item falls
                        // through to 1.
                        return Jalriren.Core.App.core.shikihimeMasters[itemVO.master.kind_code].first_rarity;
                    }
                    if (itemVO.master.isKeyRingTicket)
                    {
                        return 3;
                    }
                }
                return 1;
            }
        }
    }
}
