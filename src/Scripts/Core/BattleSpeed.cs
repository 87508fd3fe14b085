/*
 * Saved double-speed flag for battles, stored through SavableSingleton.
 */
namespace Jalriren.Core
{
	/// <summary>バトルの倍速設定</summary>
	public class BattleSpeed : SavableSingleton<BattleSpeed> {
		public bool is_speedx2;
	}
}
