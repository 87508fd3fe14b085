/*
 * A single-voice player for background music. When a sound is built, a playing or paused instance
 * with the same name is reused, so requesting the current track does not create a second BGM. Only
 * an unknown name creates a new BGM bound to the shared lists. UnPauseAll resumes only the most
 * recently paused track.
 */
using System.Linq;
using Jalriren.Core;
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.Sound {
    public class BGMPlayer : SoundPlayer {
        #region SoundPlayer の実装メソッド

        protected override uint polyphony {
            get {
                return 1;
            }
        }

        protected override Sound BuildSoundInstance (SoundData data, System.Collections.Generic.List<AudioSource> audioSourceList) {
            // Playing instances are checked before paused ones; a name found in neither creates a
            // new BGM.
            if (IsPlaying (data.name)) {
                return this._playingSoundList.First (sound => sound.name == data.name);
            } else if (IsPause (data.name)) {
                return this._pauseSoundList.First (sound => sound.name == data.name);
            } else {
                return new BGM ((BGMData)data, audioSourceList, this._playingSoundList, this._pauseSoundList);
            }
        }

        #endregion SoundPlayer の実装メソッド

        #region SoundPlayer のオーバーライドメソッド

        public string playingBGMName {
            get {
                // Reports the first playing sound's name, or an empty string when nothing plays.
                var sound = this._playingSoundList.FirstOrDefault ();
                if (sound != null) {
                    return sound.name;
                } else {
                    return string.Empty;
                }
            }
        }

        public override void UnPauseAll () {
            if (this._pauseSoundList.Count == 0) {
                return;
            }

            // Only the last paused entry is resumed, not all of them.
            this._pauseSoundList.Last ().UnPause ();
        }

        #endregion SoundPlayer のオーバーライドメソッド
    }

}
