/*
 * Job names valued by the GameInfoVO.JOB_KIND_ constants; Staff maps to JOB_KIND_MAGIC and Mace to
 * JOB_KIND_HEAL.
 */
using Jalriren.VO;

namespace Scenes.Shared
{
    /// <summary>
    /// 職業 (値は GameInfoVO.JOB_KIND_*)
    /// </summary>
    public enum JobCategory
    {
        Sword = GameInfoVO.JOB_KIND_SWORD,
        Spear = GameInfoVO.JOB_KIND_SPEAR,
        Axe = GameInfoVO.JOB_KIND_AXE,
        Bow = GameInfoVO.JOB_KIND_BOW,
        Staff = GameInfoVO.JOB_KIND_MAGIC,
        Mace = GameInfoVO.JOB_KIND_HEAL,
    }
}
