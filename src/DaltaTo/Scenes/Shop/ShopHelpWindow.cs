/*
 * Help window that describes the shop currencies and links to the places where they are earned.
 * Initialize locks the tower buttons below player rank 10. When it is given at least one count per
 * shop master, it also loads the three soul icons asynchronously and writes the counts into the
 * text fields in list order. Each navigation handler first closes this window and then loads a
 * scene or opens another window.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ShopHelpWindow : WindowBase
    {
        [SerializeField] private RawImage _keyRingPointNumImage;
        [SerializeField] private RawImage _yomiPointNumImage;
        [SerializeField] private RawImage _shikihimePointNumImage;
        [SerializeField] private List<Text> _currencyItemsNumText;
        [SerializeField] private GameObject _paymentShopWindowPrefab;
        [SerializeField] private List<Button> _towerGoButtons;

        public void Initialize(List<int> currencyItemsNum)
        {
            // Below rank 10 the tower buttons are disabled and each one's "SubButton" object is
            // activated. OnClickSubTowerButton then explains the rank requirement.
            if (App.core.playerVO.rank < 10)
            {
                foreach (var button in _towerGoButtons)
                {
                    button.interactable = false;
                    button.FindDeep("SubButton", true).SetActive(true);
                }
            }

            // When there are fewer counts than shop masters, the icons and counts are left
            // untouched.
            if (currencyItemsNum.Count >= App.core.shopMasterDic.Count)
            {
                // FirstOrDefault returns null when no item master has this kind, and that icon is
                // then skipped.
                var keyRingPointNum = App.core.itemMasters.Values.FirstOrDefault(a => a.kind == (int) ItemMasterVO.ITEM_KIND.KEYRING_SOUL);
                if (keyRingPointNum != null)
                {
                    // The texture is assigned whenever loading completes, which may be after
                    // Initialize has returned.
                    SceneLoader.Instance.LoadAssetBundleAsync(keyRingPointNum.asset_bundle_icon_path,
                        texture => { _keyRingPointNumImage.texture = (Texture) texture; });
                }

                var yomiPointNum = App.core.itemMasters.Values.FirstOrDefault(a => a.kind == (int) ItemMasterVO.ITEM_KIND.YOMI_SOUL);
                if (yomiPointNum != null)
                {
                    SceneLoader.Instance.LoadAssetBundleAsync(yomiPointNum.asset_bundle_icon_path,
                        texture => { _yomiPointNumImage.texture = (Texture) texture; });
                }

                var shikihimePointNum = App.core.itemMasters.Values.FirstOrDefault(a => a.kind == (int) ItemMasterVO.ITEM_KIND.SHIKIHIME_SOUL);
                if (shikihimePointNum != null)
                {
                    SceneLoader.Instance.LoadAssetBundleAsync(shikihimePointNum.asset_bundle_icon_path,
                        texture => { _shikihimePointNumImage.texture = (Texture) texture; });
                }

                // Counts are matched to text fields by index, so currencyItemsNum needs at least
                // as many entries as _currencyItemsNumText. For example, three text fields read
                // indices 0, 1 and 2.
                for (var i = 0; i < _currencyItemsNumText.Count; ++i)
                {
                    _currencyItemsNumText[i].text = currencyItemsNum[i].ToString();
                }
            }
        }

        public void OnClickGoWolrdMap()
        {
            // Closing first starts this window's close animation before the scene change begins.
            OnClickCloseButton();
            WorldMapSceneController.Load();
        }

        public void OnClickGoPaymentShop()
        {
            OnClickCloseButton();
            var window = Instantiate(_paymentShopWindowPrefab).GetComponent<Scenes.Shared.PaymentShopAgeWindow>();
            WindowManager.OpenWithModal(window);
        }

        public void OnClickGoGacha()
        {
            OnClickCloseButton();
            GachaMenuSceneController.Load();
        }
        
        public void OnClickGoProduce()
        {
            OnClickCloseButton();
            ProduceMenuSceneController.Load();
        }

        public void OnClickGoTower()
        {
            OnClickCloseButton();
            TowerMapSceneController.Load();
        }

        public void OnClickGoTodayRaidBattle()
        {
            OnClickCloseButton();
            var mainOverlay = SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>();
            // The raid screens open in the main overlay rather than through a scene load, showing
            // either today's boss list or the normal boss list.
            mainOverlay.OpenRaidMenuScreen(global::Scenes.Matching.RaidMenuScreen.Menu.TODAY_BOSS_LIST);
        }

        public void OnClickGoNormalRaidBattle()
        {
            OnClickCloseButton();
            var mainOverlay = SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>();
            mainOverlay.OpenRaidMenuScreen(global::Scenes.Matching.RaidMenuScreen.Menu.NORMAL_BOSS_LIST);
        }

        public void OnClickSubTowerButton()
        {
            // Shows a confirmation that this feature unlocks at player rank 10, the same threshold
            // Initialize checks.
            var window = ConfirmWindow.Build("確認", "プレイヤーランク" + 10 + "で解放されます。");

            WindowManager.OpenWithModal(window);
        }

        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            // Destroying the object after the base cleanup removes the instantiated window
            // completely.
            base.Dispose();
            Destroy(gameObject);
        }
    }
}
