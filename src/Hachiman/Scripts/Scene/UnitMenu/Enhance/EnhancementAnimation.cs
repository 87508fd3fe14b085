/*
 * Plays the enhancement effect over a set of material icons. Initialize hides each material's
 * parent, spawns an effect at each material and starts a wait for the effect particle to reach 2.6
 * seconds. The wait then places a ring effect at the destination and lets Update slide every
 * spawned effect there. Once the slide finishes, a second coroutine waits for the ring to stop,
 * shows the materials again and calls the callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Jalriren.SceneController
{
		public class EnhancementAnimation : MonoBehaviour
		{
		
				private List<GameObject> _materialList;
				private RectTransform _destination;
				[SerializeField]
				private GameObject _enhanceAnimationPrefab;
				[SerializeField]
				private GameObject _eff_eve_bigPrefab;
				private ParticleSystem _materialParticle;
				private ParticleSystem _eveRingParticle;
				private List<RectTransform> _materialAnimationList = new List<RectTransform> ();
				private float _time;
				private Action _callback;
				private bool _animationStart;
				// 強化シーンのエフェクト再生時間
				private const float WAIT_TIME_BEFORE_ANIMATION = 2.6f; 
				private bool _animationEnd;
				private const float _speed = 1.25f;
		
				public void Initialize (List<GameObject> materialList, RectTransform destination, Action callback)
				{
						this._materialList = materialList;
						this._destination = destination;
						this._callback = callback;
						foreach (GameObject material in this._materialList) {
								GameObject go = UnityEngine.Object.Instantiate<GameObject> (this._enhanceAnimationPrefab);
								// The field is overwritten on each pass, so only the particle of
								// the last material's effect is timed by WaitBeforeAnimation.
								this._materialParticle = go.FindDeep ("thunder1").GetComponent<ParticleSystem> ();
								go.transform.SetParent (this.transform, false);
								go.AddComponent<RectTransform> ();
								go.GetComponent<RectTransform> ().position = material.GetRectTransform ().position;
								this._materialAnimationList.Add (go.GetRectTransform ());
								material.transform.parent.gameObject.SetActive (false);
						}
						this.StartCoroutine ("WaitBeforeAnimation");
				}

				public void Update ()
				{
						// Update does nothing until WaitBeforeAnimation has spawned the ring
						// effect and set the start flag.
						if (!this._animationStart) {
								return;
						}
						if (this._animationEnd) {
								return;
						}
						for (int i = 0; i < this._materialAnimationList.Count; i++) {
								// Lerping from the current position with a growing factor moves
								// each effect a larger share of the remaining distance every
								// frame. On the first frame the factor is 0, so nothing moves.
								this._materialAnimationList [i].position = Vector2.Lerp (this._materialAnimationList [i].GetRectTransform ().position, this._destination.position, this._time);
						}
						// At 1.25 per second the factor reaches 1 after about 0.8 s, which is
						// about 48 frames at 60 fps.
						this._time += UnityEngine.Time.deltaTime * _speed;
						if (this._time >= 1.0) {
								StartCoroutine ("WaitAfterAnimation");
						}
				}
				
				private IEnumerator WaitBeforeAnimation ()
				{
						yield return new WaitWhile (() => (double)this._materialParticle.time < WAIT_TIME_BEFORE_ANIMATION);
						GameObject go = UnityEngine.Object.Instantiate<GameObject> (this._eff_eve_bigPrefab);
						go.transform.SetParent (this.transform, false);
						go.AddComponent<RectTransform> ();
						go.GetComponent<RectTransform> ().position = this._destination.position;
						this._eveRingParticle = go.FindDeep ("glitter1 (1)").GetComponent<ParticleSystem> ();
						this._animationStart = true;
				}

				private IEnumerator WaitAfterAnimation ()
				{
						// The flag is set before the first yield, so it is already true by the
						// next Update and this coroutine is started only once.
						this._animationEnd = true;
						yield return new WaitWhile (() => this._eveRingParticle.isPlaying);
						using (List<GameObject>.Enumerator enumerator = this._materialList.GetEnumerator ()) {
								while (enumerator.MoveNext ()) {
										enumerator.Current.transform.parent.gameObject.SetActive (true);
								}
						}
						this._callback ();
				}

		}
}
