/*
 * Confirmation window for enhancing a unit. Initialize shows the unit's face icon and the soul
 * grade icon and in-grade level before and after enhancing, and it stores the enhance action. The
 * decision button runs that action and then closes; cancel only closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

using Scenes.Shared;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;

namespace Scenes.UnitMenu
{
	/// <summary>
	/// 強化の確認
	/// </summary>
	public class EnhanceInfoWindow : WindowBase
	{
		[SerializeField] GameObject _unitFaceIconPrefab = null;
		[SerializeField] Transform _unitFaceIconParent = null;
		[SerializeField] RawImage _beforeSoul = null;
		[SerializeField] RawImage _afterSoul = null;
		[SerializeField] Text _beforeSoulGradeLevel = null;
		[SerializeField] Text _afterSoulGradeLevel = null;

		private Action _enhance = null;

		/// <summary>
		/// 生成
		/// </summary>
		/// <param name="unitVO">Unit vo.</param>
		/// <param name="beforeLevel">Before enhance level.</param>
		/// <param name="afterLevel">After enhance level.</param>
		/// <param name="enhance">Enhance.</param>
		public void Initialize (UnitVO unitVO, int beforeLevel, int afterLevel, Action enhance)
		{
			UnitFaceIcon unitIcon = Instantiate (_unitFaceIconPrefab).GetComponent<UnitFaceIcon>();
			unitIcon.Initialize (unitVO);	
			unitIcon.transform.SetParent (_unitFaceIconParent, false);

			// Levels map to grades through the master dictionary, so both levels must be keys in
			// it; each grade then indexes the soul icon array.
			int beforeGrade = App.core.enhancemetnGradeMasterDic[beforeLevel].grade;
			int afterGrade = App.core.enhancemetnGradeMasterDic[afterLevel].grade;

			_beforeSoul.texture = SceneLoader.Instance.uiAssets.iconSoul[beforeGrade];
			_afterSoul.texture = SceneLoader.Instance.uiAssets.iconSoul[afterGrade];

			// The level shown is counted from the first master entry found with the same grade:
			// e.g. if that entry's level is 10 and beforeLevel is 12, 12 + 1 - 10 displays 3.
			var beforeGradeMinLevel = App.core.enhancemetnGradeMasterDic.FirstOrDefault(vo => vo.Value.grade == beforeGrade).Value.level;
			var afterGradeMinLevel = App.core.enhancemetnGradeMasterDic.FirstOrDefault(vo => vo.Value.grade == afterGrade).Value.level;
			_beforeSoulGradeLevel.text = (beforeLevel + 1 - beforeGradeMinLevel).ToString();
			_afterSoulGradeLevel.text = (afterLevel + 1 - afterGradeMinLevel).ToString();;

			_enhance = enhance;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		protected override void Dispose()
		{
			base.Dispose ();
			Destroy (gameObject);
		}

		/// <summary>
		/// 決定ボタン押下処理
		/// </summary>
		public void OnClickDecisionButton()
		{
			// The enhance action runs before the closing animation starts.
			_enhance ();
			AnimationClose ();
		}

		/// <summary>
		/// キャンセルボタン押下処理
		/// </summary>
		public void OnclickCancelButton()
		{
			AnimationClose ();
		}
	}
}
