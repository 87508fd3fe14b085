/*
 * Owns the array of portrait slots and routes battle events to them. Initialize numbers and hides
 * every slot, then shows and binds only first-order party units, each at its current party unit
 * index. It also subscribes to the battle's party-change event, which Dispose removes again.
 * Action, CastAction and the party-change handler look up slots and clear or set their skill
 * labels.
 */
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Sound;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

using Jalriren.Battle.Unit;

namespace Jalriren.Battle.UI
{
	public class FaceManager : MonoBehaviour
	{
        public BattleUIManager battleUIManager { get; private set; }

		public Face[] faces;
		public FaceIconAsset faceIcons;
        public BuffIconAsset buffIconAsset;
        public SEContainer tabclickSE;

		public void Initialize(BattleUIManager a_battleUIManager, List<OwnBattleUnit> a_ownBattleUnitList)
		{
            battleUIManager = a_battleUIManager;
			int slotNo = 0;
			foreach (var face in faces)
			{
				face.gameObject.SetActive(false);
				face.SetSlotNo(slotNo++);
			}
			// A unit whose current_party_unit_index falls outside the faces array throws here. Two
			// units with the same index share one slot, and the later one wins.
			for(int i=0;i<a_ownBattleUnitList.Count;i++)
			{
				OwnBattleUnit ownBattleUnit = a_ownBattleUnitList[i];
				if(!ownBattleUnit.unitVO.in_first_order_party)
				{
					continue;
				}
				var face = faces[ownBattleUnit.info.current_party_unit_index];
				face.gameObject.SetActive (true);
				face.Initialize(this, ownBattleUnit.info);
			}
			Core.App.core.currentBattleVO.OnChangePartyAction += onChangePartyAction;
		}

		public void Dispose()
		{
			foreach (var face in faces) {
                ClearFaceSkill(face);
                face.Dispose();
			}
			// The handler is removed only if the battle object still exists at dispose time.
			if(Core.App.core.currentBattleVO != null)
			{
				Core.App.core.currentBattleVO.OnChangePartyAction -= onChangePartyAction;
			}
		}

		public void Action(UnitVOBase unitVO)
		{
			Face face = FindFace(unitVO);
			if(face == null) return;
			face.Flash();
            ClearFaceSkill(face);
		}

        public void ClearFaceSkill(Face face)
        {
            face.SetSkillAndTarget(string.Empty);
        }

		public void CastAction(UnitVO unitVO, BattleTargetLow targetLow)
		{
			Face face = FindFace (unitVO);
			if(face == null) return;
            if (targetLow == null)
            {
                ClearFaceSkill(face);
            }
            else
            {
                // activeAbilityVO must be non-null whenever a target is given.
                var activeAbility = targetLow.activeAbilityVO;
                face.SetSkillAndTarget(activeAbility.name, true);
            }
		}

		public Face FindSlot(int slotNo)
		{
			return faces.FirstOrDefault (f => f.slotNo == slotNo);
		}

		/// <summary>
		/// Linear search by unit id that skips empty slots and returns the first match, or null.
		/// </summary>
		private Face FindFace(UnitVOBase unitVO)
		{
			foreach (var face in faces) {
				if(face.unitInfo == null) continue;
				if(face.unitInfo.id == unitVO.id)
				{
					return face;
				}
			}
			return null;
		}

		private void onChangePartyAction(int status)
		{
			// Status 1 clears the skill label of every slot; other status values are ignored.
			if(status == 1)
			{
				foreach (var face in faces)
				{
					face.SetSkillAndTarget(string.Empty);
				}
			}
		}
	}
}
