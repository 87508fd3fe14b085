/*
 * Detail window for a shikihime. From its master data and job it looks up the job attribute and
 * enhancement records, then shows the name, total power, face icon, summed statuses and skill
 * list, and it destroys itself on close.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Shared;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Gacha
{
	public class ShikihimeDetailWindow : WindowBase
	{
		[SerializeField]
		private Text _nameText;
		[SerializeField]
		private Text _powerText;
		[SerializeField]
		private UnitFaceIcon _unitFaceIcon;
		[SerializeField]
		private StatusAssignment _statusAssignment;
		[SerializeField]
		private SkillMasterModule _skillModule;

		private ShikihimeMasterVO _shikihimeMasterVO;             //< 式姫の情報
		private JobMasterVO _jobMasterVO;                         //< 職業の情報
		private JobAttributeMasterVO _jobAttributeMasterVO;       //< 職業属性の情報
		private EnhancementMasterVO _enhancementMasterVO;         //< 強化の情報
		
		public void Initialize(ShikihimeMasterVO shikihimeMasterVO, JobMasterVO jobMasterVO, List<ActiveAbilityMasterVO> activeAbilityMasterVOs)
		{
			_shikihimeMasterVO = shikihimeMasterVO;
			_jobMasterVO = jobMasterVO;
			// Takes entry 1 of the attribute list for this job's attribute code.
			_jobAttributeMasterVO = App.core.jobAttributeMasters[jobMasterVO.job_attribute_code][1];
			// Needs an enhancement record whose shikihime_code matches; without one this is null
			// and the power and status lines below fail.
			_enhancementMasterVO = App.core.enhancementMasterDic.Values.FirstOrDefault(
										a => a.shikihime_code == shikihimeMasterVO.code);
			
			_nameText.text = shikihimeMasterVO.name;
			// Power is the job attribute power plus the enhancement power; for example, 120 + 30
			// shows "150".
			_powerText.text = (_jobAttributeMasterVO.power + _enhancementMasterVO.power).ToString();
			
			SetUnitFaceIcon();
			SetStatuses();
			_skillModule.Initialize(activeAbilityMasterVOs);
		}

		private void SetUnitFaceIcon()
		{
			// Builds a throwaway UnitVO holding only the fields the face icon reads, using the
			// shikihime's starting rarity.
			UnitVO vo = new UnitVO();
			vo.rarity = _shikihimeMasterVO.first_rarity;
			vo.appearance_code = _shikihimeMasterVO.appearance_code;
			vo.job_kind = _jobMasterVO.kind;
			vo.attribute_kind = _jobMasterVO.attribute_kind;
			
			_unitFaceIcon.Initialize(vo, 0, null, null);
		}
		
		private void SetStatuses()
		{
			// Statuses shown are the job attribute statuses and the enhancement statuses added
			// together by GetSumStatusVO.
			_statusAssignment.SetData(StatusVO.GetSumStatusVO(_jobAttributeMasterVO.statusVO,
													_enhancementMasterVO.statusVO), false);
		}

		public void OnClickCloseButton()
		{
			AnimationClose(null);
		}

		protected override void Dispose()
		{
			base.Dispose();
			Destroy(this.gameObject);
		}
	}
}
