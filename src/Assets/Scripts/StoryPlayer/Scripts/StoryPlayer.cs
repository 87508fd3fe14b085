/*
 * Plays a scripted story one scene at a time: each scene shows a typed line of dialogue, a
 * full-screen colour effect or a timed pause, along with a standing character, a background, music
 * and a sound effect. Initialize loads the story and its preloaded assets. Update then runs a
 * per-frame state machine on _mode, where each Start mode does its setup once and moves to an In
 * or Speaking mode. Coroutines, tweens or player clicks move that state to a Finish mode and then
 * to WaitInput, which advances to the next scene through ProceedScene and InitCurrentSceneMode.
 * Choice buttons, a name-entry field, a log view and a still (hide-UI) view step into this flow
 * and return to it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.UI;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Jalriren.VO;



namespace Jalriren.SceneController
{
    public partial class StoryPlayer : MonoBehaviour, IPointerClickHandler
    {

        /// <summary>
        /// States of the playback machine. Update, the coroutines, the tween callbacks and the
        /// click handlers all read and write this single value.
        /// </summary>
        private enum Mode
        {
            None,
            StartStory,
            StartSerif,
            Speaking,
            SpeakingNewLine,
            FinishSerif,
            StartEffect,
            InEffect,
            FinishEffect,
            StartSleep,
            InSleep,
            FinishSleep,
            WaitInput,
            InStill,
            CompleteStory
        }

        /// <summary>
        /// Base delay in seconds between typed characters; SpeakCoroutine adds extra pauses on top
        /// of it.
        /// </summary>
        private const float TYPING_CHAR_INTERVAL = 0.02f;

        /// <summary>
        /// Indexed by the scene's position kind; slot 0 stays null so Left, Center and Right sit at
        /// 1 to 3, and callers check for NONE before indexing.
        /// </summary>
        private List<GameObject> _standingCharacterParentGOList = new List<GameObject>();
        private List<GameObject> _speakerGroupGOList = new List<GameObject>();
        /// <summary>
        /// Preloaded assets keyed by asset bundle path; the current* properties look up the current
        /// scene's background, face, symbol and sound effect here.
        /// </summary>
        private Dictionary<string, Object> _loadedAssets = new Dictionary<string, Object>();
        private List<LogItem> _logItemList = new List<LogItem>();

        private Mode _mode = Mode.None;

        /// <summary>
        /// Index into _storyVO.sceneVOs; ProceedScene is the only place that moves it forward, and
        /// Dispose resets it to 0.
        /// </summary>
        private int _currentSceneIndex = 0;
        /// <summary>
        /// Next character of the current message to type; it must be 0 when a scene starts, which
        /// ProceedScene and Dispose ensure.
        /// </summary>
        private int _currentSerifStrIndex;
        private StoryVO _storyVO;
        private SceneVO currentSceneVO { get { return _storyVO.sceneVOs[_currentSceneIndex]; } }
        /// <summary>
        /// Null on the last scene: with 5 scenes, index 3 gives scene 4 and index 4 gives null.
        /// </summary>
        private SceneVO nextSceneVO
        {
            get
            {
                return (_currentSceneIndex < (_storyVO.sceneVOs.Count - 1)) ? _storyVO.sceneVOs[_currentSceneIndex + 1] : null;
            }
        }
        /// <summary>
        /// Takes the first StandingCharacter under the scene's position slot; First() throws if
        /// that slot has none, so it relies on StartSerif having instantiated one there.
        /// </summary>
        private StandingCharacter currentStandingCharacter
        {
            get
            {
                if (currentSceneVO.position_kind == SceneVO.POSITION_KIND_TYPE.NONE) return null;
                return _standingCharacterParentGOList[(int)currentSceneVO.position_kind].GetComponentsInChildren<StandingCharacter>().First();
            }
        }
        private Texture2D currentSceneBackGroundTexture
        {
            get
            {
                Object _background = null;
                _loadedAssets.TryGetValue(currentSceneVO.background_asset_bundle_path, out _background);
                if (_background == null) return null;
                return _background as Texture2D;
            }
        }
        /// <summary>
        /// Picks the 2D or 3D face asset path by _is2d; returns null for scenes with no speaker or
        /// when the asset was not loaded.
        /// </summary>
        private GameObject currentFaceSceneGameObject
        {
            get
            {
                if (currentSceneVO.speaker_kind == SceneVO.SPEAKER_KIND_TYPE.NONE) return null;
                Object _face_scene = null;
                if (_is2d)
                {
                    _loadedAssets.TryGetValue(currentSceneVO.face_scene_2d_asset_bundle_path, out _face_scene);
                }
                else
                {
                    _loadedAssets.TryGetValue(currentSceneVO.face_scene_asset_bundle_path, out _face_scene);
                }
                if (_face_scene == null) return null;
                return _face_scene as GameObject;
            }
        }
        private Texture2D currentSymbolTexture
        {
            get
            {
                Object _symbol = null;
                _loadedAssets.TryGetValue(currentSceneVO.symbol_asset_bundle_path, out _symbol);
                if (_symbol == null) return null;
                return _symbol as Texture2D;
            }
        }
        /// <summary>
        /// Empty unless the scene's sound effect asset was loaded; PlaySE plays nothing in that
        /// case.
        /// </summary>
        private string currentSEName {
            get {
                Object _se = null;
                if (_is2d) {
                    _loadedAssets.TryGetValue (currentSceneVO.se_asset_bundle_path, out _se);
                } else {
                    _loadedAssets.TryGetValue (currentSceneVO.se_asset_bundle_path, out _se);
                }
                if (_se == null) return string.Empty;
                return currentSceneVO.se_name;
            }
        }
        [SerializeField]
        private RawImage _backGroundImage;
        [SerializeField]
        private RawImage _prevBackGroundImage;
        [SerializeField]
        private GameObject _standingCharacterPrefab;
        [SerializeField]
        private GameObject _speakerGroup;
        [SerializeField]
        private SerifPanelImages _serifPanelImages;
        [SerializeField]
        private Text _serifText;
        [SerializeField]
        private Text _nameText;
        [SerializeField]
        private GameObject _buttonGroup;
        [SerializeField]
        private GameObject _inputGroup;
        [SerializeField]
        private GameObject _effectPanel;
        [SerializeField]
        private GameObject _logList;
        [SerializeField]
        private GameObject _logListItemPrefab;
        [SerializeField]
        private GameObject _nextStoryButton;
        [SerializeField]
        private GameObject _skipButton;
        [SerializeField]
        private GameObject _logOpenButton;
        [SerializeField]
        private GameObject _logGO;
        [SerializeField]
        private GameObject _serifGO;
        [SerializeField]
        private InputField _inputField;
        [SerializeField]
        private GameObject _inputBackText;
        [SerializeField]
        private GameObject _stillButton;
        /// <summary>
        /// Holds either the typing coroutine or the sleep coroutine, whichever was started last;
        /// FinishSerif, FinishSleep, ProceedScene and Dispose stop it.
        /// </summary>
        private Coroutine _currentCoroutine;
        private GoTween _currentEffectTween;
        /// <summary>
        /// Non-null while a background crossfade runs; SpeakCoroutine waits for it to clear before
        /// it ends the line.
        /// </summary>
        private GoTween _currentBackGroundTween;
        private SEContainer _seContainer;
        private Action _onComplete;
        /// <summary>
        /// Receives the entered name and a continuation; the story moves on only when the callback
        /// invokes that continuation.
        /// </summary>
        private Action<string, Action> _inputCallback;

        private bool _logIsActive;
        private bool _is2d;
        /// <summary>
        /// True when the player's display_id is 0; in that case the skip button stays hidden and
        /// "input" scenes bring up the name field.
        /// </summary>
        private bool _isFirstStory;
        /// <summary>
        /// Debounce handle for the decide button; while it is non-null, further presses are
        /// ignored.
        /// </summary>
        private IDisposable _inputDecideWaiting;
        /// <summary>
        /// UI state saved when the still view opens, so that FinishStill can restore the choice and
        /// input groups exactly as they were.
        /// </summary>
        private bool _isActiveInputGroupBeforeStill;
        private bool _isActiveButtonGroupBeforeStill;

        private void Awake()
        {
            // The order of these four entries must match the numeric values used for
            // position_kind.
            _standingCharacterParentGOList.Add(null);
            _standingCharacterParentGOList.Add(this.FindDeep("Left"));
            _standingCharacterParentGOList.Add(this.FindDeep("Center"));
            _standingCharacterParentGOList.Add(this.FindDeep("Right"));
            _seContainer = GetComponent<SEContainer>();
        }


        /// <summary>
        /// Resets any previous story first, then stores the story, its assets and its callbacks,
        /// and sets StartStory so that the next Update picks the first scene's mode.
        /// </summary>
        public void Initialize(StoryVO storyVO, Dictionary<string, Object> loadObject, bool is2d = false, Action onComplete = null, Action<string, Action> inputCallback = null)
        {
            Dispose();
            _is2d = is2d;

            _isFirstStory = false;
            // First story: modal handling is forced off here; Dispose turns it back on.
            if (App.core.playerVO.display_id == 0)
            {
                _isFirstStory = true;
                App.loader.force_modal_stop = true;
            }

            _buttonGroup.SetActive(false);
            _inputGroup.SetActive(false);
            _skipButton.SetActive(!_isFirstStory);


            _storyVO = storyVO;
            if (onComplete != null)
            {
                _onComplete = onComplete;
            }
            else
            {
                // Empty callbacks replace null ones, so that Update and SetInputAction can invoke
                // them without null checks.
                _onComplete = () => { };
            }
            if (inputCallback != null)
            {
                _inputCallback = inputCallback;
            }
            else
            {
                _inputCallback = (text, action) => { };
            }
            // The dictionary is stored by reference, so the Clear in Dispose empties the caller's
            // dictionary too.
            _loadedAssets = loadObject;
            _serifText.text = string.Empty;
            string bgmName = _storyVO.sceneVOs[0].bgm_name;
            // Music for scene 0 starts here; later scenes change music in ProceedScene.
            PlayBGMIfChanged(bgmName);

            _mode = Mode.StartStory;
        }

        /// <summary>
        /// While text is still typing, it first completes the line so that the line is fully shown
        /// and added to the log before the log opens.
        /// </summary>
        public void OnClickOpenLogButton()
        {
            if (_mode == Mode.Speaking)
            {
                FinishSerif();
                if (currentStandingCharacter != null)
                {
                    currentStandingCharacter.FinishCurrentAnimation();
                }
                _mode = Mode.FinishSerif;
            }

            _logIsActive = true;
            _nextStoryButton.SetActive(false);
            _serifGO.SetActive(false);
             if (_isFirstStory) {
            } else {
                _skipButton.SetActive(false);
            }
            _stillButton.SetActive(false);
            _logOpenButton.SetActive(false);
            _logGO.SetActive(_logIsActive);
        }
        /// <summary>
        /// Restores the buttons hidden by OnClickOpenLogButton; the skip button comes back only
        /// outside the first story.
        /// </summary>
        public void OnClickCloseLogButton()
        {
            _logIsActive = false;
            _serifGO.SetActive(true);
            _nextStoryButton.SetActive(true);
            if (_isFirstStory) {
            } else {
                _skipButton.SetActive(true);
            }
            _stillButton.SetActive(true);
            _logOpenButton.SetActive(true);
            _logGO.SetActive(_logIsActive);
        }

        /// <summary>
        /// Advances the state machine once per frame; Start modes run their setup on a single
        /// frame, and Finish modes turn into WaitInput on the next frame.
        /// </summary>
        private void Update()
        {
            switch (_mode)
            {
                case Mode.None:
                    break;
                case Mode.StartStory:
                    InitCurrentSceneMode();
                    break;
                case Mode.StartSerif:
                    // Any unfinished crossfade from the previous scene is completed before a new
                    // one starts.
                    FinishBackGround();
                    _nextStoryButton.SetActive(false);
                    _nameText.text = currentSceneVO.name;
                    _serifText.text = string.Empty;
                    if (currentSceneVO.position_kind != SceneVO.POSITION_KIND_TYPE.NONE)
                    {
                        var speakerGroup = _standingCharacterParentGOList[(int)currentSceneVO.position_kind].transform;
                        // Moving the slot to last sibling draws the current speaker above the
                        // other positions.
                        speakerGroup.SetAsLastSibling();
                        // An empty slot gets a new character: a non-speaking one is only darkened,
                        // and a speaking one fades in.
                        if (speakerGroup.childCount == 0)
                        {
                            GameObject gameObject = Instantiate(_standingCharacterPrefab);
                            StandingCharacter standingCharacter = gameObject.GetComponent<StandingCharacter>();
                            standingCharacter.Initialize(currentSceneVO.name, currentFaceSceneGameObject, currentSceneVO.inverse_kind, currentSymbolTexture);
                            gameObject.transform.SetParent(speakerGroup, false);
                            if (currentSceneVO.speaker_kind == SceneVO.SPEAKER_KIND_TYPE.NONE)
                            {
                                standingCharacter.Darken();
                            }
                            else
                            {
                                standingCharacter.FadeIn();
                            }
                        }
                        else
                        {
                            // An existing character is reused and updated; a non-speaking one is
                            // darkened and faded out, and a speaker that is fully transparent
                            // fades back in before it is brightened.
                            currentStandingCharacter.UpdateNameAndGameObject(currentSceneVO.name, currentFaceSceneGameObject, currentSceneVO.inverse_kind, currentSymbolTexture);
                            if (currentSceneVO.speaker_kind == SceneVO.SPEAKER_KIND_TYPE.NONE)
                            {
                                currentStandingCharacter.Darken();
                                currentStandingCharacter.FadeOut();
                            }
                            else
                            {
                                if (currentStandingCharacter.GetComponent<CanvasGroup>().alpha == 0)
                                {
                                    currentStandingCharacter.FadeIn();
                                }
                                currentStandingCharacter.Brighten();

                            }
                        }

                        // The shake effect applies only when the scene has a position, because it
                        // needs a standing character.
                        switch (currentSceneVO.effect_type)
                        {
                            case SceneVO.EFFECT_TYPE.NONE:
                                break;
                            case SceneVO.EFFECT_TYPE.VERTICAL_SHAKE:
                                currentStandingCharacter.Shake();
                                break;
                        }
                    }

                    PlaySE();

                    // The first scene's background appears at once; later backgrounds crossfade
                    // over one second.
                    SetBackGround(_currentSceneIndex == 0);

                    // The typing runs as a coroutine; it sets FinishSerif itself when done, or a
                    // click does.
                    _currentCoroutine = StartCoroutine(SpeakCoroutine());

                    _mode = Mode.Speaking;
                    break;
                case Mode.Speaking:
                    break;
                case Mode.FinishSerif:
                    _mode = Mode.WaitInput;
                    break;
                case Mode.StartEffect:
                    // Any previous effect tween and crossfade are completed first, so only one
                    // effect tween and one crossfade tween exist at a time.
                    FinishEffect();
                    FinishBackGround();
                    PlaySE();
                    Effect(currentSceneVO.effect_name);
                    SetBackGround(false);
                    _mode = Mode.InEffect;
                    break;
                case Mode.InEffect:
                    break;
                case Mode.FinishEffect:
                    _mode = Mode.WaitInput;
                    break;
                case Mode.StartSleep:
                    // Stops any running coroutine before the new sleep coroutine takes
                    // _currentCoroutine.
                    FinishSleep();
                    FinishBackGround();
                    PlaySE();
                    StartSleep();
                    SetBackGround(false);
                    _mode = Mode.InSleep;
                    break;
                case Mode.InSleep:
                    break;
                case Mode.FinishSleep:
                    _mode = Mode.WaitInput;
                    break;
                case Mode.WaitInput:
                    // Hides the placeholder and the back text as soon as the name field gets
                    // focus.
                    if (_inputField.isFocused &&
                        _inputField.FindDeep("Placeholder").activeSelf)
                    {
                        _inputField.FindDeep("Placeholder", false).SetActive(false);
                        _inputBackText.SetActive(false);
                    }
                    // Scenes with a message wait here for a click; scenes without one advance on
                    // their own.
                    if (string.IsNullOrEmpty(currentSceneVO.message))
                    {
                        // With no character the scene advances at once; a "case" next scene shows
                        // the choices instead of advancing.
                        if (currentStandingCharacter == null)
                        {
                            if (_storyVO.sceneVOs.Count - 1 > _currentSceneIndex)
                            {
                                if (nextSceneVO != null && nextSceneVO.command == "case")
                                {
                                    SetCaseButtonAction(nextSceneVO);
                                }
                                else
                                {
                                    ProceedScene();
                                    InitCurrentSceneMode();
                                }
                            }
                            else
                            {
                                _mode = Mode.CompleteStory;
                            }
                        }
                        else
                        {
                            // With a character, the scene advances only after its fade in or fade
                            // out has finished; any other character mode keeps waiting.
                            switch (currentStandingCharacter.mode)
                            {
                                case StandingCharacter.Mode.FadeInFinish:
                                case StandingCharacter.Mode.FadeOutFinish:
                                    if (_storyVO.sceneVOs.Count - 1 > _currentSceneIndex)
                                    {
                                        if (nextSceneVO != null && nextSceneVO.command == "case")
                                        {
                                            SetCaseButtonAction(nextSceneVO);
                                        }
                                        else
                                        {
                                            ProceedScene();
                                            InitCurrentSceneMode();
                                        }
                                    }
                                    else
                                    {
                                        _mode = Mode.CompleteStory;
                                    }

                                    break;
                            }
                        }
                    }
                    break;
                case Mode.InStill:
                    break;
                case Mode.CompleteStory:
                    // The completion callback runs once, because mode None does nothing on later
                    // frames.
                    _onComplete();
                    _mode = Mode.None;
                    break;
            }
        }

        /// <summary>
        /// Types the current message one character per wait and starts the scene's voice just
        /// before the first character appears.
        /// </summary>
        private IEnumerator SpeakCoroutine()
        {
            // Waits one frame before typing begins.
            yield return null;
            if (currentSceneVO.message != null)
            {
                _serifText.text = string.Empty;
                var startMessage = false;
                while (_serifText.text.Length < currentSceneVO.message.Length)
                {
                    // The pause is chosen from the character already shown, so punctuation is
                    // followed by a longer gap.
                    char lastChar = _serifText.text.ToCharArray().LastOrDefault();

                    {
                        float interval = TYPING_CHAR_INTERVAL;
                        // Examples: the first character waits 0.02 + 0.4 = 0.42 s, after '、' it
                        // waits 0.32 s, after '。' 0.52 s, and after "？\n" 0.52 s.
                        if (_serifText.text.Length == 0) interval += 0.4f;
                        switch (lastChar)
                        {
                            case '、':
                                interval += 0.3f;
                                break;
                            case '。':
                                interval += 0.5f;
                                break;
                            case '\n':
                                break;
                        }
                        if (_serifText.text.EndsWith("？\n"))
                        {
                            interval += 0.5f;
                        }
                        yield return new WaitForSeconds(interval);
                    }

                    if (!startMessage) 
                    {
                        // Voice lookup is keyed by story code and scene index; scenes with no
                        // voice path play none.
                        string voicePath = StoryCodeAndSceneIndexToVoiceMap.GetVoicePath(_storyVO.code, _currentSceneIndex);
                        if (null != voicePath)
                        {
                            // One specific story code at scene 1 passes an extra argument of 1.5
                            // to PlayVoice; all other scenes use the default call.
                            if (100101 == _storyVO.code && 1 == _currentSceneIndex)
                            {
                                SoundManager.Instance.PlayVoice(voicePath, 1.5f);
                            }
                            else
                            {
                                SoundManager.Instance.PlayVoice(voicePath);                                
                            }
                        }
                        startMessage = true;
                    }

                    InsertLastCharOfSerifText();
                }
                // A line counts as finished only once the background crossfade has also ended.
                yield return new WaitWhile(() => _currentBackGroundTween != null);
                FinishSerif();
            }
            else
            {
                yield return new WaitWhile(() => _currentBackGroundTween != null);
            }

            _mode = Mode.FinishSerif;
        }

        /// <summary>
        /// Ends typing at once: it stops the coroutine, shows the whole message, adds it to the log
        /// and shows the next button.
        /// </summary>
        private void FinishSerif()
        {
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
            }
            if (_serifText != null)
            {
                _serifText.text = currentSceneVO.message;
            }
            // Name entry opens only in the first story, when the scene after this one has the
            // "input" command.
            if (nextSceneVO != null && nextSceneVO.command == "input" && _isFirstStory)
            {
                SetInputAction(nextSceneVO);
            }
            // Every call adds a log entry, so the log gets one entry per finished line.
            AddLogText(currentSceneVO.name, _serifText.text);
            _nextStoryButton.SetActive(true);
        }
        /// <summary>
        /// Player-made entries (choices and the entered name) are coloured red so they stand apart
        /// from story lines.
        /// </summary>
        private void AddLogText(string name, string text, bool isPlayerSerif = false)
        {
            var logItem = Instantiate(_logListItemPrefab).GetComponent<LogItem>();
            if (isPlayerSerif)
            {
                logItem.SetColor(Color.red);
            }
            logItem.Initialize(name, text);
            logItem.transform.SetParent(_logList.transform, false);
            _logItemList.Add(logItem);
        }

        /// <summary>
        /// Appends the message character at _currentSerifStrIndex; the loop in SpeakCoroutine stops
        /// before that index passes the message length.
        /// </summary>
        private void InsertLastCharOfSerifText()
        {
            var lastChar = currentSceneVO.message.Substring(_currentSerifStrIndex, 1);
            _serifText.text += lastChar;
            _currentSerifStrIndex++;
        }

        /// <summary>
        /// Moves to the next scene and, when a label is given, scans forward to the first scene
        /// with that label, stopping at the last scene when none matches.
        /// </summary>
        private void ProceedScene(string to_label = null)
        {
            // The character leaving the scene is frozen in its final pose and darkened before the
            // index changes.
            if (currentStandingCharacter != null)
            {
                currentStandingCharacter.FinishCurrentAnimation();
                currentStandingCharacter.Darken();
            }
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
            }
            SoundManager.Instance.StopVoice();
            ++_currentSceneIndex;
            // Arriving on a "goto" scene replaces any requested label with that scene's
            // goto_label.
            if (currentSceneVO.command == "goto")
            {
                to_label = currentSceneVO.goto_label;
            }

            // The scan checks the scene just arrived at first: from index 3 with label "A", it
            // moves to 4, then steps on until a label equals "A" or the last index is reached.
            if (to_label != null)
            {
                while (currentSceneVO.label != to_label && _storyVO.sceneVOs.Count - 1 > _currentSceneIndex)
                {
                    ++_currentSceneIndex;
                }
            }
            // Resets typing for the new scene, then switches music if the new scene names a
            // different track.
            _currentSerifStrIndex = 0;
            Debug.Log("_currentSceneIndex: " + _currentSceneIndex);
            PlayBGMIfChanged(currentSceneVO.bgm_name);
        }

        /// <summary>
        /// Completes whatever is in progress, then hides all the UI so only the picture shows; the
        /// next click restores it through FinishStill.
        /// </summary>
        public void OnClickStillButton()
        {
            switch (_mode)
            {
                case Mode.Speaking:
                    FinishSerif();
                    break;
                case Mode.InEffect:
                    FinishEffect();
                    break;
                case Mode.InSleep:
                    FinishSleep();
                    break;
            }

            if (currentStandingCharacter != null)
            {
                currentStandingCharacter.FinishCurrentAnimation();
            }
            FinishBackGround();

            // Saves which of the two groups were visible before both are hidden.
            _isActiveInputGroupBeforeStill = _inputGroup.activeSelf;
            _isActiveButtonGroupBeforeStill = _buttonGroup.activeSelf;
            _inputGroup.SetActive(false);
            _buttonGroup.SetActive(false);
            _serifGO.SetActive(false);
            _stillButton.SetActive(false);
            _logOpenButton.SetActive(false);
            _nextStoryButton.SetActive(false);
            if (_isFirstStory) {
            } else {
                _skipButton.SetActive(false);
            }

            // From InStill a click calls FinishStill and returns to WaitInput, whatever mode the
            // still view was opened from.
            _mode = Mode.InStill;

        }

        private void FinishStill()
        {
            _inputGroup.SetActive(_isActiveInputGroupBeforeStill);
            _buttonGroup.SetActive(_isActiveButtonGroupBeforeStill);
            _serifGO.SetActive(true);
            _stillButton.SetActive(true);
            _logOpenButton.SetActive(true);
            _nextStoryButton.SetActive(true);
            if (_isFirstStory) {
            } else {
                _skipButton.SetActive(true);
            }
        }

        /// <summary>
        /// Returns the player to an idle state: it stops playback, destroys log items and
        /// characters, hides images and groups, and clears the effect overlay.
        /// </summary>
        public void Dispose()
        {
            App.loader.force_modal_stop = false;

            _currentSceneIndex = 0;
            _currentSerifStrIndex = 0;
            _storyVO = null;
            _serifText.text = string.Empty;
            _nameText.text = string.Empty;
            // Replacing the callback with a no-op means a later CompleteStory cannot call the old
            // story's handler.
            _onComplete = () => { };
            foreach (LogItem logItem in _logItemList)
            {
                Destroy(logItem.gameObject);
            }
            _logItemList.Clear();

            foreach (var standingPos in _standingCharacterParentGOList)
            {
                if (standingPos == null) continue;
                foreach (Transform t in standingPos.transform)
                {
                    Destroy(t.gameObject);
                }
            }
            if (_backGroundImage != null)
            {
                _backGroundImage.gameObject.SetActive(false);
            }
            if (_prevBackGroundImage != null)
            {
                _prevBackGroundImage.gameObject.SetActive(false);
            }
            // This clears the dictionary passed to Initialize, since it is stored by reference.
            _loadedAssets.Clear();

            _speakerGroupGOList.Clear();

            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
            }
            _buttonGroup.SetActive(false);
            _inputGroup.SetActive(false);

            // Resets the effect overlay to clear, so a fade left at full colour does not cover the
            // next story.
            _effectPanel.FindDeep("Monochrome").GetComponent<Image>().color = Color.clear;

            _mode = Mode.None;
        }

        /// <summary>
        /// Tapping the screen skips the current effect, pause or typing, or in WaitInput moves on
        /// to the next scene.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are ignored while the log is open.
            if (_logIsActive)
            {
                return;
            }
            switch (_mode)
            {
                case Mode.InEffect:
                    FinishEffect();
                    FinishBackGround();
                    if (currentStandingCharacter != null)
                    {
                        currentStandingCharacter.FinishCurrentAnimation();
                    }
                    _mode = Mode.FinishEffect;
                    break;
                case Mode.InSleep:
                    FinishSleep();
                    FinishBackGround();
                    if (currentStandingCharacter != null)
                    {
                        currentStandingCharacter.FinishCurrentAnimation();
                    }
                    _mode = Mode.FinishSleep;
                    break;
                case Mode.Speaking:
                    FinishSerif();
                    FinishBackGround();
                    if (currentStandingCharacter != null)
                    {
                        currentStandingCharacter.FinishCurrentAnimation();
                    }
                    _mode = Mode.FinishSerif;
                    break;
                case Mode.WaitInput:
                    // While choices or name entry are shown, clicks do not advance; those controls
                    // advance the story instead.
                    if (_buttonGroup.activeSelf || _inputGroup.activeSelf) break;
                    if (_storyVO.sceneVOs.Count - 1 > _currentSceneIndex)
                    {
                        if (nextSceneVO != null && nextSceneVO.command == "case")
                        {
                            SetCaseButtonAction(nextSceneVO);
                        }
                        else
                        {
                            ProceedScene();
                            // The container's sound plays only on a plain advance, not when
                            // choices appear.
                            _seContainer.PlaySE();
                            InitCurrentSceneMode();
                        }
                    }
                    else
                    {
                        _mode = Mode.CompleteStory;
                    }
                    break;
                case Mode.InStill:
                    {
                        FinishStill();
                        _mode = Mode.WaitInput;
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps the scene command to a start mode: "effect" and "sleep" get their own modes, and
        /// any other command, including none, is treated as dialogue.
        /// </summary>
        private void InitCurrentSceneMode()
        {
            switch (currentSceneVO.command)
            {
                case "effect":
                    _mode = Mode.StartEffect;
                    break;
                case "sleep":
                    _mode = Mode.StartSleep;
                    break;
                default:
                    _mode = Mode.StartSerif;
                    break;
            }
        }

        /// <summary>
        /// Does nothing when the track is empty or already playing; the name "stop" stops all
        /// music.
        /// </summary>
        private void PlayBGMIfChanged(string bgmName)
        {
            if (SoundManager.Instance.bgmPlayer.IsPlaying(bgmName) ||
                string.IsNullOrEmpty(bgmName)) return;
            if (bgmName == "stop")
            {
                Debug.logger.LogWarning("Warning", "BGM 止める");

                SoundManager.Instance.bgmPlayer.StopAll();
            }
            else
            {
                Debug.logger.LogWarning("Warning", "BGM 鳴らす : " + bgmName);

                SoundManager.Instance.PlayBGM(bgmName);
            }
        }

        /// <summary>
        /// Fills each child button of the choice group from vo.command_option[i], written as
        /// "label:text"; the option list must have at least as many entries as there are buttons.
        /// </summary>
        private void SetCaseButtonAction(SceneVO vo)
        {
            if (vo == null) return;
            _buttonGroup.SetActive(true);
            for (var i = 0; i < _buttonGroup.transform.childCount; i++)
            {
                var child = _buttonGroup.transform.GetChild(i);
                // case_type[0] is the jump label passed to ProceedScene, and case_type[1] is the
                // text shown on the button and written to the log.
                var case_type = vo.command_option[i].Split(':');
                child.FindDeep("Text").GetComponent<Text>().text = case_type[1];

                var button = child.GetComponent<ShadingButton>();
                button.onClick.RemoveAllListeners();

                // Turning off raycasts on release blocks further presses while the release
                // animation plays.
                button.onReleased = () =>
                {
                    button.image.raycastTarget = false;
                };
                // After the release animation, the handler hides the choices, logs the pick and
                // jumps to the labelled scene.
                button.endReleased = () =>
                {
                    button.image.raycastTarget = true;
                    _buttonGroup.SetActive(false);
                    AddLogText("ーー", case_type[1], true);
                    if (_storyVO.sceneVOs.Count - 1 > _currentSceneIndex)
                    {
                        _seContainer.PlaySE();
                        ProceedScene(to_label: case_type[0]);

                        // The target scene always starts as dialogue here, without going through
                        // InitCurrentSceneMode.
                        _mode = Mode.StartSerif;

                    }
                    else
                    {
                        _mode = Mode.CompleteStory;
                    }

                };
            }
        }

        /// <summary>
        /// Shows the name field and wires its end-edit and decide handlers for the upcoming "input"
        /// scene.
        /// </summary>
        private void SetInputAction(SceneVO vo)
        {
            if (vo == null) return;
            _inputDecideWaiting = null;
            _inputGroup.SetActive(true);
            var button = _inputGroup.FindDeep("DecideButton").GetComponent<Button>();
            _inputField.onEndEdit.RemoveAllListeners();
            _inputField.onEndEdit.AddListener((str) =>
            {
                // Reads the field's displayed Text child rather than the end-edit argument; an
                // empty value shows the placeholder again and hides the decide button.
                var text = _inputField.FindDeep("Text", false).GetComponent<Text>().text;
                if (string.IsNullOrEmpty(text))
                {
                    _inputField.FindDeep("Placeholder").SetActive(true);
                    _inputBackText.SetActive(true);
                    button.gameObject.SetActive(false);
                    return;
                }
                button.gameObject.SetActive(true);
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    // After a press, further presses are ignored for 0.5 s until the timer clears
                    // the handle.
                    if (_inputDecideWaiting != null) return;
                    _inputDecideWaiting = Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
                    {
                        _inputDecideWaiting = null;
                    });
                    _inputCallback(text, () =>
                    {
                        _inputGroup.SetActive(false);
                        // Replaces the "player" placeholder in every scene with the entered name
                        // before the story moves on.
                        _storyVO.ReplaceWordAll("player", text);
                        ProceedScene();
                        AddLogText("ーー", text, true);
                        _mode = Mode.StartSerif;
                    });
                });
            });
        }

        /// <summary>
        /// Builds a 1.5 s colour fade on the Monochrome overlay from the effect name, and sets
        /// FinishEffect when the fade completes.
        /// </summary>
        private void Effect(string effect_name)
        {
            var tweenConfig = new GoTweenConfig();

            var effectImage = _effectPanel.FindDeep("Monochrome").GetComponent<Image>();

            // Names with neither "white" nor "black" keep the default colour of all-zero channels.
            var initColor = default(Color);
            var endColor = default(Color);
            // ホワイトとブラックを判定
            if (effect_name.Contains("white"))
            {
                initColor = Color.white;
            }
            else if (effect_name.Contains("black"))
            {
                initColor = Color.black;
            }
            // 前後を判定
            endColor = initColor;

            // "out" is checked before "in": "black_out" fades from transparent to opaque black,
            // and "white_in" fades from opaque white to transparent.
            if (effect_name.Contains("out"))
            {
                initColor.a = 0;
            }
            else if (effect_name.Contains("in"))
            {
                endColor.a = 0;
            }
            tweenConfig.onInit((tween) =>
            {
                effectImage.color = initColor;
            });
            tweenConfig.colorProp("color", endColor);

            tweenConfig.onComplete((tween) =>
            {
                effectImage.color = endColor;
                _mode = Mode.FinishEffect;
            });
            _currentEffectTween = Go.to(effectImage, 1.5f, tweenConfig);
        }



        /// <summary>
        /// Ends the effect tween early and drops the reference, so a second call does nothing.
        /// </summary>
        private void FinishEffect()
        {
            if (_currentEffectTween != null)
            {
                _currentEffectTween.complete();
                _currentEffectTween = null;
            }
        }

        /// <summary>
        /// command_option[0] holds milliseconds: "1500" becomes 1.5 s; float.Parse throws on text
        /// that is not a number.
        /// </summary>
        private void StartSleep() { 
            var msec = float.Parse( currentSceneVO.command_option[0] ) / 1000f;
            _currentCoroutine = StartCoroutine(Sleep(msec));
        }

        private IEnumerator Sleep(float msec) { 
            yield return new WaitForSeconds(msec);
            _mode = Mode.FinishSleep;
        }

        /// <summary>
        /// Stops the sleep coroutine and clears _currentCoroutine.
        /// </summary>
        private void FinishSleep()
        {
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }
        }

        private void PlaySE()
        {
            if (currentSEName != string.Empty)
            {
                SoundManager.Instance.PlaySE(currentSEName);
            }
        }

        /// <summary>
        /// Crossfades to the current scene's background: the old picture is copied to
        /// _prevBackGroundImage, and the new one is drawn over it with alpha going from 0 to 1.
        /// </summary>
        private void SetBackGround(bool isForce = false)
        {
            // Leaves the background unchanged unless the scene has a loaded texture or
            // background_name "1", which gives a plain black screen.
            if (currentSceneBackGroundTexture == null && currentSceneVO.background_name != "1") return;

            _prevBackGroundImage.gameObject.SetActive(true);
            _prevBackGroundImage.texture = _backGroundImage.texture;
            _prevBackGroundImage.color = _backGroundImage.color;
            _prevBackGroundImage.GetComponent<CanvasGroup>().alpha = _backGroundImage.GetComponent<CanvasGroup>().alpha;

            // 背景CG
            if (currentSceneBackGroundTexture != null)
            {
                _backGroundImage.gameObject.SetActive(true);
                _backGroundImage.color = Color.white;
                _backGroundImage.texture = currentSceneBackGroundTexture;
            }
            else if (currentSceneVO.background_name == "1")
            {
                _backGroundImage.gameObject.SetActive(true);
                _backGroundImage.color = Color.black;
                _backGroundImage.texture = null;
            }

            var canvasGroup = _backGroundImage.GetComponent<CanvasGroup>();
            // When forced, the new background appears at full opacity at once and no tween is
            // started.
            if (isForce)
            {
                canvasGroup.alpha = 1;
            }
            else
            {
                canvasGroup.alpha = 0;
                // The one-second alpha tween clears _currentBackGroundTween on completion, which
                // releases SpeakCoroutine's wait.
                _currentBackGroundTween = Go.to(canvasGroup, 1, new GoTweenConfig()
                    .addTweenProperty(new FloatTweenProperty("alpha", 1))
                    .onComplete((tween) =>
                    {
                        canvasGroup.alpha = 1;
                        _currentBackGroundTween = null;
                    }));
            }
        }

        /// <summary>
        /// Jumps the crossfade to its end and clears the reference; it is called before each new
        /// scene step and on skips.
        /// </summary>
        private void FinishBackGround()
        {
            if (_currentBackGroundTween != null)
            {
                _currentBackGroundTween.complete();
                _currentBackGroundTween = null;

            }
        }
    }

}
