/*
 * Inspector-filled set of VoiceData that plays one entry on the shared voice player, registering
 * its data first if the player lacks it; an entry is picked first in the array or by clip name.
 */
using UnityEngine;
using System.Linq;

namespace Jalriren.Sound {
    public class VoiceContainer : MonoBehaviour {
        [SerializeField]
        private VoiceData[] voiceDatum;
        
        public void PlayVoice() {
            var voiceData = voiceDatum.FirstOrDefault ();
            PlaySE(voiceData);
        }

        public void PlayVoiceByName(string name) {
            var voiceData = voiceDatum.FirstOrDefault (data => data.audioClip.name == name);
            PlaySE(voiceData);
        }

        private void PlaySE(VoiceData voiceData) {
            // A missing entry, including one from an empty array, only logs an error.
            if(voiceData != null) {
                var voicePlayer = Core.SoundManager.Instance.voicePlayer;
                if(!voicePlayer.IsLoaded(voiceData.audioClip.name)) {
                    voicePlayer.AddSoundData(voiceData);
                }
                voicePlayer.Play(voiceData.audioClip.name);
            }
            else {
                Debug.logger.LogError("Error", "not exist SE : " + name);
            }
        }
    }
}
