/*
 * Holds one owned key ring instance with its level, placement, stat values and passive ability
 * codes, and resolves its master record by key_ring_code.
 */
using System.Collections.Generic;
using Jalriren.Core;

namespace Jalriren.VO {
    
    public class KeyRingVO {
        public int id;
        public int key_ring_code;
        public int level;
        public int unit_id;
        public int position;
        public int power;
        public int physical_offence;        // うちかた傷
        public int physical_defence;        // うちかた守
        public int magical_offence;         // まじかた傷
        public int magical_defence;         // まじかた守
        public int hp;                      // ナンカいし
        public int mp;                      // カズカい
        public int mind;                    // ココロ
        public int agility;                 // ミスバイ
        public int required_quantity;
        public int double_ratio;            // 여신의 오라 확률

        public List<int> passiveAbilityCodes;

        public KeyRingMasterVO master {
            get {
                // Not cached: each read indexes keyRingMasterDic again, and ItemMasterVO.have_num
                // triggers one such read per owned key ring.
                return App.core.keyRingMasterDic[ key_ring_code ];
            }
        }
    }
}
