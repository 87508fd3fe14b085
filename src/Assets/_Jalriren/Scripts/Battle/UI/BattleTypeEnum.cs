/*
 * Exposes BattleVO.BattleType.SOLO as a constant named SOLO.
 */
using Jalriren.VO;

namespace Jalriren.Battle.UI
{
    /// <summary>
    /// バトルの種類(BattleVO.battleType と比べる)
    /// </summary>
    public static class BattleTypeEnum
    {
        public const BattleVO.BattleType SOLO = BattleVO.BattleType.SOLO;
    }
}
