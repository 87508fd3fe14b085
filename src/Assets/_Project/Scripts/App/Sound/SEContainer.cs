/*
 * Component holding a serialized array of SEData that plays one entry through the shared SE
 * player, registering the data there on first use. PlaySE picks the first entry, and PlaySEByName
 * matches on the audio clip's name.
 */
using System.Linq;
using Jalriren.Core;
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.Sound {
    public class SEContainer : MonoBehaviour {
        [SerializeField]
        private SEData[] seDatum;

        public void PlaySE () {
            var data = seDatum.FirstOrDefault ();
            PlaySE (data);
        }

        public void PlaySEByName (string name) {
            var data = seDatum.FirstOrDefault (data2 => data2.audioClip.name == name);
            PlaySE (data);
        }

        private void PlaySE (SEData seData) {
            if (seData != null) {
                var seMgr = SoundManager.Instance.sePlayer;
                // Data is added only when its clip name is not yet loaded; later calls play the
                // entry already registered.
                if (!seMgr.IsLoaded (seData.audioClip.name)) {
                    seMgr.AddSoundData (seData);
                }
                seMgr.Play (seData.audioClip.name);
            } else {
                // A missing entry, including an empty array, is logged with this object's name
                // instead of throwing.
                Debug.logger.LogError ("Error", "not exist SE : " + this.name);
            }
        }
    }

}
