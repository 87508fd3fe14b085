/*
 * A Sound for voice lines. It scales volume by the saved voice setting and chooses an AudioSource
 * by per-data polyphony and Unity priority, taking a source over from another voice when the pool
 * is full or the same data has reached its limit.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Jalriren.Sound {
    public class Voice : Sound {
        private readonly VoiceData _data;

        public Voice(VoiceData data, List<AudioSource> audioSourceList, List<Sound> playingSoundList, List<Sound> pauseSoundList) : base(data, audioSourceList, playingSoundList, pauseSoundList) {
            _data = data;
        }

        public VoiceData data { get { return _data; } }
		
        /// <summary>
        /// Muted gives 0; otherwise the result is base volume times the voice setting, e.g. 0.8 ×
        /// 0.5 = 0.4.
        /// </summary>
        public override float volume {
            get {
                var volumes = Jalriren.Core.SavableSingleton<Jalriren.Core.Settings>.Instance.volumes;
                return volumes.isMuteVoice ? 0.0f : base.volume * volumes.voice;
            }
        }
        /// <summary>
        /// Same data is matched by SoundData name. At the limit, firstNotePriority drops the new
        /// request; otherwise the earliest-listed same-data voice is stopped and its source reused.
        /// Below the limit an idle pool source is used; if there is none, the first playing voice
        /// with an equal or larger priority number gives up its source, and if no voice qualifies
        /// nothing plays.
        /// </summary>
        protected override void FindSourceAndPlay(float fromSec = 0.0f) {
            if(isPlaying) {
                PlayOnAudioSource (source, fromSec);
                return;
            }

            var samePlayingList = playingSoundList.Cast<Voice>().Where (se => se.data.name == data.name).ToList ();
            //データの同時最大再生数を超えた場合

            if(data.polyphony <= samePlayingList.Count) {
                //３
                //初めて音系！
                //プライオリティ低い(arg側が大きい) → 止めない
                if(data.firstNotePriority) {
                    return;
                }
                //２
                //最後の音系！
                //プライオリティ高い(arg側が小さい) → arg側で上書き
                var last = samePlayingList.First ();
                if(last != null) {
                    var oldSource = last.source;
                    last.Stop ();
                    PlayOnAudioSource (oldSource, fromSec);
                    return;
                }
            }
            else {
                //１
                //空いてるaudioSourceがないか探す
                var emptyAudioSource = audioSourceList.Where (source => !source.isPlaying).FirstOrDefault ();
                if(emptyAudioSource != null) {
                    PlayOnAudioSource (emptyAudioSource, fromSec);
                    return;
                }
                //優先度を比べる
                var impotanceLowerSE = playingSoundList.Cast<Voice>().FirstOrDefault (se => se.data.priority >= data.priority);
                if(impotanceLowerSE != null) {
                    var oldSource = impotanceLowerSE.source;
                    impotanceLowerSE.Stop ();
                    PlayOnAudioSource (oldSource, fromSec);
                    return;
                }
            }
        }

        protected override void PlayOnAudioSource (AudioSource source, float fromSec = 0.0f) {
            source.priority = data.priority;
            base.PlayOnAudioSource (source, fromSec);
        }
    }
}
