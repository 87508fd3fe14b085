/*
 * Battle auto setting: one public flag on a SavableSingleton subclass.
 */
using Jalriren.Core;

namespace Jalriren.Battle.UI
{
    /// <summary>バトルのオート設定</summary>
    public class BattleAuto : SavableSingleton<BattleAuto>
    {
        public bool is_auto;
    }
}
