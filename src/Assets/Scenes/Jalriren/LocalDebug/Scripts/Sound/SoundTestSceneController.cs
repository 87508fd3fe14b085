/*
 * Drives a debug scene that lists every BGM, SE and jingle name as SoundListItem rows, with a tab
 * for each category and panels of the sounds currently under test. The rows are rebuilt each time
 * the scene is about to be entered and destroyed again on quit. Every frame, the fade toggles and
 * duration fields are read and pushed into all active list rows and tested-sound rows; those rows
 * act only on the settings the controller refreshes and never read the UI themselves. Tab buttons
 * switch which category group is shown.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using Jalriren.Sound;
using Jalriren.Messaging;
using Jalriren.Core;
using Jalriren.LocalDebug;

namespace Jalriren.SceneController
{
public class SoundTestSceneController : SceneControllerBase {

    // フェードインのチェックボックス.
    [SerializeField] private Toggle _fadeInToggle;
    // フェードインにかける時間(入力欄).
    [SerializeField] private InputField _fadeInDurationInput;
    // フェードアウトのチェックボックス.
    [SerializeField] private Toggle _fadeOutToggle;
    // フェードアウトにかける時間(入力欄).
    [SerializeField] private InputField _fadeOutDurationInput;

    // BGMのリストのスクロールレクト.
    [SerializeField] private ScrollRect _bgmListScrollRect;
    // BGMリストのアイテムのプレハブ.
    [SerializeField] private GameObject _bgmListItemPrefab;

    // テスト中のサウンドの一覧画面.
    [SerializeField] private ScrollRect _testPlayingBGMRect;

    // SEのリストのスクロールレクト.
    [SerializeField] private ScrollRect _seListScrollRect;
    // SEリストのアイテムのプレハブ.
    [SerializeField] private GameObject _seListItemPrefab;

    // テスト中のサウンドの一覧画面.
    [SerializeField] private ScrollRect _testPlayingSERect;

    // Jingleのリストのスクロールレクト.
    [SerializeField] private ScrollRect _jingleListScrollRect;
    // Jingleリストのアイテムのプレハブ.
    [SerializeField] private GameObject _jingleListItemPrefab;

    // テスト中のサウンドの一覧画面.
    [SerializeField] private ScrollRect _testPlayingJingleRect;

    // BGM用のスクロールレクトがつかってあるグループ.
    [SerializeField] private GameObject _bgmGroupGO;
    // SE用のスクロールレクトがつかってあるグループ.
    [SerializeField] private GameObject _seGroupGO;
    // Jingle用のスクロールレクトがつかってあるグループ.
    [SerializeField] private GameObject _jingleGroupGO;

    public override string sceneName
    {
        get { return "SoundTest"; }
    }

    public override string bgmName
    {
        get { return bgmNone; }
    }

    /// <summary>
    /// The handler clears any rows left from an earlier visit before building new ones, so entering
    /// the scene again does not stack duplicate lists.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        onBeforeEnter += () => {
            Dispose();
            CreateButtons();
        };
    }

    /// <summary>
    /// Each category pairs its name list with its own player, prefab and tested-sound panel; the
    /// copied name becomes both the row label and the sound key. SetParent with false keeps the
    /// prefab's local layout values instead of preserving its world position.
    /// </summary>
    private void CreateButtons()
    {
        foreach (string bgmName in BGMName.names) {
            SoundListItem bgmListItem = Instantiate(_bgmListItemPrefab).GetComponent<SoundListItem>();
            bgmListItem.Initialize(SoundManager.Instance.bgmPlayer, new string(bgmName.ToCharArray()), _testPlayingBGMRect);
            bgmListItem.transform.SetParent(_bgmListScrollRect.content.transform, false);
        }
        foreach (string seName in SEName.names) {
            SoundListItem seListItem = Instantiate(_seListItemPrefab).GetComponent<SoundListItem>();
            seListItem.Initialize(SoundManager.Instance.sePlayer, new string(seName.ToCharArray()), _testPlayingSERect);
            seListItem.transform.SetParent(_seListScrollRect.content.transform, false);
        }
        foreach (string jingleName in JingleName.names) {
            SoundListItem jingleListItem = Instantiate(_jingleListItemPrefab).GetComponent<SoundListItem>();
            jingleListItem.Initialize(SoundManager.Instance.jinglePlayer, new string(jingleName.ToCharArray()), _testPlayingJingleRect);
            jingleListItem.transform.SetParent(_jingleListScrollRect.content.transform, false);
        }
    }

    protected override void Update()
    {
        UpdateFadeConfig();
    }

    /// <summary>
    /// Runs every frame from Update. A duration that cannot be parsed, or is not above zero, falls
    /// back to 2 seconds: "1.5" gives 1.5, while "0", "-3" or "abc" give 2.
    /// </summary>
    private void UpdateFadeConfig()
    {
        float fadeInDuration = 0f;
        try {
            fadeInDuration = float.Parse(_fadeInDurationInput.text);
            if (fadeInDuration <= 0f) { fadeInDuration = 2f; }
        }
        catch {
            fadeInDuration = 2f;
        }
        float fadeOutDuration = 0f;
        try {
            fadeOutDuration = float.Parse(_fadeOutDurationInput.text);
            if (fadeOutDuration <= 0f) { fadeOutDuration = 2f; }
        }
        catch {
            fadeOutDuration = 2f;
        }

        // Without the include-inactive flag, rows under an inactive object are skipped and keep
        // their previous fade settings until they are active again.
        List<SoundListItem> soundListItemList = new List<SoundListItem>();
        soundListItemList.AddRange(_bgmListScrollRect.content.GetComponentsInChildren<SoundListItem>());
        soundListItemList.AddRange(_seListScrollRect.content.GetComponentsInChildren<SoundListItem>());
        soundListItemList.AddRange(_jingleListScrollRect.content.GetComponentsInChildren<SoundListItem>());

        // Sound list rows only need the fade-in settings, since they only start playback.
        foreach (SoundListItem listItem in soundListItemList) {
            listItem.UpdateFadeInfo(_fadeInToggle.isOn, fadeInDuration);
        }

        List<TestPlayingSoundListItem> testPlayingSoundListItemList = new List<TestPlayingSoundListItem>();
        testPlayingSoundListItemList.AddRange(_testPlayingBGMRect.content.GetComponentsInChildren<TestPlayingSoundListItem>());
        testPlayingSoundListItemList.AddRange(_testPlayingSERect.content.GetComponentsInChildren<TestPlayingSoundListItem>());
        testPlayingSoundListItemList.AddRange(_testPlayingJingleRect.content.GetComponentsInChildren<TestPlayingSoundListItem>());

        // Tested-sound rows get both settings because they can restart with a fade-in and stop
        // with a fade-out.
        foreach (TestPlayingSoundListItem listItem in testPlayingSoundListItemList) {
            listItem.UpdateFadeInfo(_fadeInToggle.isOn, fadeInDuration, _fadeOutToggle.isOn, fadeOutDuration);
        }
    }

    /// <summary>
    /// Clears the generated rows once quitting finishes, after the base class has done its own
    /// handling.
    /// </summary>
    protected override void OnQuitCompleteLocal()
    {
        base.OnQuitCompleteLocal();

        Dispose();
    }

    /// <summary>
    /// Destroys every generated row under the three sound list contents, then hands over to the
    /// base disposal. The tested-sound panels are not cleared here; their rows destroy themselves
    /// when their sound stops.
    /// </summary>
    public override void Dispose()
    {
        foreach (RectTransform listItemRT in _bgmListScrollRect.content) {
            Destroy(listItemRT.gameObject);
        }

        foreach (RectTransform listItemRT in _bgmListScrollRect.content) {
            Destroy(listItemRT.gameObject);
        }

        foreach (RectTransform listItemRT in _seListScrollRect.content) {
            Destroy(listItemRT.gameObject);
        }

        foreach (RectTransform listItemRT in _seListScrollRect.content) {
            Destroy(listItemRT.gameObject);
        }

        foreach(RectTransform listItemRT in _jingleListScrollRect.content){
            Destroy(listItemRT.gameObject);
        }

        foreach (RectTransform listItemRT in _jingleListScrollRect.content) {
            Destroy(listItemRT.gameObject);
        }
        
        base.Dispose();
    }

    // サウンドを停止ボタン.
    public void OnClickStopButton()
    {
        SoundManager.Instance.Stop();
    }

    // BGMボタン.
    public void OnClickBGMButton()
    {
        // In each of these three handlers, exactly one category group is left active.
        _bgmGroupGO.gameObject.SetActive(true);
        _seGroupGO.gameObject.SetActive(false);
        _jingleGroupGO.gameObject.SetActive(false);
    }

    // SEボタン.
    public void OnClickSEButton()
    {
        _bgmGroupGO.gameObject.SetActive(false);
        _seGroupGO.gameObject.SetActive(true);
        _jingleGroupGO.gameObject.SetActive(false);
    }

    // Jingleボタン.
    public void OnClickJingleButton()
    {
        _bgmGroupGO.gameObject.SetActive(false);
        _seGroupGO.gameObject.SetActive(false);
        _jingleGroupGO.gameObject.SetActive(true);
    }

}

}
