/*
 * Plays a three-stage reward effect that the player can skip. It fades in _modal, waits for the
 * second particle effect to stop, then spawns the first and third effects while _white fades in.
 * It then sets white to full, hides the modal, destroys the effects and fades white out. When the
 * fade-out completes, the wrapper from Initialize runs the caller's callback, stops the coroutine
 * and destroys this object. A touch that begins at any time sets _skip_motion, which cuts short
 * every remaining wait.
 */
using System.Collections;
using UnityEngine;

namespace Scenes.ExpeditionMenu.Result
{
    public class RewardKatagamiAnimation : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gachaStopperEffect1;
        [SerializeField]
        private GameObject _gachaStopperEffect2;
        [SerializeField]
        private GameObject _gachaStopperEffect3;
        [SerializeField]
        private CanvasGroup _modal;
        [SerializeField]
        private CanvasGroup _white;

        /// <summary>
        /// Once set it is never cleared, so every later wait in the sequence ends at once.
        /// </summary>
        private bool _skip_motion = false;
        /// <summary>
        /// Wrapper set by Initialize; it runs the caller's callback first, then stops the coroutine
        /// and destroys this object.
        /// </summary>
        public System.Action _callback;
        private Coroutine _coroutine;

        /// <summary>
        /// Shared configs that tween a CanvasGroup's alpha up to 1 or down to 0.
        /// </summary>
        private GoTweenConfig _fadeInConfig = new GoTweenConfig()
            .addTweenProperty(new FloatTweenProperty("alpha", 1f))
            ;
        private GoTweenConfig _fadeOutConfig = new GoTweenConfig()
            .addTweenProperty(new FloatTweenProperty("alpha", 0f))
            ;

        // Use this for initialization
        public void Initialize(System.Action callback)
        {
            _callback = () =>
            {
                callback();
                StopCoroutine(_coroutine);
                Destroy(gameObject);
            };
            // Started by method name and stored so the wrapper can stop it.
            _coroutine = StartCoroutine("GachaStopperEffect");
        }

        private IEnumerator GachaStopperEffect()
        {
            //白い紙吹雪
            {
                int step = 0;
                // Completion sets step to 1 and ends the wait; the tween is removed and destroyed
                // even if a skip ended the wait early.
                var tween = new GoTween(_modal, 0.2f, _fadeInConfig, t => step = 1);
                Go.addTween(tween);
                yield return new WaitWhile(() => step < 1 && !_skip_motion);
                Go.removeTween(tween);
                tween.destroy();
            }

            // Spawned under this object; the wait ends when its particles stop or on a skip.
            var effect2 = Instantiate(_gachaStopperEffect2, this.transform, false)
                .GetComponent<ParticleSystem>();
            //スキップ
            yield return new WaitUntil(() => effect2.isStopped || _skip_motion);
            Destroy(effect2.gameObject);

            // The effect component is read from a child named "glitter2" in the instance.
            var effect1 = Instantiate(_gachaStopperEffect1, this.transform, false)
                .FindDeep("glitter2")
                .GetComponent<ParticleSystem>();
            var effect3 = Instantiate(_gachaStopperEffect3, this.transform, false)
                .GetComponent<ParticleSystem>();
            //jumpしてから
            {
                int step = 0;
                GoTweenChain chain = new GoTweenChain();
                chain.append(new GoTween(_white, 1f, _fadeInConfig, t => step = 2));
                chain.play();
                yield return new WaitWhile(() => step < 2 && !_skip_motion);
                chain.destroy();
            }
            // Forcing the final alphas makes a skipped fade-in look the same as a finished one.
            _white.alpha = 1f;
            _modal.alpha = 0f;
            // The fade-out starts at once, and the finishing callback is attached to it right
            // afterwards.
            var fadeout = Go.to(_white, 0.5f, _fadeOutConfig);
            Destroy(effect1.gameObject);
            Destroy(effect3.gameObject);
            fadeout.setOnCompleteHandler((_) =>
            {
                _callback();
            });
        }

        /// <summary>
        /// Only the first touch's Began phase is checked, so mouse clicks do not skip.
        /// </summary>
        private void Update()
        {
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                _skip_motion = true;
            }
        }
    }
}
