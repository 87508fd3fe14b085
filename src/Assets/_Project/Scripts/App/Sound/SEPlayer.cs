/*
 * Player for sound effects with a polyphony of 16, creating a new SE over the shared playing and
 * paused lists for every request.
 */
using Jalriren.Core;
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.Sound {
    public class SEPlayer : SoundPlayer {
        #region  効果音

        //　効果音一覧
        public static readonly string[] audioClipNames = new string[] {
            "se_00_enemystance"
        };

        #endregion
        protected override uint polyphony {
            get {
                return 16;
            }
        }

        protected  override Sound BuildSoundInstance(SoundData data, System.Collections.Generic.List<AudioSource> audioSourceList) {
            return new SE ((SEData)data, audioSourceList, this._playingSoundList, this._pauseSoundList);
        }
        
    }

}
