/*
 * Drives the shop screen. Initialize wires the cabinet and the entrances together with callbacks,
 * shows the currency count and refresh time, and brings in the NPC with code 3 with a voice line.
 * Refresh reloads the current category from shopProxy, rebuilds the entrances, caches the result
 * and redraws the cabinet. The two exchange windows and the entrances reach back into this class
 * through Refresh and CheckExchange. The help window sums held currency per shop.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;

///<summary>
///ショップ画面
///</summary>
namespace Scenes.Shop {
    public class ShopModule : MonoBehaviour {
        // NOTE: ショップリール表示UIのスクリプト
        [SerializeField]
        private ShopCabinet _shopCabinet;
        // NOTE: ショップの入り口のスクリプト
        [SerializeField]
        private ShopEntrances _shopEntrances;
        // NOTE: ショップのヘルプウィンドウ
        [SerializeField]
        private GameObject _shopHelpWindowPrefab;
        // NOTE: 遠坂のセリフ
        [SerializeField]
        private Text _serif;
        [SerializeField]
        private GameObject _serifFrameGO;
        // NOTE: メイン画面に出てくる実装キャラが入るところ
        [SerializeField]
        private CutInOut _faceSceneCutInOut;
        // NOTE: 両替ウィンドウのプレハブ
        [SerializeField]
        private GameObject _exchangeGoldWindow;
        [SerializeField]
        private GameObject _exchangeKatagamiWindow;

        // NOTE: 現在ショップ画面で表示中の実装キャラのデータ
        NpcMasterVO _pickedNpc = null;

        
        
        /// <summary>
        /// The NPC is picked before the cabinet callback and CutinNpcFaceIcon can use it. The
        /// entrances receive cabinet methods as callbacks, and CheckExchange is passed so that
        /// entering a category can trigger an exchange.
        /// </summary>
        public void Initialize(ShopCategoryMasterVO category, ShopMasterVO currentShopMaster) {
            // NOTE: 立ち絵用の実装キャラデータの取得（遠坂のみ切り替わらない。すべてのショップで遠坂を表示するため）
            _pickedNpc = App.core.npcMasterDic [3];
            // NOTE: ガチャボタンの初期化
            _shopCabinet.Initialize(this.Refresh, () => PlayVoice(103));
            // NOTE: カテゴリ切り替えボタンの初期化
            _shopEntrances.Initialize(category.code, _shopCabinet.SetCurrencyItemNumText, _shopCabinet.ViewShopItems, CheckExchange);
            // NOTE: ショップの入り口を生成
            _shopEntrances.OpenShopInfo(category);
            // NOTE: ショップで表示する石とアイテム（フォウくん）の数
            _shopCabinet.SetCurrencyItemNumText(App.core.itemMasters[category.currency_item_code].have_num);
            
            _shopCabinet.SetRefreshTime(currentShopMaster);

            // NOTE: 遠坂の立ち絵を読み込む
            CutinNpcFaceIcon();
            _shopEntrances.CreateShopEntrance(_shopCabinet.SetRefreshTime);
        }


        /// <summary>
        /// Called by the entrances with a category code: 201 offers the coin exchange and 991 the
        /// soul exchange, and any other code does nothing.
        /// </summary>
        public void CheckExchange (int code)
        {
            switch (code) {
                // NOTE: 遠坂の両替
                case 201:
                    // The first items of kind 14 and kind 15 are taken as the large and small
                    // coin; master data must contain both, because have_num is read without a null
                    // check.
                    ItemMasterVO largeCoin = App.core.itemMasters.FirstOrDefault(a => a.Value.kind == 14).Value;
                    ItemMasterVO smallCoin = App.core.itemMasters.FirstOrDefault (a => a.Value.kind == 15).Value;
                    // The exchange window opens only when at least one coin is held, e.g. 0 large
                    // and 3 small.
                    if (largeCoin.have_num > 0 || smallCoin.have_num > 0)
                        OpenExchangeGoldWindow (largeCoin, smallCoin, () => {
                            Refresh ();
                        });
                    break;
                // NOTE: でえたんの両替
                case 991:
                    CheckExchangeSoul ();
                    break;
                // NOTE: それ以外のカテゴリ（交換カテゴリ以外でここに分岐が来るならDBの設定が間違ってると思う）
                default:

                    break;
            }
        }

        // NOTE: 遠坂さんの立ち絵を表示する
        private void CutinNpcFaceIcon()
        {
            _serifFrameGO.SetActive(true);
            (_faceSceneCutInOut.transform as RectTransform).anchoredPosition = new Vector2(600, -190);
            // NOTE: 立ち絵とセリフを読み込む
            int voiceKindEnum = 101;
            int npcCode = _pickedNpc.code;
            // The first callback plays voice kind 101 and puts the NPC prefab under the cut-in;
            // the second puts the returned message into the dialogue text.
            VoiceMasterVO.LoadVoiceAndNpcGameObject (voiceKindEnum, 0, npcCode, 1,(voice, npcPrefab) => {
                // NOTE: 音声を再生する
                SoundManager.Instance.PlayVoice (voice.voice_path);
                // NOTE: 遠坂さんの立ち絵を表示する
                GameObject face = GameObject.Instantiate (npcPrefab);
                face.transform.SetParent (_faceSceneCutInOut.transform, false);
                _faceSceneCutInOut.StartFadeIn (0.4f, new Vector2 (368, -190));
            },( message) => {
                _serif.text = message;
            });
        }

        // NOTE: ショップ商品一覧の更新
        public void Refresh()
        {
            // The category code is read before the asynchronous load, so the result is cached
            // under the category that was current when Refresh began.
            _shopEntrances.ClearCache();
            int categoryCode = _shopEntrances.currentCategoryCode;
            App.proxy.shopProxy.Load(categoryCode, shopItemVOs => {
                _shopEntrances.CreateShopEntrance(_shopCabinet.SetRefreshTime);
                _shopEntrances.AddCache(categoryCode, shopItemVOs);
                ShopCategoryMasterVO category = ShopCategoryMasterVO.FindByCode(categoryCode);
                _shopCabinet.ViewShopItems(shopItemVOs, category);
            });
        }
        
        public void OpenExchangeGoldWindow (ItemMasterVO largeCoin, ItemMasterVO smallCoin, Action callback) {
            var window = GameObject.Instantiate (_exchangeGoldWindow).GetComponent<ExchangeGoldWindow> ();
            // When the server confirms the exchange, local counts of held coins are set to zero
            // and the amount given by the window is added to money before callback (Refresh) runs;
            // items are only looked up for coins with a non-zero count.
            window.Initialize (largeCoin, smallCoin, (money) => {
                App.proxy.shopProxy.ExchangeGoldCoins (() => {
                    if(smallCoin.have_num != 0)
                        App.core.items.Find(x => x.item_code == smallCoin.code).num = 0;
                    if(largeCoin.have_num != 0)
                        App.core.items.Find(x => x.item_code == largeCoin.code).num = 0;
                    App.core.playerVO.money += money;
                    callback ();
                });
            });
            WindowManager.OpenWithModal (window);
        }

        /// <summary>
        /// For every unit of rarity 5, adds the first kind-120 item whose kind_code matches that
        /// unit's shikihime_code. Two such units with the same code add the same item twice. The
        /// window opens only if something was found.
        /// </summary>
        void CheckExchangeSoul ()
        {
            List<ItemVO> surplusKatagamiList = new List<ItemVO> ();
            foreach (var unitVO in App.core.unitVOs) {
                if (unitVO.rarity == 5) {
                    ItemVO itemVO = App.core.items.Find (x => x.master.kind == 120 && x.master.kind_code == unitVO.shikihime_code);
                    if (itemVO != null)
                        surplusKatagamiList.Add (itemVO);
                }
            }
            if (surplusKatagamiList.Count != 0)
                OpenExchangeSoulWindow (surplusKatagamiList);
        }
        
        public void OpenExchangeSoulWindow (List<ItemVO> surplusKatagamiList) {
            var window = GameObject.Instantiate (_exchangeKatagamiWindow).GetComponent<ExchangeKatagamiWindow> ();
            // This window is opened as a modal before Initialize gives it the list and the Refresh
            // callback.
            WindowManager.OpenWithModal (window);
            window.Initialize (surplusKatagamiList, () => {
                Refresh ();
            });
        }

        /// <summary>
        /// 立ち絵ボイスを再生する
        /// </summary>
        private void PlayVoice(int voiceKindEnum){
            int voiceKindShop = voiceKindEnum;
            int npcCode = _pickedNpc.code;

            // NOTE: 再生開始
            VoiceMasterVO.LoadVoice (voiceKindShop, 0, npcCode,  voice => {
                // NOTE: 音声を再生する
                SoundManager.Instance.PlayVoice (voice.voice_path);
                // NOTE: 喋ったら文字も出す
                _serif.text = voice.message;
            });
        }

        public void OnClickShopHelp () {
            var window = GameObject.Instantiate (_shopHelpWindowPrefab).GetComponent<ShopHelpWindow> ();

            // Shops are ordered by position so the counts line up with the help window's shop
            // order. Counts are summed per shop across categories, so a currency worth 5 used by
            // two categories adds 10.
            var shopMasterVOs = App.core.shopMasterDic.Values.OrderBy (a => a.position).ToList();
            var currencyItemCountList = new List<int>();
            foreach(var shopMasterVO in shopMasterVOs){
                // NOTE: ショップのAのItemAと、ショップのBのItemA同じかもしれないので足して持っとく
                int count = 0;
                foreach(var shopCategory in shopMasterVO.categories){
                    count += shopCategory.currencyItemMaster.have_num;
                }
                currencyItemCountList.Add(count);
            }
            window.Initialize(currencyItemCountList);

            WindowManager.OpenWithModal (window);
        }
        
        /// <summary>
        /// Only the entrances hold state to release here.
        /// </summary>
        public void Dispose() {
            _shopEntrances.Dispose();
        }
    }
}
