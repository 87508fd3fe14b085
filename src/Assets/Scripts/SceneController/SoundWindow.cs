/*
 * Binds three volume sliders and three toggles to the saved Settings singleton and writes every
 * change straight back with Save. Initialize must run before any OnChanged method, because those
 * methods dereference _settings. A toggle that is on means the channel is audible, so the stored
 * mute flags are inverted in both directions. The window can also open the SoundTest scene and
 * closes itself with an animation.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Jalriren.SceneController
{
    public class SoundWindow : WindowBase
    {
        private Settings _settings;

        [SerializeField]
        private Slider _bgmVolumeSlider;

        [SerializeField]
        private Slider _voiceVolumeSlider;

        [SerializeField]
        private Slider _seVolumeSlider;

        [SerializeField]
        private Toggle _bgmMuteToggle;

        [SerializeField]
        private Toggle _voiceMuteToggle;

        [SerializeField]
        private Toggle _seMuteToggle;

        /// <summary>
        /// Controls are given their stored values before the toggle subscriptions are made, so
        /// these assignments do not go through the save handlers below.
        /// </summary>
        public void Initialize()
        {
            _settings = SavableSingleton<Settings>.Instance;
            _voiceVolumeSlider.value = _settings.volumes.voice;
            _bgmVolumeSlider.value = _settings.volumes.bgm;
            _seVolumeSlider.value = _settings.volumes.se;

            // Inverted: a stored isMuteVoice of true shows the voice toggle as off.
            _voiceMuteToggle.isOn = !_settings.volumes.isMuteVoice;
            _bgmMuteToggle.isOn = !_settings.volumes.isMuteBGM;
            _seMuteToggle.isOn = !_settings.volumes.isMuteSE;

            _voiceMuteToggle.OnValueChangedAsObservable().Subscribe(flag =>
            {
                // The flag is inverted again on the way back: turning a toggle off stores mute as
                // true.
                _settings.volumes.isMuteVoice = !flag;
                _settings.Save();
            });
            _bgmMuteToggle.OnValueChangedAsObservable().Subscribe(flag =>
            {
                _settings.volumes.isMuteBGM = !flag;
                _settings.Save();
            });
            _seMuteToggle.OnValueChangedAsObservable().Subscribe(flag =>
            {
                _settings.volumes.isMuteSE = !flag;
                _settings.Save();
            });
        }

        /// <summary>
        /// Reads the slider's current value instead of taking an argument. It can therefore be
        /// wired as a parameterless UI event, and each move causes a Save.
        /// </summary>
        public void OnChangedVoiceVolume()
        {
            _settings.volumes.voice = _voiceVolumeSlider.value;
            _settings.Save();
        }

        public void OnChangedBGMVolume()
        {
            _settings.volumes.bgm = _bgmVolumeSlider.value;
            _settings.Save();
        }

        public void OnChangedSEVolume()
        {
            _settings.volumes.se = _seVolumeSlider.value;
            _settings.Save();
        }

        public void OnClickSoundTestButton()
        {
            SceneLoader.Instance.LoadSceneAsync("SoundTest", false);
        }

        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        /// <summary>
        /// The GameObject is destroyed after the base cleanup, so each time it is shown a new
        /// instance is needed.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();

            Destroy(gameObject);
        }
    }
}
