/*
 * A row for one sound under test, bound to a Sound object by Initialize, which must run before the
 * first Update. Each frame it mirrors the sound's state: it shows either the pause or the unpause
 * button, refreshes the volume and sample position, and destroys itself once the sound reports
 * stopped. Stop and play follow the fade settings that the scene controller pushes through
 * UpdateFadeInfo.
 */
using UnityEngine;

using UnityEngine.UI;

using Jalriren.Sound;

namespace Jalriren.LocalDebug
{
public class TestPlayingSoundListItem : MonoBehaviour
{
    private Sound.Sound _sound = null;

    [SerializeField] private Text _nameText;

    [SerializeField] private Text _volumeText;

    [SerializeField] private Text _timeSamplesText;

    [SerializeField] private Button _pauseButton;

    [SerializeField] private Button _unPauseButton;

    private bool _fadeIn = false;
    private float _fadeInDuration = 0f;
    private bool _fadeOut = false;
    private float _fadeOutDuration = 0f;
    
    public Sound.Sound sound
    {
        get { return _sound; }
    }

    public void Initialize(Sound.Sound sound)
    {
        _sound = sound;
        _nameText.text = _sound.name;
    }

    void Update()
    {
        // activeSelf is checked so the buttons are toggled only when the state changes, not on
        // every frame.
        if (_sound.isPlaying && !_pauseButton.gameObject.activeSelf) {
            _unPauseButton.gameObject.SetActive(false);
            _pauseButton.gameObject.SetActive(true);
        }
        if (_sound.isPause && !_unPauseButton.gameObject.activeSelf) {
            _pauseButton.gameObject.SetActive(false);
            _unPauseButton.gameObject.SetActive(true);
        }

        // Returning here keeps the texts from being written on a row that is already scheduled for
        // destruction.
        if (_sound.isStop) {
            Destroy(gameObject);
            return;
        }

        _volumeText.text = _sound.volume.ToString();
        _timeSamplesText.text = _sound.samplePoint.ToString();
    }

    public void UpdateFadeInfo(bool fadeIn, float fadeInDuration, bool fadeOut, float fadeOutDuration)
    {
        _fadeIn = fadeIn;
        _fadeInDuration = fadeInDuration;
        _fadeOut = fadeOut;
        _fadeOutDuration = fadeOutDuration;
    }

    // 停止ボタン.
    public void OnClickStop()
    {
        // A fade-out is used only when it is enabled, over the duration pushed by the controller,
        // which substitutes 2 seconds for invalid input.
        if (_fadeOut == false) {
            // フェードせずに再生を停止.
            _sound.Stop();
        }
        else {
            // フェードアウトして再生を停止.
            _sound.FadeOut(_fadeOutDuration);
        }
    }

    // 再生ボタン.
    public void OnClickPlay()
    {
        if (_fadeIn == false) {
            // フェードインせずに再生開始.
            _sound.Play(0f);
        }
        else {
            // フェードインして再生開始.
            _sound.FadeIn(_fadeInDuration, 0f);
        }
    }

    // 一時停止ボタン.
    public void OnClickPause()
    {
        _sound.Pause();
    }

    // 再開ボタン.
    public void OnClickUnPause()
    {
        _sound.UnPause();
    }
}

}
