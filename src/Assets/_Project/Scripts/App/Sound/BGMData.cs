/*
 * Sound data for music that always reports looping.
 */
using UnityEngine;

namespace Jalriren.Sound {
    public class BGMData : SoundData {
        public override bool loop {
            get {
                return true;
            }
        }

        /// <summary>
        /// The editor calls Reset, which also sets the serialized loop flag.
        /// </summary>
        private void Reset () {
            _loop = true;
        }
    }
}
