/*
 * Fills a battle info panel in one of two layouts: Show displays the invoking unit's face, the
 * skill icon, the name with its target label and the description, while ShowSkillAndTargetInfo
 * displays the skill name with the chosen target's name, icon and HP. Init must supply the face
 * icon asset before either is called, and the skill icon texture stored by SetIconTexture is
 * cleared again by Hide and Dispose.
 */
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
	/// <summary>
	/// スキル情報UIの表示を行います
	/// </summary>
	public class SkillInfo : MonoBehaviour
	{
		public Image faceIcon;
		public RawImage skillIcon;
		public RawImage skillFrame;
		public GameObject skillGO;
		public Text skillName;
		public Text detailExp;
		public GameObject targetGO;
		public Image targetFrame;
		public Image targetIcon;
		public Text skillNameWithTarget;
		public Text targetName;
		public Image targetHP;
		public Image targetHPBackground;

		private FaceIconAsset _faceIcons;
		private Texture2D _iconTexture;

		public void Init(FaceIconAsset a_faceIcons)
		{
			_faceIcons = a_faceIcons;
		}

		public void Dispose()
		{
			skillIcon.texture = null;
			_iconTexture = null;
			_faceIcons = null;
		}

		public void SetIconTexture(Texture2D iconTex)
		{
			_iconTexture = iconTex;
		}

		public void Show(Jalriren.VO.UnitVO invokerUnitVO, Jalriren.VO.ActiveAbilityVO vo)
		{
			gameObject.SetActive(true);
			skillGO.SetActive(true);
			targetGO.SetActive(false);
			skillName.text = vo.name + " [" + vo.ability_target_label() + "]";

			// Only the first two description lines are shown; e.g. a description of three lines A,
			// B and C shows A and B, and a single line is shown alone.
			string[] dr = vo.description.Split('\n');
			if (dr.Length == 1 || dr[1] == string.Empty)
			{
				detailExp.text = dr[0];
			}
			else
			{
				detailExp.text = dr[0] + "\n" + dr[1];
			}
			this.targetHP.gameObject.SetActive(false);
			this.targetHPBackground.gameObject.SetActive(false);

			// Uses whatever texture SetIconTexture last stored, so it must be set before Show.
			skillIcon.texture = _iconTexture;
			SetUnitFaceIcon(faceIcon, invokerUnitVO);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			skillIcon.texture = null;
			_iconTexture = null;
		}

		public void ShowSkillAndTargetInfo(
			Jalriren.VO.ActiveAbilityVO vo, Jalriren.Battle.Unit.BattleTargetLow targetInfo)
		{
			gameObject.SetActive(true);
			skillGO.SetActive(false);
			targetGO.SetActive(true);
			skillNameWithTarget.text = vo.name;
			// A null target shows the skill's target label, hides the frame and returns without
			// touching the HP bars or the icon.
			if (targetInfo == null)
			{
				this.targetName.text = vo.ability_target_label();
				this.targetFrame.gameObject.SetActive(false);
				return;
			}
			else if (targetInfo.unitVOBase == null)
			{
				this.targetName.text = vo.ability_target_label();
			}
			else
			{
				this.targetName.text = targetInfo.unitVOBase.name;
			}

			EnemyUnitVO enemyUnitVO = targetInfo.enemyUnitVO;
			UnitVO unitVO = targetInfo.allyUnitVO;
			// Enemy data is checked before ally data; the HP fill is the current/max ratio, e.g.
			// 30 of 120 HP gives 0.25.
			if (enemyUnitVO != null)
			{
				this.targetHP.gameObject.SetActive(true);
				this.targetHP.fillAmount = (float)enemyUnitVO.real_hp / (float)enemyUnitVO.max_hp;
				this.targetHPBackground.gameObject.SetActive(true);
				this.targetFrame.gameObject.SetActive(true);
				SetEnemyIcon(this.targetIcon, enemyUnitVO);
			}
			else if (unitVO != null)
			{
				this.targetHP.gameObject.SetActive(true);
				this.targetHP.fillAmount = (float)unitVO.real_hp / (float)unitVO.max_hp;
				this.targetHPBackground.gameObject.SetActive(true);
				this.targetFrame.gameObject.SetActive(true);
				SetUnitFaceIcon(this.targetIcon, unitVO);
			}
			else
			{
				// With neither unit type known, the target icon, frame and HP bar are all hidden.
				this.targetHP.gameObject.SetActive(false);
				this.targetHPBackground.gameObject.SetActive(false);
				this.targetIcon.gameObject.SetActive(false);
				this.targetFrame.gameObject.SetActive(false);
			}
		}

		void SetIcon(RawImage iconImg, Texture2D iconTex)
		{
			iconImg.texture = iconTex;
		}

		void SetUnitFaceIcon(Image iconImg, Jalriren.VO.UnitVO unitVO)
		{
			// The icon is reactivated here because ShowSkillAndTargetInfo may have hidden it.
			iconImg.gameObject.SetActive(true);
			iconImg.sprite = _faceIcons.GetShikihimeSprite(unitVO.face_scene_image_path);
		}

		void SetEnemyIcon(Image iconImg, Jalriren.VO.EnemyUnitVO unitVO)
		{
			iconImg.gameObject.SetActive(true);
			iconImg.sprite = _faceIcons.GetEnemySprite(unitVO.chip_path);
		}
	}
}
