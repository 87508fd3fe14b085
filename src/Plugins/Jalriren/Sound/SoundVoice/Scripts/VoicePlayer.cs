/*
 * Voice player with 16 pooled AudioSources that builds Voice instances; registered data must be
 * VoiceData or the cast throws.
 */
using UnityEngine;

namespace Jalriren.Sound {
    public class VoicePlayer : SoundPlayer {
        protected override uint polyphony { get { return 16; } }

        protected override Sound BuildSoundInstance (SoundData data, System.Collections.Generic.List<AudioSource> audioSourceList) {
            return new Voice ((VoiceData)data, audioSourceList, _playingSoundList, _pauseSoundList);
        }
    }
}
