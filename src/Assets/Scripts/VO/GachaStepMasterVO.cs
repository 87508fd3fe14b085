/*
 * One step of a gacha with its weighted item entries.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using LitJson;

namespace Jalriren.VO
{
    public class GachaStepMasterVO
    {
        public int step_count;
        public List<GachaItemMasterVO> gacha_item_masters;

        public int total_weight
        {
            get
            {
                // Recomputed on every read: weights 10, 30 and 60 give 100, and an empty list
                // gives 0.
                return gacha_item_masters.Sum(a => a.weight);
            }
        }
    }
}
