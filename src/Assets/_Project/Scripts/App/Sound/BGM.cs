/*
 * A looping background-music Sound whose volume is the base volume scaled by the saved BGM
 * setting, or zero while BGM is muted. Starting it pauses every other sound in the shared playing
 * list, so tracks do not overlap. A stopped track starts on the first audio source, and every play
 * sets that source to top priority.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.Sound {
    public class BGM : Sound {
        private readonly BGMData _data;

        public BGM (BGMData data, System.Collections.Generic.List<AudioSource> audioSourceList, System.Collections.Generic.List<Sound> playingSoundList, System.Collections.Generic.List<Sound> pauseSoundList) : base (data, audioSourceList, playingSoundList, pauseSoundList) {
            this._data = data;
        }

        public BGMData data {
            get {
                return this._data;
            }
        }

        /// <summary>
        /// E.g. a base of 0.8 with a BGM setting of 0.5 gives 0.4; muting returns 0 whatever either
        /// value is.
        /// </summary>
        public override float volume {
            get {
                var volumes = SavableSingleton<Settings>.Instance.volumes;
                var muted = volumes.isMuteBGM;
                var vol = base.volume * volumes.bgm;
                return muted ? 0 : vol;
            }
        }

        #region SoundPlayer のオーバーライドメソッド

        protected override void FindSourceAndPlay (float fromSec = 0) {
            // Loops over a ToList copy so that Pause can change playingSoundList without breaking
            // the loop.
            foreach (Sound sound in this.playingSoundList.ToList()) {
                if (sound != this) {
                    sound.Pause ();
                }
            }
            // A track that is already playing restarts on its own source instead of taking another
            // one.
            if (isPlaying) {
                PlayOnAudioSource (this.source, fromSec);
            } else {
                PlayOnAudioSource (this.audioSourceList.First (), fromSec);
            }
        }

        protected override void PlayOnAudioSource (AudioSource source, float fromSec = 0) {
            // In Unity, priority 0 is the highest, so the engine takes this source last when it
            // runs short of voices.
            source.priority = 0;
            base.PlayOnAudioSource (source, fromSec);
        }

        /// <summary>
        /// Does nothing, replacing the base implementation for BGM.
        /// </summary>
        public override void UpdateIsPlaying () { }

        #endregion SoundPlayer のオーバーライドメソッド
    }
}
