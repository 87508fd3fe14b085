/*
 * Plays jingles one voice at a time, creating a new Jingle over the shared playing and paused
 * lists for each request.
 */
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.Sound {

    public class JinglePlayer : SoundPlayer {

        protected override uint polyphony {
            get {
                return 1;
            }
        }

        #region SoundPlayer の実装メソッド

        protected override Sound BuildSoundInstance (SoundData data, System.Collections.Generic.List<AudioSource> audioSourceList) {
            // The cast requires the data passed in to be JingleData.
            return new Jingle ((JingleData)data, audioSourceList, this._playingSoundList, this._pauseSoundList);
        }

        #endregion SoundPlayer の実装メソッド
    }
}
