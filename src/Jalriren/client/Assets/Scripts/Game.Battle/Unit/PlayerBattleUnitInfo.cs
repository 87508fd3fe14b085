/*
 * Gives UI and battle code a read-only view of one PlayerBattleUnit. Each property reads live from
 * the unit's UnitVO, its BattleATB or its buff frame at the moment it is read, so values follow
 * every sync without being copied. PlayerBattleUnit builds this view in OnInit and disposes it in
 * its Destructor. Dispose clears the held unit, so properties must not be read after it.
 */
using System.Collections.Generic;
using Jalriren.Battle.BattleInfo;
using Jalriren.VO;
using Jalriren.Battle.Unit;

namespace Jalriren.Battle.Unit
{
    public class PlayerBattleUnitInfo : BattleUnitInfo
    {
        /// <summary>
        /// Typed reference that every property below reads through; Dispose sets it to null.
        /// </summary>
        private PlayerBattleUnit _playerBattleUnit;

        public PlayerBattleUnitInfo(PlayerBattleUnit playerBattleUnit) : base(playerBattleUnit)
        {
            this._playerBattleUnit = playerBattleUnit;
        }

        public int max_hp
        {
            get { return _playerBattleUnit.unitVO.max_hp; }
        }

        public int max_mp
        {
            get { return _playerBattleUnit.unitVO.max_mp; }
        }

        public int real_hp
        {
            get { return _playerBattleUnit.unitVO.real_hp; }
        }

        public int real_mp
        {
            get { return _playerBattleUnit.unitVO.real_mp; }
        }

        public List<ActiveAbilityVO> activeAbilityVOList
        {
            get { return _playerBattleUnit.unitVO.active_abilities; }
        }

        /// <summary>
        /// Remaining fraction of the ATB gauge: with nowPer 0.25 this returns 0.75.
        /// </summary>
        public float leftATBPercent
        {
            get
            {
                float nowPer = _playerBattleUnit.battleATB.nowPer;
                return 1.0f - nowPer;
            }
        }

        public float nowATBPercent
        {
            get
            {
                return _playerBattleUnit.battleATB.nowPer;
            }
        }

        /// <summary>
        /// Seconds left until the gauge fills. atb_total_msec is in milliseconds, so 5000 with
        /// nowSec 1.5 gives 5.0 - 1.5 = 3.5.
        /// </summary>
        public float leftATBSec
        {
            get
            {
                return (_playerBattleUnit.unitVO.atb_total_msec / 1000.0f) - _playerBattleUnit.battleATB.nowSec;
            }
        }

        public float nowATBSec
        {
            get { return _playerBattleUnit.battleATB.nowSec; }
        }
        
        public string face_name
        {
            get { return _playerBattleUnit.unitVO.face_icon_image_path; }
        }

        public string name
        {
            get { return _playerBattleUnit.unitVO.name; }
        }

        public int current_party_unit_index
        {
            get { return _playerBattleUnit.unitVO.party_unit_index; }
        }

        public int job_kind
        {
            get { return _playerBattleUnit.unitVO.job_kind; }
        }

        public int job_level
        {
            get { return _playerBattleUnit.unitVO.job_level; }
        }

        public BattleBuffFrame buffFrame
        {
            get { return _playerBattleUnit.buffFrame; }
        }

        /// <summary>
        /// Base disposal runs first, then the unit reference is dropped.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this._playerBattleUnit = null;
        }
    }
}
