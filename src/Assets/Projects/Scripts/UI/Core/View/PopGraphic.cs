/*
 * Plays a short pop on a RectTransform. One tween grows its size to 110% over 0.5 s, then a delay
 * and a second tween return it to the size it had when PopUp was called. Both targets use the rect
 * size at call time.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Jalriren.UI
{
	public class PopGraphic : MonoBehaviour {

		const float UP_SPEED = 0.5f;
		const float DOWN_SPEED = 0.10f;
		const float POP_UP_RATE = 1.1f;

		RectTransform _rectTransform;

		void Awake () {
			_rectTransform = transform.GetComponent<RectTransform>();
		}
		
		public void PopUp() {
			var config = new GoTweenConfig();
			config
				.sizeDelta(new Vector2((float)(_rectTransform.rect.width * POP_UP_RATE), (float)(_rectTransform.rect.height * POP_UP_RATE)));
			var popUp = Go.to(transform, UP_SPEED, config);

			var config2 = new GoTweenConfig();
			config2
				.sizeDelta(new Vector2(_rectTransform.rect.width, _rectTransform.rect.height));
			var popDonw = Go.to(transform, DOWN_SPEED, config2);

			var goTweenCollectionConfig = new GoTweenCollectionConfig();
			var goTweenChain = new GoTweenChain(goTweenCollectionConfig);
			goTweenChain.append(popUp);
			goTweenChain.appendDelay(DOWN_SPEED);
			goTweenChain.append(popDonw);

			// Jumps to 0.2 s into the chain and plays from there.
			goTweenChain.goToAndPlay(0.2f, true);
		}
	}
}
