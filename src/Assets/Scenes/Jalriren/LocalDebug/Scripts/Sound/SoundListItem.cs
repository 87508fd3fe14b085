/*
 * A row in the local debug sound list that shows one sound name and loads or plays it through the
 * SoundPlayer given to Initialize. Update keeps the load and play buttons mutually exclusive,
 * based on whether the player reports the sound as loaded. UpdateFadeInfo is fed by the scene
 * controller and decides whether play starts with a fade-in. Each play adds a
 * TestPlayingSoundListItem row to the scroll rect passed to Initialize, after dropping any row
 * already bound to the same returned Sound.
 */
using UnityEngine;

using UnityEngine.UI;

using Jalriren.Sound;
using Jalriren.Core;

namespace Jalriren.LocalDebug
{
public class SoundListItem : MonoBehaviour {

    private SoundPlayer _soundPlayer = null;

    [SerializeField] private Text   _nameText;
    [SerializeField] private Button _loadButton;
    [SerializeField] private Button _playButton;

    private ScrollRect _testPlayingSoundScrollRect = null;

    [SerializeField] private GameObject _testPlayingSoundListItemPrefab;

    // フェードインが有効かどうか.
    private bool _fadeIn = false;

    // フェードインにかける時間.
    private float _fadeInDuration = 0f;

    /// <summary>
    /// The label text doubles as the key passed to every load and play call.
    /// </summary>
    public string soundName
    {
        get { return _nameText.text; }
    }

    public void Initialize(SoundPlayer soundPlayer, string soundName, ScrollRect testPlayingSoundScrollRect)
    {
        _soundPlayer = soundPlayer;
        _nameText.text = soundName;
        _testPlayingSoundScrollRect = testPlayingSoundScrollRect;
    }

    /// <summary>
    /// Initialize must run before the first frame, since this reads _soundPlayer. Exactly one
    /// button is interactable: load until the sound is loaded, then play.
    /// </summary>
    protected void Update()
    {
        _loadButton.interactable = !_soundPlayer.IsLoaded(soundName);
        _playButton.interactable = !_loadButton.interactable;
    }

    public void UpdateFadeInfo(bool fadeIn, float fadeInDuration)
    {
        _fadeIn = fadeIn;
        _fadeInDuration = fadeInDuration;
    }

    // ロードボタン.
    public void OnClickLoad()
    {
        // The load call is chosen by the runtime type of the player; a player of any other type
        // makes this do nothing.
        if (_soundPlayer is BGMPlayer) {
            SoundManager.Instance.LoadBGM(soundName, null);
        }
        else if (_soundPlayer is SEPlayer) {
            SoundManager.Instance.LoadSE(soundName);
        }
        else if (_soundPlayer is JinglePlayer) {
            SoundManager.Instance.LoadJingle(soundName);
        }
    }

    // 再生ボタン.
    public void OnClickPlay()
    {
        Sound.Sound playSoundInfo = null;
        if (_fadeIn == false) {
            // フェードなしで再生を開始.
            playSoundInfo = _soundPlayer.Play(soundName);
        }
        else {
            // フェードインで再生を開始.
            playSoundInfo = _soundPlayer.FadeIn(soundName, _fadeInDuration);
        }

        // Inactive rows are included; a row bound to the same Sound object as this play is removed
        // so that the sound is listed only once.
        TestPlayingSoundListItem[] testPlayingSoundListItemArray = _testPlayingSoundScrollRect.content.GetComponentsInChildren<TestPlayingSoundListItem>(true);
        foreach (TestPlayingSoundListItem listItem in testPlayingSoundListItemArray) {
            if (playSoundInfo == listItem.sound) {
                Destroy(listItem.gameObject);
            }
        }

        // 「テスト中のサウンド」のリストを追加.
        GameObject go = Instantiate(_testPlayingSoundListItemPrefab);
        {
            TestPlayingSoundListItem testPlayingSoundListItem = go.GetComponent<TestPlayingSoundListItem>();
            testPlayingSoundListItem.Initialize(playSoundInfo);
            testPlayingSoundListItem.transform.SetParent(_testPlayingSoundScrollRect.content.transform, false);
        }
    }

}

}
