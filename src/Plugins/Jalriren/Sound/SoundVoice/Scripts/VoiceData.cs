/*
 * Voice settings on top of SoundData: Unity source priority, where a lower number wins, a cap on
 * copies sounding together, and whether the first copy wins at that cap.
 */
using UnityEngine;

namespace Jalriren.Sound {
    public class VoiceData : SoundData {
        [SerializeField, Range(1, 256)]
        private int _priority;
        public int priority { get { return _priority; } }

        [SerializeField, Range(1, 4)]
        private int _polyphony;
        public int polyphony { get { return _polyphony; } }

        [SerializeField]
        private bool _firstNotePriority = false;
        public bool firstNotePriority { get { return _firstNotePriority; } }

        /// <summary>
        /// Unity calls Reset when the component is added or reset, which gives priority 128 and one
        /// copy at a time.
        /// </summary>
        protected void Reset() {
            _originalVolume = 1.0f;
            _loop = false;
            _loopStartSamplePoint = 0;
            _loopEndSamplePoint = 0;

            _priority = 128;
            _polyphony = 1;
            _firstNotePriority = false;
        }
    }
}
