/*
 * Data for one owned-item cell: the item, its owned and placed counts, and its click callback.
 */
using System;
using Jalriren.VO;
using UnityEngine.EventSystems;

namespace Scenes.Garden {
    public class HaveBuildingIconVO
    {
        public int haveObjectCode;
        public ItemVO itemVO;
        public int setNum;
        public int totalHaveNum;
        public Action<ItemVO, PointerEventData> onClick;
    }
}
