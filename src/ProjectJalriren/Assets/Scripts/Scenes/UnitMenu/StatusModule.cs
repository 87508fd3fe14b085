/*
 * Displays a unit's status, face icon and job name, and can show a second panel with the stat
 * change a level-up would bring. ShowLevelUpDiff uses the unit stored by SetData, so SetData must
 * come first.
 */
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Scenes.Shared;
using UniRx;
using LitJson;
using Jalriren.UI;
using UniRx.Triggers;

namespace Scenes.UnitMenu
{
	public class StatusModule : MonoBehaviour
	{
		[SerializeField] private StatusAssignment _unitStatus;
		[SerializeField] private StatusAssignment _diffUnitStatus;
		[SerializeField] private UnitFaceIcon _faceIcon;
		[SerializeField] private Text _jobNameText;
		private UnitVO _unitVO;
		public void SetData(UnitVO unitVO) {
			_unitVO = unitVO;
			_unitStatus.SetData (unitVO);
			_faceIcon.Initialize(unitVO, 0, null, null);
			_jobNameText.text = unitVO.job_name;
		}

		public void ShowLevelUpDiff(int toLevel) {

			_diffUnitStatus.gameObject.SetActive (true);

			var jobAttributeMasters = App.core.jobAttributeMasters;
			// Both statuses come from the job attribute table for the unit's base job, at the
			// current and the target level; toLevel must have an entry there.
			var currentCharStatus = jobAttributeMasters[_unitVO.base_job_attribute_code][_unitVO.job_level].statusVO;
			var toLevelStatus = jobAttributeMasters[_unitVO.base_job_attribute_code][toLevel].statusVO;
			var diffStatusVO = StatusVO.GetDiffStatusVO (currentCharStatus, toLevelStatus);
			_diffUnitStatus.SetData(diffStatusVO, true);
		}

		public void HideLevelUpDiff() {
			_diffUnitStatus.gameObject.SetActive (false);
		}
	}
}
