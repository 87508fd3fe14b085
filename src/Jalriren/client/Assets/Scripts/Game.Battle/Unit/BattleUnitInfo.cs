/*
 * Read-only window on a battle unit for the UI. Each property reads through to the wrapped unit's
 * unitVOBase at access time, so it reflects the latest synced values. OnBuffNotify is a delegate
 * that callers assign.
 */
using System;
using Jalriren.Battle.BattleInfo;

namespace Jalriren.Battle.Unit
{
    /// <summary>
    /// UI(顔アイコン・ATBゲージなど)に見せるバトルユニットの情報
    /// </summary>
    public class BattleUnitInfo
    {
        private BattleUnitBase _battleUnit;

        /// <summary>バフ付加・解除の通知</summary>
        public Action<Buff> OnBuffNotify;

        public BattleUnitInfo(BattleUnitBase battleUnit)
        {
            this._battleUnit = battleUnit;
        }

        public int id
        {
            get { return _battleUnit.unitVOBase.id; }
        }

        public bool alive
        {
            get { return _battleUnit.unitVOBase.alive; }
        }

        public int battle_real_hp
        {
            get { return _battleUnit.unitVOBase.battle_real_hp; }
        }

        public bool hasStun
        {
            get { return _battleUnit.unitVOBase.hasStun; }
        }

        /// <summary>
        /// Clears the callback and the unit reference; the properties dereference the unit, so they
        /// must not be read after this.
        /// </summary>
        public virtual void Dispose()
        {
            this.OnBuffNotify = null;
            this._battleUnit = null;
        }
    }
}
