/*
 * Enum names for MatchingVO's status constants; each member's value is that constant, so a cast
 * converts between the two.
 */
using Jalriren.VO;

namespace Jalriren.Proxy.Faye {
/// <summary>
/// Fayeのマッチングイベントで書き換える MatchingVO.status の値
/// </summary>
public enum MatchingStatus {
	Ready = MatchingVO.STATUS_READY,
	Battle = MatchingVO.STATUS_IN_BATTLE,
	Exit = MatchingVO.STATUS_QUITED,
	Kick = MatchingVO.STATUS_KICKED,
}
}
