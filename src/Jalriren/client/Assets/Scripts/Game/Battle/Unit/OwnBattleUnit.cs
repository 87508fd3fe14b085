/*
 * Specializes PlayerBattleUnit for the player's own units. It marks the unit as self and hides the
 * gauges and buff icons of units in the first order party. It creates and disposes its own
 * BattleATB, and it clears action_inquiry when a buff with ability_kind 14 starts.
 */
using UnityEngine;
using Jalriren.Battle.BattleInfo;
using Jalriren.VO;

namespace Jalriren.Battle.Unit {
	public class OwnBattleUnit : PlayerBattleUnit {

		public OwnBattleUnit(){
		}

		public override void Initialize(BattleUnitManager a_battleUnitManager, GameObject a_parentGO, Jalriren.VO.UnitVO a_unitVO){
			// Set before base initialization so it already holds while that runs.
			_self = true;

			base.Initialize (a_battleUnitManager, a_parentGO, a_unitVO);
			if (a_unitVO.in_first_order_party) {
				this._hpGauge.transform.parent.gameObject.SetActive (false);
				this._mpGauge.transform.parent.gameObject.SetActive (false);
				this.buffFrame.buffIconParent.SetActive (false);
			}

			if (battleATB == null) {
				battleATB = new BattleATB(this._unitVO);
			}
		}
		
		public override void Destructor(){
			base.Destructor ();
			if (battleATB != null) {
				battleATB.Dispose ();
				battleATB = null;
			}
		}

		public override void BuffNotify(Buff a_info){
			base.BuffNotify (a_info);
			if(a_info.start && a_info.ability_kind == 14){
				_unitVO.action_inquiry = false;
			}
		}
	}
}
