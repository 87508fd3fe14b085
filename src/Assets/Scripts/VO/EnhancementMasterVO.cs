/*
 * Master record of one enhancement level for a shikihime code, with its power, status values and
 * the EnhanceItemVO entries it requires.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
	[System.Serializable]
    public class EnhancementMasterVO
    {
        public int id;
        public int code;
        public int shikihime_code;
        public int level;
        public int power;
        public StatusVO statusVO;
        public List<EnhanceItemVO> requireItemVOs;
	}
}
