/*
 * Describes one item type from master data and derives display and count values from it. The
 * integer kind field drives all behavior: cast to ITEM_KIND, it picks the asset bundle folder for
 * the icon, decides whether have_num reads a player stat, counts owned key rings or searches the
 * owned item list, and marks kinds 51 to 56 as key ring tickets. Nothing is cached, so the path
 * and have_num are rebuilt from App.core state on every read.
 */
using System;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using UniLinq;

namespace Jalriren.VO {
    [Serializable]
    public class ItemMasterVO {

        //--------------------------------------------------
        // Constants
        //--------------------------------------------------

        public enum ITEM_KIND {
            //　重複時系林
            KEYRING             = 1 ,
            //　クエストチケット
            SPEED_TICKET        = 2 ,
            //　パワー
            POWER               = 3 ,
            //　アクションポイント
            AP                  = 4 ,
            //　プレイヤー経験値
            PLAYER_EXP          = 5 ,
            //　マネー（ZENY）
            MONEY               = 6 ,
            //　武家装飾品 
            GARDEN_OBJECT       = 7,
            //다츠 영혼석
            SHIKIHIME_SOUL      = 11 ,
            //키링 영혼석
            KEYRING_SOUL        = 12 ,
            //단체 영혼석
            GUILD_SOUL          = 13 ,
            //대형 동전
            LARGE_GOLD_COIN      = 14 ,
            //소형 동전
            SMALL_GOLD_COIN      = 15 ,
            //요미 영혼석
            YOMI_SOUL = 16 ,

            KEY_RING_TICKET_1	= 51 ,
            KEY_RING_TICKET_2	= 52 ,
            KEY_RING_TICKET_3	= 53 ,
            KEY_RING_TICKET_4	= 54 ,
            KEY_RING_TICKET_5	= 55 ,
            KEY_RING_TICKET_6	= 56 ,

            KATAGAMI            = 120,
        }

        //--------------------------------------------------
        // Properties
        //--------------------------------------------------

        public int code;
        public string name;
        public int so;
        public int kind;
        public int kind_code;
        public int rarity;
        public string image_name;

        //--------------------------------------------------
        // Read-only Properties
        //--------------------------------------------------


        public string asset_bundle_icon_path {
            get {
                // A kind with no named enum value still casts without error and falls to the
                // default item icon folder; only kind 7 uses the garden folder.
                switch( (ITEM_KIND)kind ) {
                    case ITEM_KIND.GARDEN_OBJECT:
                        return AssetBundlePaths.garden_object_path + image_name ;
                    default:
                        return AssetBundlePaths.item_icon_path + image_name ;
                }
            }
        }

        public int have_num {
            get {
                if( kind == (int)ITEM_KIND.MONEY ) return App.core.playerVO.money;           // 소지금
                if( kind == (int)ITEM_KIND.POWER ) return App.core.playerVO.point;           // 파워
                if( kind == (int)ITEM_KIND.AP ) return App.core.playerVO.ap; // AP
                // Kind 1 counts owned key ring instances whose master's linked item master has
                // this code, so the result is a number of rings rather than a stored quantity.
                if( kind == (int)ITEM_KIND.KEYRING ) return App.core.playerVO.keyRings.Count( a => a.master.item_master.code == code );                // 중복시 류린 소지수
                else {
                    // Any other kind scans the owned item list for the first entry with this code,
                    // e.g. kind 14 with no matching entry gives 0.
                    var item = App.core.items.FirstOrDefault( vo => vo.item_code == code );
                    return ( item == null ) ? 0 : item.num;
                }
            }
        }

        public bool isKeyRingTicket {
            get {
                // Compares against the six ticket kinds one by one; kind 53 gives true, while 50
                // or 57 give false.
                if( kind == (int)ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_1 ||
                   kind == (int)ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_2 ||
                   kind == (int)ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_3 ||
                   kind == (int)ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_4 ||
                   kind == (int)ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_5 ||
                   kind == (int)ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_6 )
                    return true;

                return false;
            }
        }
    }
}
