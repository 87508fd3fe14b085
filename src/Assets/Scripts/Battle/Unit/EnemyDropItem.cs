/*
 * Animates one dropped item. It moves to y 0 at a random x between -1 and 1 over 1 s, then bounces
 * to y -1.5 over 0.5 s. Meanwhile it tilts to a random angle within ±45°, and from 1.25 s it
 * bounces back to zero.
 */
using UnityEngine;

namespace Jalriren.Battle.Unit {
	public class EnemyDropItem : MonoBehaviour {

		public void Create () {
			Vector2 tarPos = new Vector2(Random.Range(-1f, 1f), 0);
			transform.gameObject.SetActive(true);
			
			GoTweenFlow flow = new GoTweenFlow();
			GoTweenChain chain = new GoTweenChain();
			RectTransform rectTransform = transform as RectTransform;
			GoTween t1 = rectTransform.anchoredPositionTo(1.0f, tarPos, GoEaseType.CircOut);
			GoTween t2 = rectTransform.anchoredPositionTo(0.5f, new Vector2(tarPos.x, -1.5f), GoEaseType.BounceOut);
			chain.append(t1); // アイテムがでてきて
			chain.append(t2); // アイテムが落ちる

			float tarAngle = Random.Range(-45f, 45f);
			// アイテムが回るChainが必要ない
			GoTween t3 = transform.localRotationTo(1.0f, new Vector3(0,0,tarAngle), GoEaseType.Linear);
			GoTween t4 = transform.localRotationTo(0.5f, Vector3.zero, GoEaseType.BounceOut);
			
			flow.insert(0.0f, chain); // アイテムが出てきて落ちる動き
			flow.insert(0.0f, t3); // アイテムが回って戻る動き
			flow.insert(1.25f, t4);
			flow.play();
		}
	}
}
