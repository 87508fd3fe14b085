/*
 * A sound effect with settings-scaled volume and its own rules for choosing an audio source.
 * Playing first applies the per-effect polyphony limit among effects with the same name. It then
 * takes an idle audio source, and when none is free it takes the source of a playing effect whose
 * priority number is not lower. Each play writes the effect's priority onto the source it uses.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.Sound {
    public class SE : Sound {
        private readonly SEData _data;

        public SE (SEData data, System.Collections.Generic.List<AudioSource> audioSourceList, System.Collections.Generic.List<Sound> playingSoundList, System.Collections.Generic.List<Sound> pauseSoundList) : base (data, audioSourceList, playingSoundList, pauseSoundList) {
            this._data = data;
        }

        public SEData data {
            get {
                return this._data;
            }
        }

        public override float volume {
            get {
                var volumes = SavableSingleton<Settings>.Instance.volumes;
                var muted = volumes.isMuteSE;
                var vol = base.volume * volumes.se;
                return muted ? 0 : vol;
            }
        }

        #region SoundPlayer のオーバーライドメソッド

        /// <summary>
        /// A sound that is already playing restarts on its own source and skips the limits below.
        /// </summary>
        protected override void FindSourceAndPlay (float fromSec = 0) {
            if (isPlaying) {
                PlayOnAudioSource (this.source, fromSec);
                return;
            }

            // Treats every entry in playingSoundList as an SE; Cast throws if one is not.
            var sameNameSEList = this.playingSoundList.Cast<SE> ().Where (se => se.data.name == data.name).ToList ();

            // E.g. polyphony 2 with two copies already sounding: a first-note-priority effect is
            // dropped, otherwise the first listed copy is stopped and its source reused.
            if (data.polyphony <= sameNameSEList.Count) {
                // 同じ効果音は鳴り終わるまで鳴らさない
                if (data.firstNotePriority) {
                    return;
                }

                // 古い再生を止めて再生する
                var se = sameNameSEList.First ();
                if (se != null) {
                    var source = se.source;
                    se.Stop ();
                    PlayOnAudioSource (source, fromSec);
                    return;
                }
            }

            // If no source is idle, the first playing effect with a priority number greater than
            // or equal to this one loses its source. Higher numbers mean lower priority, so this
            // never cuts off a more important effect, and if none qualifies the play is dropped.
            var audioSource = this.audioSourceList.Where (source => !source.isPlaying).FirstOrDefault ();
            if (audioSource != null) {
                PlayOnAudioSource (audioSource, fromSec);
            } else {
                var se = this.playingSoundList.Cast<SE> ().FirstOrDefault (se2 => se2.data.priority >= data.priority);
                if (se != null) {
                    var source = se.source;
                    se.Stop ();
                    PlayOnAudioSource (source, fromSec);
                }
            }
        }

        protected override void PlayOnAudioSource (AudioSource source, float fromSec = 0) {
            // Copies the effect's priority onto the source, so the engine ranks the source by the
            // same value used when taking sources above.
            source.priority = data.priority;
            base.PlayOnAudioSource (source, fromSec);
        }

        #endregion SoundPlayer のオーバーライドメソッド
    }
}
