/*
 * Shows one standing character portrait inside a CanvasGroup and animates it with GoKit tweens: it
 * fades by driving the group's alpha, shakes, and tints the face parts bright or gray. Awake
 * builds the fade and shake tweens paused at their start. FadeIn and FadeOut first complete
 * whatever tween is running, then replace their own tween with a fresh one and play it. Apart from
 * being cleared by Dispose and FinishCurrentAnimation, _currentTween and mode are set only in the
 * tween callbacks. Initialize or UpdateNameAndGameObject supply the face prefab, the mirroring and
 * the symbol texture, and Dispose rewinds all tweens so the object can be reused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    [RequireComponent (typeof(CanvasGroup))]
    public class StandingCharacter : MonoBehaviour {
        /// <summary>
        /// Progress of the last tween, set from its begin, update and complete callbacks; it stays
        /// None until the first tween begins.
        /// </summary>
        public enum Mode
        {
            None,
            FadeInStart,
            FadingIn,
            FadeInFinish,
            FadeOutStart,
            FadingOut,
            FadeOutFinish,
            ShakeStart,
            Shaking,
            ShakeFinish
        }
        /// <summary>
        /// Turns an angle in degrees into an alternating offset for the shake tween, which animates
        /// angle from 0 to 180.
        /// </summary>
        private class Shaker
        {
            private int sign = 1;

            public float angle {
                get;
                set;
            }
            public float sin {
                get {
                    return Mathf.Sin (Mathf.PI * angle / 180);
                }
            }
            /// <summary>
            /// Each read flips the sign, so successive reads alternate sides; at angle 90 the sin
            /// is 1 and reads give -1, 1, -1 and so on. Read it once per frame, since every extra
            /// read changes the next result.
            /// </summary>
            public float shakedSin {
                get {
                    this.sign *= -1;
                    return this.sin * this.sign; 
                }
            }
            public Shaker(float angle = 0)
            {
                this.angle = angle;
            }
        }

        /// <summary>
        /// Seconds for a full fade; each fade runs from its fixed start alpha whatever the current
        /// alpha is.
        /// </summary>
        const float FADE_DURATION = 1;
        const float SHAKE_DURATION = .5f;

        Mode _mode;

        [SerializeField]
        CanvasGroup _canvasGroup;
        [SerializeField]
        Image _characterImage;
        [SerializeField] RawImage _effectImage;

        GameObject _faceScene;

        GoTween _fadeInTween;
        GoTween _fadeOutTween;
        GoTween _shakeTween;
        Shaker _shaker;
        GoTween _currentTween;
        /// <summary>
        /// The setter logs only real transitions, so repeated onUpdate calls that set the same mode
        /// add nothing to the log.
        /// </summary>
        public Mode mode {
            get {
                return _mode;
            }
            private set{
                if (_mode != value) {
                    Debug.Log(_mode+" -> "+value);
                }
                _mode = value;
            }
        }

        #region Unity lifecycle

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor. It fills the
        /// serialized references from this object's CanvasGroup and from the Image on the object
        /// FindDeep returns for "CharacterImage"; _effectImage is left to be assigned by hand.
        /// </summary>
        void Reset() {
            this._canvasGroup = this.GetComponent<CanvasGroup> ();
            _characterImage = this.FindDeep ("CharacterImage", true).GetComponent<Image>();
        }

        /// <summary>
        /// _shaker must exist before CreateShakeTween runs, because that tween animates the
        /// shaker's angle.
        /// </summary>
        void Awake() {
            _shaker = new Shaker ();
            _fadeInTween = CreateFadeInTween();
            _fadeOutTween = CreateFadeOutTween();
            _shakeTween = CreateShakeTween(_shaker);
        }
        #endregion

        /// <summary>
        /// Starts fully transparent, so the portrait stays hidden until FadeIn runs.
        /// </summary>
        public void Initialize(string name,GameObject faceSceneGO, int inverseKind, Texture2D symbolTexture = null){
            this._canvasGroup.alpha = 0;
            UpdateNameAndGameObject (name, faceSceneGO, inverseKind, symbolTexture);
        }

        public void UpdateNameAndGameObject(string name, GameObject faceSceneGO, int inverseKind, Texture2D symbolTexture = null){
            RectTransform characterRectTrans = this._characterImage.GetComponent<RectTransform>();
            RectTransform effectImageRectTrans = this._effectImage.GetComponent<RectTransform> ();

            // An inverseKind of 0 leaves the current scale, 1 mirrors horizontally with x = -1,
            // and any other value sets x = 1. The effect image copies the character's scale, so
            // the symbol flips together with the portrait.
            if (inverseKind != 0) {
                Vector3 temp = characterRectTrans.localScale;
                temp.x = inverseKind == 1 ? -1:1;
                characterRectTrans.localScale = temp;

                temp = characterRectTrans.localScale;
                temp.x = inverseKind == 1 ? -1:1;
                effectImageRectTrans.localScale = temp;

                Debug.Log(_characterImage.name+": "+inverseKind);
            }

            //同期間同じキャラが表示されていれば表情を変えるのみ
            if(faceSceneGO != null) {
                bool isNewCharacter = true;
                // Unity defers Destroy to the end of the frame, so the children stay in place
                // while this loop walks them.
                foreach (Transform item in this._characterImage.transform) {
                    if (item.name != faceSceneGO.name) {
                        GameObject.Destroy (item.gameObject);
                    } else {
                        isNewCharacter = false;
                    }
                }
                if (isNewCharacter) {
                    _faceScene = GameObject.Instantiate (faceSceneGO);
                    // Instantiate appends "(Clone)" to the name; restoring the prefab name lets
                    // the next call's name comparison find this face and keep it.
                    _faceScene.name = faceSceneGO.name;
                    // Passing false keeps the prefab's local position, rotation and scale under
                    // the character image.
                    _faceScene.transform.SetParent (this._characterImage.transform, false);

                    // A new face starts bright; every direct child is expected to carry an Image,
                    // as Brighten and Darken also assume.
                    foreach (Transform child in _faceScene.transform) {
                        Image image = child.GetComponent<Image> ();
                        image.color = Color.white;
                    }
                }
            }
            // A null texture hides the symbol overlay instead of showing an empty image.
            if (symbolTexture != null) {
                _effectImage.gameObject.SetActive (true);
                _effectImage.texture = symbolTexture;
            } else {
                _effectImage.gameObject.SetActive (false);
            }
        }

        void Update() {
            switch (this.mode) {
                case Mode.FadeInStart:
                    break;
                case Mode.FadingIn:
                    break;
                case Mode.FadeInFinish:
                    break;
                case Mode.FadeOutStart:
                    break;
                case Mode.FadingOut:
                    break;
                case Mode.FadeOutFinish:
                    break;
                case Mode.ShakeStart:
                    break;
                case Mode.Shaking:
                    break;
                case Mode.ShakeFinish:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tweens are rewound and paused rather than destroyed, so FadeIn and FadeOut can still
        /// destroy and rebuild them later. Clearing _currentTween keeps FinishCurrentAnimation from
        /// completing a rewound tween.
        /// </summary>
        public void Dispose(){
            this._characterImage.sprite = null;
            this._fadeInTween.goTo (0, true);
            this._fadeInTween.pause ();

            this._fadeOutTween.goTo (0, true);
            this._fadeOutTween.pause ();

            this._shakeTween.goTo (0, true);
            this._shakeTween.pause ();

            this._currentTween = null;
        }

        /// <summary>
        /// Completing the running tween first fires its onComplete, so a half-done fade-out snaps
        /// to alpha 0 before this fade starts from 0. A new tween replaces the old one each time;
        /// the onBegin closure reads the _fadeInTween field only when it runs, so _currentTween
        /// points at the new tween.
        /// </summary>
        public void FadeIn() {
            FinishCurrentAnimation ();
            this._fadeInTween.destroy ();
            this._fadeInTween = CreateFadeInTween();
            this._fadeInTween.goToAndPlay (0, true);
        }

        public void FadeOut() {
            FinishCurrentAnimation ();
            this._fadeOutTween.destroy ();
            this._fadeOutTween = CreateFadeOutTween();
            this._fadeOutTween.goToAndPlay (0, true);
        }

        /// <summary>
        /// Shakes the CanvasGroup's transform for 0.4 seconds with up to 0.15 units along x,
        /// through GoKit's shake extension rather than _shakeTween.
        /// </summary>
        public void Shake() {
            FinishCurrentAnimation ();
            GoKitTweenExtensions.shake (this._canvasGroup.transform, 0.4f, new Vector3 (0.15f, 0, 0), GoShakeType.Position, 1, false);
        }

        /// <summary>
        /// complete() jumps the tween to its end and runs onComplete, which sets the final alpha
        /// and the Finish mode.
        /// </summary>
        public void FinishCurrentAnimation() {
            if (this._currentTween != null) {
                Debug.Log ("FinishCurrentAnimation");
                this._currentTween.complete ();
                this._currentTween = null;
            }
        }

        public void Brighten (){
            if (_faceScene != null) {
                foreach (Transform child in _faceScene.transform) {
                    Image image = child.GetComponent<Image> ();
                    image.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Color.gray is (0.5, 0.5, 0.5, 1), so each face part is drawn at half brightness;
        /// Brighten restores white.
        /// </summary>
        public void Darken (){
            if (_faceScene != null) {
                foreach (Transform child in _faceScene.transform) {
                    Image image = child.GetComponent<Image> ();
                    image.color = Color.gray;
                }
            }
        }

        #region CreateAnimation
        /// <summary>
        /// Tweens the CanvasGroup's alpha to an absolute 1 over FADE_DURATION. autoRemoveOnComplete
        /// is false, so the tween survives completion and can be rewound, and it is parked paused
        /// at time 0 until FadeIn plays it.
        /// </summary>
        GoTween CreateFadeInTween() {
            GoTweenConfig conf = new GoTweenConfig ();
            conf.floatProp ("alpha", 1, false);
            // Forcing alpha to 0 makes every fade-in start from fully transparent, whatever alpha
            // the group had.
            conf.onBegin ((AbstractGoTween _tween) => {
                this._canvasGroup.alpha = 0;
                this._currentTween = this._fadeInTween;
                this.mode = Mode.FadeInStart;
            });
            conf.onUpdate ((AbstractGoTween _tween) => {
                    this.mode = Mode.FadingIn;
            });
            conf.onComplete((AbstractGoTween _tween) => {
                this._canvasGroup.alpha = 1;
                this._currentTween = null;
                this.mode = Mode.FadeInFinish;
            });
            GoTween tween = Go.to (this._canvasGroup, FADE_DURATION, conf);
            tween.autoRemoveOnComplete = false;
            tween.goTo (0, true);
            tween.pause ();
            return tween;
        }

        /// <summary>
        /// Mirrors CreateFadeInTween: alpha goes from a forced 1 down to 0.
        /// </summary>
        GoTween CreateFadeOutTween() {
            GoTweenConfig conf = new GoTweenConfig ();
            conf.floatProp ("alpha", 0, false);
            conf.onBegin ((AbstractGoTween _tween) => {
                this._canvasGroup.alpha = 1;
                this._currentTween = this._fadeOutTween;
                this.mode = Mode.FadeOutStart;
            });
            conf.onUpdate ((AbstractGoTween _tween) => {
                    this.mode = Mode.FadingOut;
            });
            conf.onComplete((AbstractGoTween _tween) => {
                this._canvasGroup.alpha = 0;
                this._currentTween = null;
                this.mode = Mode.FadeOutFinish;
            });
            GoTween tween = Go.to (this._canvasGroup, FADE_DURATION, conf);
            tween.autoRemoveOnComplete = false;
            tween.goTo (0, true);
            tween.pause ();
            return tween;
        }

        /// <summary>
        /// Drives shaker.angle from 0 to 180 over SHAKE_DURATION. Each update places the character
        /// image at x = ±25 × sin(angle), so the swing grows to 25 at 90 degrees and dies out at
        /// 180, flipping sides every frame.
        /// </summary>
        GoTween CreateShakeTween(Shaker shaker) {
            GoTweenConfig conf = new GoTweenConfig ();
            conf.floatProp ("angle", 180, false);
            conf.onBegin ((AbstractGoTween _tween) => {
                // Resetting angle makes a replayed shake start from zero amplitude.
                shaker.angle = 0;
                this._currentTween = this._shakeTween;
                this.mode = Mode.ShakeStart;
            });
            conf.onUpdate ((AbstractGoTween _tween) => {
                // Only x is changed; the y and z of the image's local position are kept.
                var pos = this._characterImage.rectTransform.localPosition;
                pos.x = shaker.shakedSin * 25;
                this._characterImage.rectTransform.localPosition = pos;
                this.mode = Mode.Shaking;
            });
            conf.onComplete((AbstractGoTween _tween) => {
                this._currentTween = null;
                this.mode = Mode.ShakeFinish;
            });
            GoTween tween = Go.to (shaker, SHAKE_DURATION, conf);
            tween.autoRemoveOnComplete = false;
            tween.goTo (0, true);
            tween.pause ();
            return tween;
        }
        #endregion
    }
        
}
