/*
 * Plays a squash-and-stretch pop on this transform: scale jumps to zero, then tweens to (2, 0.5),
 * (0.5, 2) and (1, 1), each over a third of duration (0.165 s for 0.5). The chain destroys itself
 * when done.
 */
using UnityEngine;
namespace Jalriren.UI
{
	public class PunipuniMove : MonoBehaviour {
		public void Play(float duration = 0.5f) {
			transform.localScale = Vector2.zero;
			var tweens = new GoTweenChain ();
			tweens.append (transform.scaleTo (duration * 0.33f, new Vector3 (2, 0.5f, 1), GoEaseType.QuintOut));
			tweens.append (transform.scaleTo (duration * 0.33f, new Vector3 (0.5f, 2, 1), GoEaseType.Linear));
			tweens.append (transform.scaleTo (duration * 0.33f, new Vector3 (1, 1, 1), GoEaseType.Linear));
			tweens.setOnCompleteHandler ((t) => t.destroy());
			tweens.play ();
		}
	}
}
