/*
 * Fades a graphic's alpha between its starting value and zero along a cosine wave; Initialize
 * takes the current color as the base and restarts the clock.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Jalriren.UI
{
	/// <summary>
	/// Graphic のアルファを周期的に上げ下げして点滅させる
	/// </summary>
	public class BlinkGraphic : MonoBehaviour {

		private MaskableGraphic _graphic;
		[SerializeField]
		private float _cycleTime = 0.5f;			// 消えてから戻るまでの半周期
		private Color _originalColor;			// 点滅の元になる色
		private float _sec;

		void Awake () {
			Initialize();
		}

		/// <summary>
		/// 今の色から点滅をやり直す
		/// </summary>
		public void Initialize() {
			if (_graphic == null) { _graphic = transform.GetComponent<MaskableGraphic>(); }
			if (_graphic == null) {	// Graphicがついていなかったら点滅しない
				return;
			}
			_originalColor = _graphic.color;
			_sec = 0.0f;
		}

		void Update () {
			if (_graphic == null) {
				return;
			}
			_sec += Time.deltaTime;
			// With _cycleTime 0.5 and a starting alpha of 1, alpha is 1 at 0 s, 0 at 0.5 s and 1
			// again at 1 s, so one full blink takes twice _cycleTime.
			float alpha = _originalColor.a * 0.5f * (1.0f + Mathf.Cos(Mathf.PI / _cycleTime * _sec));
			_graphic.color = new Color(_originalColor.r, _originalColor.g, _originalColor.b, alpha);
		}
	}
}
