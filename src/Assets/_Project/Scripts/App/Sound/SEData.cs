/*
 * Serialized settings for one sound effect. They hold a priority from 1 to 256, how many copies
 * may sound at once (1 to 4), and whether a copy already playing blocks new ones instead of being
 * cut off. SE reads these when it chooses an audio source.
 */
using UnityEngine;

namespace Jalriren.Sound {
    public class SEData : SoundData {
        [SerializeField, Range (1, 256)]
        private int _priority;
        [SerializeField, Range (1, 4)]
        private int _polyphony;
        [SerializeField]
        private bool _firstNotePriority;

        public int priority {
            get {
                return this._priority;
            }
        }

        public int polyphony {
            get {
                return this._polyphony;
            }
        }

        public bool firstNotePriority {
            get {
                return this._firstNotePriority;
            }
        }

        #region UnityMonoBehaviourのメソッド

        /// <summary>
        /// Editor defaults: full volume, no loop, middle priority 128, and one voice.
        /// </summary>
        protected void Reset () {
            _originalVolume = 1f;
            _loop = false;
            _loopStartSamplePoint = 0;
            _loopEndSamplePoint = 0;
            _priority = 128;
            _polyphony = 1;
            _firstNotePriority = false;
        }
        #endregion
    }
}
