using UnityEngine;
using LitJson;

namespace Jalriren.VO
{
    public class GardenProductionResultVO
    {
        /// <summary>
        /// 1:アイテム,2:お金,3:御魂
        /// </summary>
        public int kind;
        /// <summary>
        /// 数量（ゼニー除く）
        /// </summary>
        public int num;
        /// <summary>
        /// アイテムvo（アイテム以外はnull）
        /// ・エナジーパワー
        /// ・御魂石
        /// ・御魂
        /// ・御魂の力
        /// ・たつみモール
        /// </summary>
        public ItemVO itemVO;

        /// <summary>
        /// Match the kind values documented above. They are static fields, not constants, so they
        /// cannot serve as switch case labels.
        /// </summary>
        public static int KIND_ITEM = 1;
        public static int KIND_MONEY = 2;
        public static int KIND_SOUL = 3;
    }
}
