/*
 * Owns a fixed pool of AudioSources added to its GameObject in Awake, a SoundData registry keyed
 * by clip name, and the playing and paused lists that every Sound it builds edits directly. Play
 * and FadeIn look up registered data, build a fresh Sound through the subclass's
 * BuildSoundInstance, and start it; name-based Stop, Pause and UnPause find the matching Sound in
 * those lists. Each physics step, FixedUpdate stops ended sounds, pushes volumes, and wraps
 * looping sources back. Loading flags are plain names that outside loaders set and clear.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.Sound {
    public abstract class SoundPlayer : MonoBehaviour {
        protected List<AudioSource> _audioSourceList = new List<AudioSource>();
        protected Dictionary<string, SoundData> _nameToSoundData = new Dictionary<string, SoundData>();
        protected List<Sound> _playingSoundList = new List<Sound>();
        protected List<Sound> _pauseSoundList = new List<Sound>();
        protected List<string> _isLoadingList = new List<string>();

        /// <summary>
        /// Number of AudioSources created in Awake; this caps how many sounds can play at once.
        /// </summary>
        protected virtual uint polyphony { get { return 2; } }

        protected virtual void Awake() {
            for(int i = 0; i < polyphony; ++i) {
                var source = gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                _audioSourceList.Add(source);
            }
        }

        /// <summary>
        /// Stored under the clip name, and an existing entry for that clip name is kept; the
        /// IsLoaded check, made on the component name, may first drop a stale entry under that
        /// name.
        /// </summary>
        public virtual void AddSoundData(SoundData data) {
            if(!IsLoaded(data.name) && !_nameToSoundData.Keys.Contains(data.audioClip.name)) {
                _nameToSoundData.Add(data.audioClip.name, data);
            }
        }
        /// <summary>
        /// A list, not a set: each AddLoading needs its own RemoveLoading, since Remove drops only
        /// one occurrence.
        /// </summary>
        public void AddLoading(string name) {
            _isLoadingList.Add(name);
        }

        public void RemoveLoading(string name) {
            _isLoadingList.Remove(name);
        }
				        
        public virtual bool IsLoading(string name) {
            if(_isLoadingList.Contains (name)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Streaming clips count as loaded at once, other clips only when their data is Loaded; any
        /// other case, including a missing or null clip, removes the entry, so the data must be
        /// registered again.
        /// </summary>
        public virtual bool IsLoaded(string name) {
            SoundData sound_data = null;
            _nameToSoundData.TryGetValue(name, out sound_data);
            if(sound_data != null) {
                var clip = sound_data.audioClip;
                if(clip != null) {
                    if(clip.loadType == AudioClipLoadType.Streaming) {
                        return true;
                    }
                    if(clip.loadState == AudioDataLoadState.Loaded) {
                        return true;
                    }
                    //ロードを取られた場合
                    _nameToSoundData.Remove(name);
                }
                else {
                    _nameToSoundData.Remove(name);
                }
            }
            else {
                _nameToSoundData.Remove(name);
            }
            return false;
        }
        /// <summary>
        /// Matches Sound.name, which is the SoundData object's name, not the clip name the registry
        /// uses.
        /// </summary>
        public virtual bool IsPlaying(string name) {
            return _playingSoundList.Any (sound => sound.name == name);
        }
        public virtual bool IsPause(string name) {
            return _pauseSoundList.Any (sound => sound.name == name);
        }

        public virtual Sound Play(string name) {
            return InternalPlay (name);
        }

        public virtual Sound FadeIn(string name, float fadeDuration = 2.0f) {
            return InternalPlay(name, fadeDuration);
        }
        public virtual Sound FadeOut(string a_name, float fadeDuration = 2.0f) {
            var sound = _playingSoundList.FirstOrDefault (s => s.name == a_name);
            if(sound != null) {
                sound.FadeOut (fadeDuration);
            }
            return sound;
        }
        public virtual void FadeOutAll(float fadeDuration = 2.0f) {
            _playingSoundList.ForEach (sound => {
                sound.FadeOut (fadeDuration);
            });
        }

        /// <summary>
        /// Builds a new Sound on every call; a fadeDuration of 0 or less, such as the -1 default of
        /// SoundManager.PlayVoice, plays at once instead of fading.
        /// </summary>
        protected virtual Sound InternalPlay(string name, float fadeDuration = 0.0f) {
            if(!IsLoaded(name)) {
                Debug.logger.LogWarning("Warning", "not loaded : " + name);
                return null;
            }
            var data = _nameToSoundData [name];

            //同時最大再生数を超えると、sourceがなくなるはず
            var sound = BuildSoundInstance (data, _audioSourceList);

            //フェードじゃない時は0.0fでsourceを探してからPlayOnAudioSource()をする
            if(fadeDuration <= 0.0f) {
                sound.Play(0.0f);
            }
            else {
                sound.FadeIn (fadeDuration, 0.0f);
            }
            return sound;
        }
        protected abstract Sound BuildSoundInstance(SoundData data, List<AudioSource> audioSourceList);

        /// <summary>
        /// Prefers the playing instance and falls back to a paused one; only the first match by
        /// name is stopped.
        /// </summary>
        public virtual void Stop(string name) {
            if(!IsLoaded(name)) {
                return;
            }
            var sound = _playingSoundList.FirstOrDefault (_sound => _sound.name == name);
            if(sound == null) {
                sound = _pauseSoundList.FirstOrDefault (_sound => _sound.name == name);
            }
            if(sound != null) {
                sound.Stop ();
            }
        }

        public void UnPause(string name) {
            if(!IsLoaded(name)) {
                return;
            }
            var sound = _pauseSoundList.FirstOrDefault (_sound => _sound.name == name);
            if(sound != null) {
                sound.UnPause ();
            }
        }
        public void Pause(string name) {
            if(!IsLoaded(name)) {
                return;
            }
            var sound = _playingSoundList.FirstOrDefault (_sound => _sound.name == name);
            if(sound != null) {
                sound.Pause ();
            }
        }

        /// <summary>
        /// Walks a copy because UnPause and Pause move each sound between the lists being walked.
        /// </summary>
        public virtual void UnPauseAll() {
            _pauseSoundList.ToList ().ForEach (sound => {
                sound.UnPause ();
            });
        }

        public virtual void PauseAll() {
            _playingSoundList.ToList ().ForEach (sound => {
                sound.Pause ();
            });
        }

        /// <summary>
        /// Always takes the head because each Stop removes that sound from its list; the loops end
        /// when both lists are empty.
        /// </summary>
        public virtual void StopAll() {
            while(_playingSoundList.Count > 0) {
                var sound = _playingSoundList.First ();
                sound.Stop ();
            }
            while(_pauseSoundList.Count > 0) {
                var sound = _pauseSoundList.First ();
                sound.Stop ();
            }
        }

        /// <summary>
        /// Walks a copy since UpdateIsPlaying may stop a sound and remove it; volumes and loop
        /// wrapping then see only sounds that are still live.
        /// </summary>
        protected virtual void FixedUpdate() {
            var sounds = _playingSoundList.ToList ();
            sounds.ForEach (sound => {
                sound.UpdateIsPlaying ();
            });

            ApplyVolumes ();

            LoopSoundIfPossible();
        }
        protected virtual void ApplyVolumes() {
            foreach(var sound in _playingSoundList) {
                sound.ApplyVolume ();
            }
        }

        //for効率化
        private void LoopSoundIfPossible() {
            // Finds loop points through the source's clip name, which is the registry key; a
            // looping clip past loopEnd jumps back and keeps the overshoot, e.g. start 100000, end
            // 500000, position 500300 gives diff 300 and a new position of 100300.
            foreach(var audioSource in _audioSourceList.Where (source => source.isPlaying)) {
                var data = _nameToSoundData[audioSource.clip.name];
                if(!data.loop) {
                    continue;
                }
                var diff = audioSource.timeSamples - data.loopEndSamplePoint;
                if(diff > 0) {
                    audioSource.timeSamples = data.loopStartSamplePoint + diff;
                }
            }
        }
    }
}
