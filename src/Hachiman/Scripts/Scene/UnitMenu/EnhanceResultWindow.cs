/*
 * Shows the result of an enhancement: a face icon built from the new unit, the power before and
 * after, and a message with the number of added key ring slots. Initialize also plays the success
 * sound. The close button closes the window through AnimationClose, and Dispose destroys its
 * GameObject.
 */
using System;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Shared;

namespace Scenes.UnitMenu
{
		public class EnhanceResultWindow : WindowBase
		{
				// 顔のアイコンプレハブ
				[SerializeField]
				private GameObject _unitFaceIconPrefab;
		
				[SerializeField]
				private Transform _unitFaceIconParent;
				// 強化前
				[SerializeField]
				private Text _beforePowerText;
				// 強化後
				[SerializeField]
				private Text _afterPowerText;
				[SerializeField]
				private Text _KeyRingEquipmentSlotText;
				[SerializeField]
				private SEContainer _mitamaSuccessSE;
				
				private Action _enhance;
		
				public void Initialize (UnitVO unitVO,UnitVO newUnitVO)
				{
						GameObject go = UnityEngine.Object.Instantiate<GameObject> (_unitFaceIconPrefab);
						UnitFaceIcon unitFaceIcon = go.GetComponent<UnitFaceIcon> ();
						unitFaceIcon.Initialize (newUnitVO, 0, null, null);
						unitFaceIcon.transform.SetParent (this._unitFaceIconParent, false);
			
						//　強化前の数値
						this._beforePowerText.text = unitVO.power.ToString();
						//　強化後の数値
						this._afterPowerText.text = newUnitVO.power.ToString();
						// The slot gain is the new maximum key ring count minus the old one. For
						// example, going from 3 to 4 shows a gain of 1, while a gain of 0 or less
						// leaves the text empty.
						int slot = newUnitVO.max_key_ring_count - unitVO.max_key_ring_count;
						if ((slot) >= 1) {
								this._KeyRingEquipmentSlotText.text = "人形の装備枠が" + slot.ToString () + "つ増えました";
						} else {
								this._KeyRingEquipmentSlotText.text = string.Empty;
						}
			
						this._mitamaSuccessSE.PlaySE();
				}

				protected override void Dispose ()
				{
						base.Dispose ();
						UnityEngine.Object.Destroy (this.gameObject);
				}

				public void OnclickCloseButton ()
				{
						this.AnimationClose (null);
				}
		}
}
