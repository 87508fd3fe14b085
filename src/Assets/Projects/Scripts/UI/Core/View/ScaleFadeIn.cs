/*
 * On Awake, tweens localScale from _fadeInSize back to its current value over _fadeInSec, so the
 * object grows into place.
 */
using UnityEngine;
namespace Jalriren.UI
{
	public class ScaleFadeIn : MonoBehaviour
	{
		public float _fadeInSec = 0.2f;
		public Vector3 _fadeInSize = new Vector3(0.6f, 0.6f, 1.0f);

		void Awake() 	
		{
			ScaleFadeInTween();
		}

		GoTween ScaleFadeInTween()
		{
			var dic = new GoTweenConfig();
			dic.vector3Prop("localScale", _fadeInSize);

			var rectTransform = this.transform as RectTransform;
			return Go.from(rectTransform, _fadeInSec, dic);
		}
	}
}
