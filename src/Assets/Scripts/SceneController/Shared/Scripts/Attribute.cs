/*
 * Attribute names whose values are the GameInfoVO.ATTRIBUTE_KIND_ constants, so an int cast yields
 * the game's kind code.
 */
using Jalriren.VO;

namespace Scenes.Shared
{
    /// <summary>
    /// 属性 (値は GameInfoVO.ATTRIBUTE_KIND_*)
    /// </summary>
    public enum Attribute
    {
        Fire = GameInfoVO.ATTRIBUTE_KIND_10,
        Water = GameInfoVO.ATTRIBUTE_KIND_11,
        Wind = GameInfoVO.ATTRIBUTE_KIND_12,
        Light = GameInfoVO.ATTRIBUTE_KIND_20,
        Dark = GameInfoVO.ATTRIBUTE_KIND_21,
    }
}
