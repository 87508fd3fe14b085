using Jalriren.VO;

namespace Scenes.WorldMap {
    // 城壁の種類 (WallMasterVO.kind と比べる。値は WallMasterVO.KIND)
    public enum WallKinds {
        Physical = (int)WallMasterVO.KIND.HP,        // 体力を捧げる
        Jpunch = (int)WallMasterVO.KIND.PHYSICAL,    // 物理攻撃力を捧げる
        Magic = (int)WallMasterVO.KIND.MAGICAL,      // 魔法攻撃力を捧げる
    }
}
