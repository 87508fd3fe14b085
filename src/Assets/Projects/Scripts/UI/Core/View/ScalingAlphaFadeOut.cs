/*
 * Repeats a cycle on a UI graphic. Over each _cycleTime seconds the scale grows linearly from
 * _fromScale to _toScale while alpha falls along a cosine from its original value, then _sec
 * restarts at zero. Update advances _sec and drives both, and does nothing while the graphic is
 * missing or disabled. Initialize records the current alpha as the original and restarts the
 * cycle.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Jalriren.UI
{
	public class ScalingAlphaFadeOut : MonoBehaviour {

		private MaskableGraphic _graphic;
		public float goalRatio = 0.5f;			// アルファ値の変化する割合 50%なら半分まで変化する
		private Color _originalColor = new Color(0, 0, 0);	// 元のカラー
		[SerializeField]
		private float _cycleTime = 0.5f;			// 変色する時間　これが周期となる
		[SerializeField]
		private Vector2 _fromScale = new Vector2(0, 0);	// スケールの変更前の値
		[SerializeField]
		private Vector2 _toScale = new Vector2(1, 1);	// スケールの変更の値 デフォルトは1,1が入る

		private float _sec;
		public float sec { get{ return _sec; } set{ _sec = value; } }

		void Awake () {
			_graphic = transform.GetComponent<MaskableGraphic>();
			if (_graphic == null) {	// オブジェクトにImageがついていなかったら処理終了
				return;
			}

			Initialize();
		}

		/// <summary>
		/// 初期化関数
		/// </summary>
		public void Initialize() {
			if (_graphic == null){ _graphic = transform.GetComponent<MaskableGraphic>();}
			_originalColor = _graphic.color;
			_sec = 0.0f;
		}
		
		void Update () {

			if (_graphic == null) {
				return;
			}
			if (_graphic.enabled == false) {
				return;
			}

			_sec += Time.deltaTime;
			AlphaVibration();
			ScalingObject ();
		}

		// αに変化をつける
		void AlphaVibration() {
			// alpha = a * ((1 + g) / 2 + (1 - g) / 2 * cos(π t / T)): with a = 1 and g = 0.5, t =
			// 0 gives 1 and t = T gives 0.5.
			float alpha = (1.0f+goalRatio)*0.5f*_originalColor.a+(1.0f-goalRatio)*0.5f*_originalColor.a*Mathf.Cos(Mathf.PI/_cycleTime * _sec);
			_graphic.color = new Color(_graphic.color.r, _graphic.color.g, _graphic.color.b, alpha);
		}

		// スケールを実際に変化させているところ
		void ScalingObject() {
			float rate = _sec/_cycleTime;
			transform.localScale = Vector2.Lerp(_fromScale, _toScale, rate);
			// The reset comes after the scale is set, so one frame can use a rate just over 1,
			// which Lerp clamps to _toScale.
			if (_sec > _cycleTime) {	// 変化が終わっていたらリセット
				_sec = 0.0f;
			}
		}
	}
}
