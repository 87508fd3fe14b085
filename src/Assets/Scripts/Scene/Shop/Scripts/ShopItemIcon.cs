/*
 * Shows the icon for one shop item by switching on the item master's kind and turning on one of
 * four child icon components. A quantity label is shown when the quantity is above 1. If the item
 * code is missing from itemMasters, the method does nothing and every child stays as it is in the
 * prefab.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;
using Scenes.Shared;

///<summary>
///ショップ画面で表示するアイテムのアイコン
///</summary>
namespace Scenes.Shop{
    public class ShopItemIcon : MonoBehaviour {
        // NOTE: 庭アイコン
        [SerializeField]
        private GardenObjectIcon _gardenObjectIcon;
        // NOTE: アイテムアイコン
        [SerializeField]
        private ItemIcon _itemIcon;
        // NOTE: 式神片アイコン
        [SerializeField]
        private KatagamiIcon _katagamiIcon;
        // NOTE: 鍵輪アイコン
        [SerializeField]
        private KeyRingIcon _keyRingIcon;
        // NOTE: 個数表示
        [SerializeField]
        private Text _quantityText;
        
        /// <summary>
        /// アイテム情報からアイコンを初期表示する
        /// </summary>
        /// <param name="shopItemVO">Shop item VO.</param>
        public void Initialize(ShopItemVO shopItemVO) {
            if (App.core.itemMasters.Keys.Contains(shopItemVO.item_code)){
                ItemMasterVO itemMaster = App.core.itemMasters[shopItemVO.item_code];
                // ADDED: 個数表示テキストのセット
                if (_quantityText != null && shopItemVO.quantity > 1){
                    _quantityText.gameObject.SetActive(true);
                    _quantityText.text = "×" + shopItemVO.quantity;
                }else if (_quantityText != null){
                    _quantityText.gameObject.SetActive(false);
                }
                // Only the chosen icon is turned on and none are turned off, so the prefab must
                // start with all four inactive for just one to show.
                switch (itemMaster.kind) {
                    // NOTE: 鍵輪
                    case 1:
                        _keyRingIcon.gameObject.SetActive (true);
                        // Key ring icons are looked up in keyRingMasterDic by the master's
                        // kind_code, which must exist there.
                        _keyRingIcon.Initialize (App.core.keyRingMasterDic [itemMaster.kind_code]);
                        break;
                    // NOTE: 式神片
                    case 120:
                        _katagamiIcon.gameObject.SetActive (true);
                        _katagamiIcon.Initialize (itemMaster);
                        break;
                    // NOTE: 庭
                    case 7:
                        _gardenObjectIcon.gameObject.SetActive (true);
                        _gardenObjectIcon.Initialize (itemMaster);
                        break;
                    // NOTE: その他アイテム
                    default:
                        _itemIcon.gameObject.SetActive (true);
                        _itemIcon.SetItemIcon(itemMaster);
                        break;
                }
            }
        }
    }
}
