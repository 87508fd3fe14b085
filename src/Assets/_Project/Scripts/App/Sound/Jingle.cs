/*
 * A jingle is an SE with its own data type. It keeps SE's volume, mute and voice-allocation rules,
 * and its data property gives the data as JingleData.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.Sound {
    public class Jingle : SE {
        private readonly JingleData _data;

        public Jingle (JingleData data, System.Collections.Generic.List<AudioSource> audioSourceList, System.Collections.Generic.List<Sound> playingSoundList, System.Collections.Generic.List<Sound> pauseSoundList) : base (data, audioSourceList, playingSoundList, pauseSoundList) {
            this._data = data;
        }

        public JingleData data {
            get {
                return this._data;
            }
        }
    }
}
