/*
 * Level-up screen that only writes the job levels before and after into its two texts; with
 * beforeJobLevel 4 and unitVO.job_level 5 they read Lv4 and Lv5.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	/// <summary>
	/// レベルアップ演出 (上がる前と後のレベルを見せる。モーダルをタップで閉じる)
	/// </summary>
	public class LevelUpAnimationScreen : ScreenBase
	{
		[SerializeField]
		private Text _beforeLevelText;
		[SerializeField]
		private Text _afterLevelText;

		public void Initialize (UnitVO unitVO, int beforeJobLevel)
		{
			_beforeLevelText.text = "Lv" + beforeJobLevel;
			_afterLevelText.text = "Lv" + unitVO.job_level;
		}
	}
}
