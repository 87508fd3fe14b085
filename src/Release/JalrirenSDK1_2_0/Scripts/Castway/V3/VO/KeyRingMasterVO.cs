/*
 * Describes one key ring type from master data and derives its linked item master, its asset
 * bundle paths and a label for who may equip it. The item master is found by matching kind_code to
 * this code among item masters of kind 1, and both asset paths append that item master's image
 * name. The equip label is built once and cached: the sell-only and material-only codes are
 * checked first, then a set required_shikihime_code, then the tribe or attribute kind. The
 * required_* fields default to -1, meaning no restriction.
 */
using System;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using UniLinq;

namespace Jalriren.VO {

    [Serializable]
    public class KeyRingMasterVO {

        //--------------------------------------------------
        // Constants
        //--------------------------------------------------

        public static int MATERIAL_ONLY_REQUIRED_CODE = 999;
        public static int SELL_ONLY_REQUIRED_CODE = 1000;
        /// <summary>
        /// Equals ITEM_KIND.KEYRING in ItemMasterVO and selects which item masters can be linked to
        /// a key ring.
        /// </summary>
        public static int KEYRING_KIND = 1;

        //--------------------------------------------------
        // Fields
        //--------------------------------------------------

        public int code;
        public string name;
        public int rarity;
        public int first_passive_ability_code;
        public int second_passive_ability_code;
        public int selling_item_code;
        public int selling_item_num;
        public int max_level;

        public int required_shikihime_code = -1;
        public int required_tribe_kind = -1;
        public int required_attribute_kind = -1;

        private ItemMasterVO _item_master;
        private string _equipmentRequired;

        //--------------------------------------------------
        // Read-only Properties
        //--------------------------------------------------

        public string asset_bundle_keyring_path {
            get {
                // Both paths dereference item_master, so they throw a NullReferenceException when
                // no item master matches this code.
                return AssetBundlePaths.keyring_path + item_master.image_name;
            }
        }

        public string asset_bundle_keyring_icon_path {
            get {
                return AssetBundlePaths.keyring_icon_path + item_master.image_name;
            }
        }

        public ItemMasterVO item_master {
            get {
                if( _item_master == null ) {
                    // When no entry matches, FirstOrDefault yields a default pair whose Value is
                    // null, so the field stays null and the search repeats on the next read.
                    _item_master = App.core.itemMasters.FirstOrDefault( a => a.Value.kind_code == code && a.Value.kind == KEYRING_KIND ).Value;           // key_ring_code は item_master.kind_code にあります
                }

                return _item_master;
            }
        }

        public string equipmentRequired {
            get {
                // Because the label is cached on first read, later changes to the required_*
                // fields are not reflected.
                if( _equipmentRequired != null ) return _equipmentRequired;

                // Setting an empty string first marks the label as computed, so it is returned
                // from cache even when no label is found below.
                _equipmentRequired = string.Empty;

                // These two codes are checked before the general code so they give the
                // not-equippable label instead of a master lookup.
                if( required_shikihime_code == KeyRingMasterVO.MATERIAL_ONLY_REQUIRED_CODE ||
                    required_shikihime_code == KeyRingMasterVO.SELL_ONLY_REQUIRED_CODE ) {

                    _equipmentRequired = "装備不可";
                    return _equipmentRequired;
                }

                // A set required_shikihime_code takes priority over tribe and attribute kinds; if
                // its master is null, the cached label stays empty.
                if( required_shikihime_code != -1 ) {
                    var master = App.core.shikihimeMasters[ required_shikihime_code ];
                    if( master != null ) {
                        _equipmentRequired = string.Format( "{0}のみ", master.name );
                    }
                    return _equipmentRequired;
                }

                // Tribe kind is used when set, otherwise attribute kind; e.g. tribe -1 with
                // attribute 11 selects case 11, and both at -1 selects case -1.
                switch( ( required_tribe_kind == -1 ) ? required_attribute_kind : required_tribe_kind ) {
                    case 1:     // うちかた・刀
                        _equipmentRequired = "刀系のみ";
                        break;

                    case 2:     // うちかた・槍
                        _equipmentRequired = "槍系のみ";
                        break;

                    case 3:     // うちかた・斧
                        _equipmentRequired = "斧系のみ";
                        break;

                    case 4:     // うちかた・弓
                        _equipmentRequired = "弓系のみ";
                        break;

                    case 5:     // まじかた
                        _equipmentRequired = "術系のみ";
                        break;

                    case 6:     // えんかた
                        _equipmentRequired = "回復系のみ";
                        break;

                    case 0:     // 無属性
                        _equipmentRequired = "無属性のみ";
                        break;

                    case 10:    // 火属性
                        _equipmentRequired = "火属性のみ";
                        break;

                    case 11:    // 水属性
                        _equipmentRequired = "水属性のみ";
                        break;

                    case 12:    // 風属性
                        _equipmentRequired = "風属性のみ";
                        break;

                    case 20:    // 光属性
                        _equipmentRequired = "光属性のみ";
                        break;

                    case 21:    // 闇属性
                        _equipmentRequired = "闇属性のみ";
                        break;

                    case -1:    // なし
                        _equipmentRequired = "なし";
                        break;

                    // Any other value, such as 7, caches the literal ERROR label.
                    default:
                        _equipmentRequired = "ERROR";
                        break;
                }

                return _equipmentRequired;
            }
        }

    }
}
