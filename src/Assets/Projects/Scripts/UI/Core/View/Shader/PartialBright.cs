/*
 * Puts _mat on the graphic in Awake and mirrors a reactive value into the material's _brightestU
 * float. GetBrightTween resets that value to -1 and returns a tween that moves it to 2 over sec
 * seconds.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
namespace Jalriren.UI.Shader
{
	public class PartialBright : MonoBehaviour {
		[SerializeField]
		private MaskableGraphic _graphic;
		[SerializeField]
		private Material _mat;

		private ReactiveProperty<float> _brightestU = new ReactiveProperty<float> (-1.0f);

		void Awake () {
			_graphic.material = _mat;
			_brightestU.Subscribe ((a) => {
				_mat.SetFloat("_brightestU", a);
			});
		}

		public GoTween GetBrightTween(float sec = 0.5f) {

			_brightestU.Value = -1.0f;

			var dic = new GoTweenConfig();
			dic.floatProp("Value", 2.0f);
			var trans = Go.to(_brightestU, sec, dic);

			return trans;
		}
	}

}
