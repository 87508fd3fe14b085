namespace Jalriren.VO {

    /// <summary>
    /// 報酬アイテムの種別 (ItemMasterVO.kind と比べる。値は ItemMasterVO.ITEM_KIND)
    /// </summary>
    public static class ItemKind {
        public const int ITEM_KIND_MONEY = (int)ItemMasterVO.ITEM_KIND.MONEY;
        public const int ITEM_KIND_GOLD_COIN = (int)ItemMasterVO.ITEM_KIND.POWER;     // playerVO.point に加算
        public const int ITEM_KIND_AP = (int)ItemMasterVO.ITEM_KIND.AP;
        public const int ITEM_KIND_CASH = 0;                                           // ITEM_KIND に無い種別 (何もしない)
    }
}
