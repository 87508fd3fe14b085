/*
 * Controls one speaker's dialogue box. Initialize names the speaker and reparents the name and
 * line panels under left, centre or right anchors. FadeIn scales the box up, and the new-line
 * methods grow the line panel by one row. Each of these animation entry points first completes the
 * current tween, so a new animation starts from the previous one's final state. Tween callbacks
 * update mode and _currentTween, and Dispose rewinds the tweens to their start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
    public class Speaker : MonoBehaviour {
        // アニメーション時間
        private const float FADE_DURATION = 0.2f;
        private const float NEW_LINE_DURATION = 0.5f;
        private const float NEW_LINE_HIGH_SPEED_DURATION = 0.1f;

        // アニメーションのモード
        public enum Mode {
            None,
            FadeInStart,
            FadingIn,
            FadeInFinish,
            NewLineMoveStart,
            NewLineMove,
            NewLineMoveFinish
        }

        private Mode _mode;
        public Mode mode {
            get {
                return _mode;
            }

            // Logs only real changes, which matters because onUpdate callbacks assign the same
            // mode every frame.
            private set {
                if (_mode != value) {
                    Debug.Log (_mode + " -> " + value);
                }
                _mode = value;
            }
        }

        /// <summary>
        /// Incremented in every onUpdate of a new-line tween, so it counts animation update ticks
        /// rather than lines added.
        /// </summary>
        private int _newLineCount;
        public int newLineCount {
            get {
                return _newLineCount;
            }

            private set {
                _newLineCount = value;
            }
        }

        [SerializeField]
        private CanvasGroup _canvasGroup;

        [SerializeField]
        private GameObject _serifPanelGO;

        [SerializeField]
        private GameObject _speakerPanelGO;

        private GoTween _fadeInTween;
        private GoTween _newLineTween;
        private GoTween _newLineHighSpeedTween;

        // 現在実行されているアニメーション
        private GoTween _currentTween;

        private string _speakerName;

        private int _position_type;

        /// <summary>
        /// Editor Reset hook that wires the serialized references by looking up SerifPanel and
        /// SpeakerPanel anywhere under this object.
        /// </summary>
        void Reset () {
            _canvasGroup = gameObject.GetComponent<CanvasGroup> ();
            _serifPanelGO = transform.FindDeep ("SerifPanel");
            _speakerPanelGO = transform.FindDeep ("SpeakerPanel");
        }

        /// <summary>
        /// Built once here; FadeIn replays this same tween rather than creating a new one.
        /// </summary>
        void Awake () {
            _fadeInTween = CreateSerifPanelFadeInTween ();
        }

        public void Initialize (string speakerName, int position_type) {
            _canvasGroup.alpha = 1;

            _speakerName = speakerName;
            _position_type = position_type;

            initSpeakerName ();
            initSefitPanel ();
        }

        private void initSpeakerName () {
            // A null name marks narration: the name panel is hidden and no position is applied,
            // even if position_type is set.
            if (_speakerName == null) {
                _speakerPanelGO.gameObject.SetActive (false); // ナレーター
                return;
            }

            setSpeakerName (_speakerName);

            // position_type 1, 2 and 3 pick the Left, Center or Right anchor. Any other value
            // leaves the panel under its current parent with its current active state.
            switch (_position_type) {
                case 1:
                    setSpeakerPanelPosition (_canvasGroup.FindDeep ("Left").transform);
                    break;
                case 2:
                    setSpeakerPanelPosition (_canvasGroup.FindDeep ("Center").transform);
                    break;
                case 3:
                    setSpeakerPanelPosition (_canvasGroup.FindDeep ("Right").transform);
                    break;
            }
        }

        private void initSefitPanel () {
            // Uses the same 1/2/3 mapping for the line panel, with the SerifPanelLeft,
            // SerifPanelCenter and SerifPanelRight anchors.
            switch (_position_type) {
                case 1:
                    setSefitPanelPosition (_canvasGroup.FindDeep ("SerifPanelLeft").transform);
                    break;
                case 2:
                    setSefitPanelPosition (_canvasGroup.FindDeep ("SerifPanelCenter").transform);
                    break;
                case 3:
                    setSefitPanelPosition (_canvasGroup.FindDeep ("SerifPanelRight").transform);
                    break;
            }
        }

        private void setSpeakerName (string name) {
            _canvasGroup.FindDeep ("SpeakerNameText")
                .GetComponentsInChildren<Text> (true) [0].text = name;
        }

        public void setSpeakerPanelPosition (Transform transform) {
            // Passing false keeps the panel's local position, scale and rotation relative to the
            // new anchor instead of its world placement.
            _speakerPanelGO.transform.SetParent (transform, false);
            _speakerPanelGO.gameObject.SetActive (true);
        }

        public void setSefitPanelPosition (Transform transform) {
            _serifPanelGO.transform.SetParent (transform, false);
            _serifPanelGO.gameObject.SetActive (true);
        }

        private GoTween CreateSerifPanelFadeInTween () {
            RectTransform _rectTransform = _canvasGroup.transform as RectTransform;
            // Go.from animates from a localScale of 0.4 back to the transform's own scale, so the
            // box grows from 40% to full size over FADE_DURATION.
            GoTween tween = Go.from (
                _rectTransform,
                FADE_DURATION,
                new GoTweenConfig ()
                .setEaseType (GoEaseType.Linear)
                .addTweenProperty (new Vector3TweenProperty ("localScale", new Vector3 (0.4f, 0.4f, 1.0f), false))
                .onBegin ((_tween) => {
                    _currentTween = _fadeInTween;
                    mode = Mode.FadeInStart;
                })
                .onUpdate ((_tween) => {
                    mode = Mode.FadingIn;
                })
                .onComplete ((_tween) => {
                    _currentTween = null;
                    mode = Mode.FadeInFinish;
                })
            );
            // Kept after completion so FadeIn can rewind and replay it; jumping to time 0 and
            // pausing leaves it waiting at its start state.
            tween.autoRemoveOnComplete = false;
            tween.goTo (0.0f, true);
            tween.pause ();
            return tween;
        }

        private GoTween CreateNewLineTween (bool isHighSpeed = false)
        {
            var config = new GoTweenConfig ()
                .setEaseType (GoEaseType.CubicOut)
                .onBegin ((_tween) => {
                    _currentTween = _newLineTween;
                    mode = Mode.NewLineMoveStart;
                })
                .onUpdate ((_tween) => {
                    mode = Mode.NewLineMove;
                    newLineCount += 1;
                })
                .onComplete ((_tween) => {
                    _currentTween = null;
                    mode = Mode.NewLineMoveFinish;
                });

            // Targets are read from the panel's size and position when the tween is created, so
            // each call adds one row to the previous result. For example, a panel 100 high at y 0
            // goes to height 130 at y -15, and the next call takes it to 160 at y -30.
            Vector2 sizeDlt = _serifPanelGO.GetComponent<RectTransform> ().sizeDelta;
            config.vector2Prop ("sizeDelta", new Vector2 (sizeDlt.x, sizeDlt.y + 30), false);

            // 表示位置変更
            RectTransform _serifTransform = _serifPanelGO.GetComponent<RectTransform> ();
            config.localPosition (new Vector3 (
                _serifTransform.localPosition.x,
                _serifTransform.localPosition.y - 15,
                _serifTransform.localPosition.z)
            );
            float duration = (isHighSpeed) ? NEW_LINE_HIGH_SPEED_DURATION : NEW_LINE_DURATION;
            var tween = Go.to (_serifTransform, duration, config);
            tween.goTo (0.0f, true);
            tween.pause ();

            return tween;
        }

        // メイン処理
        void Update () {
            switch (mode) {
                // FadeIn
                case Mode.FadeInStart:
                    break;
                case Mode.FadingIn:
                    break;
                case Mode.FadeInFinish:
                    break;

                    // New Line
                case Mode.NewLineMoveStart:
                    break;
                case Mode.NewLineMove:
                    break;
                case Mode.NewLineMoveFinish:
                    break;
            }
        }

        public void Dispose () {
            // Rewinds each tween created so far to its start and pauses it; the new-line tweens
            // are rebuilt on each call, while the fade-in tween is reused.
            _fadeInTween.goTo (0.0f, true);
            _fadeInTween.pause ();

            if (_newLineTween != null) {
                _newLineTween.goTo (0.0f, true);
                _newLineTween.pause ();
            }

            if (_newLineHighSpeedTween != null) {
                _newLineHighSpeedTween.goTo (0.0f, true);
                _newLineHighSpeedTween.pause ();
            }

            _currentTween = null;
        }

        public Text getSerifText () {
            return _serifPanelGO.FindDeep ("SerifText").GetComponentsInChildren<Text> (true) [0];
        }

        public void FadeIn () {
            FinishCurrentAnimation ();

            _fadeInTween.goToAndPlay (0.0f, true);
        }

        public void NewLineTween () {
            // Completing the running tween first lets the new tween read the finished size and
            // position when it is created.
            FinishCurrentAnimation ();
            _newLineTween = CreateNewLineTween ();
            _newLineTween.goToAndPlay (0.0f, true);
        }

        public void NewLineHighSpeedTween () {
            FinishCurrentAnimation ();
            _newLineHighSpeedTween = CreateNewLineTween (true);
            _newLineHighSpeedTween.goToAndPlay (0.0f, true);
        }

        public void FinishCurrentAnimation () {
            if (_currentTween != null) {
                Debug.Log ("FinishCurrentAnimation");
                _currentTween.complete ();
            }
        }
    }
}
