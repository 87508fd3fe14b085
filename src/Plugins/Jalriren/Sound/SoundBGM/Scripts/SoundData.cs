using UnityEngine;
#if UNITY_5
using UnityEngine.Audio;
#endif

namespace Jalriren.Sound {
    public class SoundData : MonoBehaviour {
        [SerializeField]
        private AudioClip _audioClip;
        public AudioClip audioClip {
            get { return _audioClip; }
            protected set { _audioClip = value; }
        }
        [SerializeField]
        private AudioMixerGroup _audioMixerGroup;
        public AudioMixerGroup audioMixerGroup {
            get { return _audioMixerGroup; }
            protected set { _audioMixerGroup = value; }
        }
        [SerializeField, Range(0.0f, 1.0f)]
        protected float _originalVolume = 1.0f;
        public float originalVolume {
            get { return _originalVolume; }
            protected set { _originalVolume = value; }
        }
        [SerializeField]
        protected bool _loop = false;
        public virtual bool loop {
            get { return _loop; }
            protected set { _loop = value; }
        }
        [SerializeField]
        protected int _loopStartSamplePoint;
        public int loopStartSamplePoint {
            get { return loop ? _loopStartSamplePoint : -1; }
        }
        [SerializeField]
        protected int _loopEndSamplePoint;
        public int loopEndSamplePoint {
            get { return loop ? _loopEndSamplePoint : -1; }
        }

        protected virtual void Awake() {}
        protected virtual void Start() {}
        protected virtual void Update() {}

        public void SetAudioClip(AudioClip clip)
        {
            _audioClip = clip;
        }

        public void SetAudioMixer(AudioMixerGroup mixer)
        {
            _audioMixerGroup = mixer;
        }
    }
}
