/*
 * Base playback unit for one SoundData. A Sound borrows an AudioSource from a pool it shares with
 * its player, and it moves itself between the player's shared playing and paused lists. Subclasses
 * pick the source in FindSourceAndPlay and then call PlayOnAudioSource, which starts the clip at
 * volume zero; the player writes the real volume later through ApplyVolume. Fades are tweens on
 * fadingVolumeMultiplier, and each fade cancels the other. Reading state first checks that a
 * Playing sound's source is still playing, so a state read can stop the sound and change both
 * lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.Sound {
    public abstract class Sound {
        public enum State {
            Stop, Pause, Playing
        }

        /// <summary>
        /// Raw state; read it through the state property, which refreshes it first.
        /// </summary>
        private State _state = State.Stop;

        private readonly SoundData _data;
        private readonly List<AudioSource> _audioSourceList;
        protected readonly List<Sound> _playingSoundList;
        protected readonly List<Sound> _pauseSoundList;

        private AudioSource _source;
        /// <summary>
        /// Sample position saved by Pause and turned into seconds by UnPause; -1 means nothing is
        /// saved.
        /// </summary>
        protected int _pausedSamplePoint = -1;

        /// <summary>
        /// Fade factor from 0 to 1 that volume multiplies in.
        /// </summary>
        private float _fadingVolumeMultiplier;
        private readonly GoTweenConfig _fadeInTweenConfig;
        private readonly GoTweenConfig _fadeOutTweenConfig;

        private GoTween _fadeInTween = null;
        private GoTween _fadeOutTween = null;

        public Sound(SoundData data, List<AudioSource> audioSourceList, List<Sound> playingSoundList, List<Sound> pauseSoundList) {
            _data = data;
            _audioSourceList = audioSourceList;
            _playingSoundList = playingSoundList;
            _pauseSoundList = pauseSoundList;

            // The tween drives fadingVolumeMultiplier by property name, so renaming that property
            // silently breaks fading.
            _fadeInTweenConfig = new GoTweenConfig();
            _fadeInTweenConfig.setEaseType(GoEaseType.Linear);
            _fadeInTweenConfig.floatProp("fadingVolumeMultiplier", 1.0f);
            // Starting a fade-in destroys any running fade-out, so the two never fight over the
            // multiplier.
            _fadeInTweenConfig.onBegin(tween => {
                if(_fadeOutTween != null) {
                    _fadeOutTween.destroy();
                    _fadeOutTween = null;
                }
            });
            _fadeInTweenConfig.onComplete(tween => {
                _fadeInTween = null;

                Debug.Log("fade in complete : " + name);
            });

            _fadeOutTweenConfig = new GoTweenConfig();
            _fadeOutTweenConfig.setEaseType(GoEaseType.Linear);
            _fadeOutTweenConfig.floatProp("fadingVolumeMultiplier", 0.0f);
            _fadeOutTweenConfig.onBegin(tween => {
                if(_fadeInTween != null) {
                    _fadeInTween.destroy();
                    _fadeInTween = null;
                }
            });
            // The handle is cleared before Stop, because Stop calls StopFadingIfPossible, which
            // would otherwise destroy the tween that is just completing; a finished fade-out
            // always ends in Stop, which releases the source.
            _fadeOutTweenConfig.onComplete(tween => {
                _fadeOutTween = null;

                //bgmを止める時も止めなければならなかった時があるので、stopを明示的に呼んでもらってたんだけど、忘れたりしてたので、強制的に止めるようにした
                Stop();

                Debug.Log("fade out complete : " + name);
            });
        }

        /// <summary>
        /// Reading state may call Stop through UpdateIsPlaying, so a plain read can remove this
        /// sound from the shared lists.
        /// </summary>
        public virtual State state { 
            get { 
                UpdateIsPlaying (); 
                return _state ; 
            } 
            set {
                _state = value ; 
            } 
        }
        public bool isStop { get { return state == State.Stop; } }
        public bool isPause { get { return state == State.Pause; } }
        public bool isPlaying { get { return state == State.Playing; } }
        protected SoundData data { get { return _data; } }
        protected List<AudioSource> audioSourceList { get { return _audioSourceList; } }
        public System.Collections.ObjectModel.ReadOnlyCollection<Sound> playingSoundList { get { return _playingSoundList.AsReadOnly (); } }
        public System.Collections.ObjectModel.ReadOnlyCollection<Sound> pauseSoundList { get { return _pauseSoundList.AsReadOnly (); } }
        public string name { get { return data.name; } }
        protected AudioSource source { get { return _source; } set { _source = value; } }

		/// <summary>
		/// Playback position in samples: the saved value while paused, the live source position
		/// while playing, and -1 when stopped.
		/// </summary>
		public int samplePoint {
			get {
				switch(state) {
				case State.Pause:
					return _pausedSamplePoint;
				case State.Playing:
					return source.timeSamples;
				case State.Stop:
				default:
					return -1;
				}
			}
		}

        /// <summary>
        /// When no fade is running, the getter resets the stored factor to 1, so a 0 left by Stop
        /// never silences a later play; the setter clamps to 0..1, e.g. 1.3 becomes 1.0 and -0.2
        /// becomes 0.0.
        /// </summary>
        public float fadingVolumeMultiplier {
            get {
                if(!Infading && !Outfading) {
                    _fadingVolumeMultiplier = 1.0f;
                }
                return _fadingVolumeMultiplier;
            }
            set {
                _fadingVolumeMultiplier = value;
                if(_fadingVolumeMultiplier < 0.0f) {
                    _fadingVolumeMultiplier = 0.0f;
                }
                else if(1.0f < _fadingVolumeMultiplier) {
                    _fadingVolumeMultiplier = 1.0f;
                }
                
            }
        }
        public bool Infading { get { return _fadeInTween != null; } }
        public bool Outfading { get { return _fadeOutTween != null; } }

        /// <summary>
        /// Clip volume from SoundData times the fade factor, e.g. 0.8 × 0.5 = 0.4; subclasses scale
        /// this further.
        /// </summary>
        public virtual float volume {
            get {
                var volumes = Jalriren.Core.SavableSingleton<Jalriren.Core.Settings>.Instance.volumes;
                return data.originalVolume * fadingVolumeMultiplier;
            }
        }

        /// <summary>
        /// Cancels fades and forces a full factor before a source is chosen, so an earlier fade-out
        /// cannot stop this playback later.
        /// </summary>
        public virtual void Play(float fromSec = 0.0f) {
            StopFadingIfPossible();
            fadingVolumeMultiplier = 1.0f;
            FindSourceAndPlay(fromSec);
        }
        protected abstract void FindSourceAndPlay(float fromSec = 0.0f);
        /// <summary>
        /// Takes over the given source: it stops what that source was playing, loads this clip and
        /// mixer group, and starts at fromSec clamped at 0 (-1 starts at 0); volume stays 0 until
        /// the next ApplyVolume.
        /// </summary>
        protected virtual void PlayOnAudioSource(AudioSource source, float fromSec = 0.0f) {
            //再生位置をstopで戻してしまう
            _pausedSamplePoint = -1;

            //再生中のclipを止める→別のclipをset
            source.Stop();
            this.source = source;
            this.source.volume = 0.0f;
            this.source.outputAudioMixerGroup = data.audioMixerGroup;
            this.source.clip = data.audioClip;
            this.source.time = fromSec < 0.0f ? 0.0f : fromSec;
            this.source.Play();

            // Puts this sound into the playing list exactly once, whether it came from the paused
            // list or from neither.
            _pauseSoundList.RemoveAll (sound => sound == this);
            if(!playingSoundList.Contains (this)) {
                _playingSoundList.Add (this);
            }
            state = State.Playing;
        }

        /// <summary>
        /// Only a playing sound pauses; its fades pause with it, and the source is released so
        /// other sounds can use it meanwhile.
        /// </summary>
        public virtual void Pause() {
            switch(state) {
            case State.Stop:
            {
                break;
            }
            case State.Playing:
            {
                if(_fadeInTween != null) {
                    _fadeInTween.pause();
                }
                if(_fadeOutTween != null) {
                    _fadeOutTween.pause();
                }

                source.Pause();
                // Read after source.Pause so the saved sample matches where the audio halted.
                _pausedSamplePoint = source.timeSamples;
                _playingSoundList.RemoveAll (sound => sound == this);
                if(!pauseSoundList.Contains (this)) {
                    _pauseSoundList.Add (this);
                }
                source = null;
                state = State.Pause;
                break;
            }
            case State.Pause:
            {
                break;
            }
            }
        }
        /// <summary>
        /// Resumes from the saved sample in seconds, e.g. sample 88200 at 44100 Hz gives 2.0 s, on
        /// whatever source the subclass picks; if it finds none, the next state read sees a null
        /// source and stops the sound.
        /// </summary>
        public virtual void UnPause() {
            switch(state) {
            case State.Stop:
            {
                break;
            }
            case State.Playing:
            {
                break;
            }
            case State.Pause:
            {
                if(_fadeInTween != null) {
                    _fadeInTween.playForward();
                }
                if(_fadeOutTween != null) {
                    _fadeOutTween.playForward();
                }
                FindSourceAndPlay((float)_pausedSamplePoint / (float)data.audioClip.frequency);
                state = State.Playing;
                break;
            }
            }
        }

        /// <summary>
        /// Returns the source to a blank state before letting go of it: no clip, no mixer group,
        /// position 0, and priority 256, the lowest Unity priority.
        /// </summary>
        public virtual void Stop() {
            StopFadingIfPossible();
            fadingVolumeMultiplier = 0.0f;
            if(source != null) {
                source.Stop ();
                source.volume = 0.0f;
                source.timeSamples = 0;
                source.outputAudioMixerGroup = null;
                source.priority = 256;
                source.clip = null;
                source = null;
            }
            _playingSoundList.RemoveAll (sound => sound == this);
            _pauseSoundList.RemoveAll (sound => sound == this);
            state = State.Stop;
        }

        /// <summary>
        /// Plays first and then cancels fades; with no tween left the getter reads 1, so the factor
        /// drops to 0 and the new tween ramps it up to 1 over duration seconds.
        /// </summary>
        public virtual void FadeIn(float duration = 2.0f, float fromSec = 0.0f) {
            FindSourceAndPlay(fromSec);
            StopFadingIfPossible();
            if(fadingVolumeMultiplier == 1.0f) {
                fadingVolumeMultiplier = 0.0f;
            }
            _fadeInTween = Go.to(this, duration, _fadeInTweenConfig);
        }

        /// <summary>
        /// Ignored unless playing; the tween ramps the factor to 0, and its completion handler
        /// stops the sound.
        /// </summary>
        public virtual void FadeOut(float duration = 2.0f) {
            if(state != State.Playing) {
                return;
            }
            StopFadingIfPossible();
            _fadeOutTween = Go.to(this, duration, _fadeOutTweenConfig);
        }

        /// <summary>
        /// Clearing both handles makes Infading and Outfading false, which lets the fade factor
        /// getter snap back to 1.
        /// </summary>
        protected virtual void StopFadingIfPossible() {
            if(_fadeInTween != null) {
                _fadeInTween.destroy();
                _fadeInTween = null;
            }
            if(_fadeOutTween != null) {
                _fadeOutTween.destroy();
                _fadeOutTween = null;
            }
        }

        /// <summary>
        /// A playing sound whose source is gone or has ended, such as a non-looping clip reaching
        /// its end, is stopped here; this reads _state directly so it does not recurse through the
        /// state property.
        /// </summary>
        public virtual void UpdateIsPlaying() {
            switch(_state) {
            case State.Stop:
                {
                    break;
                }
            case State.Playing:
                {
                    if(source == null || !source.isPlaying) {
                        Stop();
                    }
                    break;
                }
            case State.Pause:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the computed volume only while playing, since paused and stopped sounds hold no
        /// source.
        /// </summary>
        public virtual void ApplyVolume() {
            switch(state) {
            case State.Stop:
                {
                    break;
                }
            case State.Playing:
                {
                    source.volume = volume;
                    break;
                }
            case State.Pause:
                {
                    break;
                }
            }
        }
    }
}
