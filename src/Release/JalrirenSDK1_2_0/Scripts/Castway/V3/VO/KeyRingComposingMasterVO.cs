/*
 * Holds one weighted pairing of a key ring code with a passive ability code.
 */
using System;
using Jalriren.Core;

namespace Jalriren.VO {
    [Serializable]
    public class KeyRingComposingMasterVO {
        public int key_ring_code;
        public int passive_ability_code;
        public int weight;
    }
}
