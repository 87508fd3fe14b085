/*
 * Pairs an ItemVO with a list of area codes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
	[System.Serializable]
    public class EnhanceItemVO
    {
        public ItemVO itemVO;
        public List<int> area_codes;

        /// <summary>
        /// Copies into the existing itemVO, creating one only if it is null. area_codes gets a new
        /// list, so later changes to the source list do not reach this copy.
        /// </summary>
        public void copyFrom(EnhanceItemVO a_vo)
        {
            if (itemVO == null)
            {
                itemVO = new ItemVO();
            }
            itemVO.copyFrom(a_vo.itemVO);
            area_codes = new List<int>(a_vo.area_codes);
        }

	}
}
