/*
 * Holds UI references for an enemy display. StartMask grays the HP gauge and its frame, and
 * StopMask returns both to white.
 */
using UnityEngine;
using Jalriren.SwfMovieClip;
using UnityEngine.UI;

namespace Jalriren.Battle.Unit {
	/// <summary>
	/// オートレイドでの時のみ使用される大きいやつです
	/// </summary>
	public class LargeEnemyBattleUnit : MonoBehaviour {

		public GameObject targetCursorGO;
		public Image  hpGauge;
		public Image gaugeFrame;
		public Text enemyName;
		public GameObject shaked;

		/// <summary>
		/// マスクする処理です
		/// </summary>
		public void StartMask() {
			hpGauge.color = Color.gray;
			gaugeFrame.color = Color.gray;

		}
		/// <summary>
		/// マスクを外す処理です
		/// </summary>
		public void StopMask() {
			hpGauge.color = Color.white;
			gaugeFrame.color = Color.white;
		}
	}
}
