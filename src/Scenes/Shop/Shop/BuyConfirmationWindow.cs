/*
 * Confirmation dialog for a shop purchase. Initialize fills icons, names, owned count, price and
 * owned currency from the master data in App.core, and stores the buy action. For items of kind
 * 999 it also lists, as face icons, each owned unit whose next enhancement stage requires this
 * item. Buy runs the stored action and then closes with animation, and cancel only closes.
 * Dispose, reached when the close finishes, clears the base callbacks and destroys the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UniLinq;
using Scenes.Shared;

namespace Scenes.Shop
{
    public class BuyConfirmationWindow : WindowBase
    {
        [SerializeField]
        ShopItemIcon _buyItemIcon;

        [SerializeField]
        ItemIcon _currencyNeedIcon;

        [SerializeField]
        ItemIcon _currencyHaveIcon;

        [SerializeField]
		Text _itemTitleName;

        [SerializeField]
		Text _itemTextName;

        [SerializeField]
		Text _haveItemNum;

        [SerializeField]
		Text _needCurrencyNum;

        [SerializeField]
		Text _haveCurrencyNum;

        [SerializeField]
        GameObject _nonContentText;

		[SerializeField]
        GameObject _unitFrameGO;

		[SerializeField]
        Transform _unitListParent;

        [SerializeField]
        GameObject _unitFaceIconPrefab;

        /// <summary>
        /// Set by Initialize and run by OnClickBuyButton, so Initialize must come first.
        /// </summary>
        Action _buyItem;

        public void Initialize(ItemMasterVO currencyItemMasterVO, ShopItemVO shopItemVO, Action buy)
        {
            var itemMasters = App.core.itemMasters;
            var itemMasterVO = itemMasters[shopItemVO.item_code];
            _buyItemIcon.Initialize(shopItemVO);
			_haveItemNum.text = itemMasterVO.have_num.ToString();
			_itemTitleName.text = itemMasterVO.name;
            _itemTextName.text = itemMasterVO.name;
            // A quantity of 3 shows the name followed by ×3, and a quantity of 1 shows the bare
            // name.
            if (shopItemVO.quantity > 1)
            {
                _itemTextName.text += "×" + shopItemVO.quantity.ToString();
            }

            _currencyNeedIcon.SetItemIcon(currencyItemMasterVO);
            _currencyHaveIcon.SetItemIcon(currencyItemMasterVO);
            // The #,0 format groups thousands and always shows at least one digit: 12345 becomes
            // 12,345 and 0 becomes 0. The separator depends on the current culture.
            _needCurrencyNum.text = string.Format("{0:#,0}", shopItemVO.price);
            _haveCurrencyNum.text = string.Format("{0:#,0}", currencyItemMasterVO.have_num);

            _buyItem = buy;

            //キャラ強化チケットの時のみ、以下の表示
            if (itemMasterVO.kind == 999)
            {
                //所持キャラのなかに、強化レベルが途中まで行っていて、まだアイテムが必要なキャラがいたら表示する
                //unitVOリストをループする
                foreach (var unitVO in App.core.unitVOs)
                {
                    //表示する強化ステージが存在するかチェックする
                    //ShikihimeCodeをインデックスに、EnhancementMasterVOを取得する
                    var myEnhacementMasterVOs = App.core.enhancementMasterDic.Values.Where(a => a.shikihime_code == unitVO.shikihime_code).ToList();

                    //現在の強化レベルを取得する
                    var currentEnhancementStage = myEnhacementMasterVOs.FirstOrDefault(vo => vo.code == unitVO.enhancement_code);
                    var currentEnhanceLevel = currentEnhancementStage.level;

                    //そもそも、次の強化ステージが存在しないかもしれない
                    var isEnhanceStageExists = myEnhacementMasterVOs.Exists(vo => vo.level > currentEnhanceLevel);
                    // enhanceCount opens the level window below to one step when a higher stage
                    // exists and closes it when none does.
                    var enhanceCount = isEnhanceStageExists ? 1 : 0;
                    //現在の強化レベルの1つ上の強化ステージを取得し、それに必要なアイテムを確認する
                    var enhanceStagesCanShow = myEnhacementMasterVOs.Where(vo => 
                                                                            vo.level > currentEnhanceLevel && 
                                                                            !(vo.level > currentEnhanceLevel + enhanceCount)).ToList();
                    // enhanceStagesCanShow keeps only stages above the current level and at most
                    // enhanceCount above it. At level 3 with stages up to 5, only level 4 is kept.
                    // At level 5 nothing is kept, so this flag stays false.
                    var isEnhanceRequireItem = false;
                    foreach (var vo in enhanceStagesCanShow)
                    {
                        foreach (var item in vo.requireItemVOs)
                        {
                            if (item.itemVO.item_code == itemMasterVO.code)
                            {
                                isEnhanceRequireItem = true;
                                // The break leaves only the inner loop; the check below ends the
                                // outer loop too.
                                break;
                            }
                        }
                        if (isEnhanceRequireItem)
                        {
                            break;
                        }
                    }
                    //強化レベルが足りなくて、必要なアイテムがこれだったら、リストに表示する
                    if (isEnhanceRequireItem)
                    {
                        var instantiateObj = UnityEngine.Object.Instantiate(_unitFaceIconPrefab);
                        var icon = instantiateObj.GetComponent<UnitFaceIcon>();
                        icon.Initialize(unitVO, 0);
                        icon.transform.SetParent(_unitListParent, false);
                    }
                }

                // This counts every child of the list parent, so the empty-state text appears only
                // when no icon was added and the parent had no other children.
                if (_unitListParent.childCount == 0)
                {
                    _nonContentText.SetActive(true);
                }
                _unitFrameGO.SetActive(true);
            }
        }

        public void OnClickBuyButton()
        {
            // The purchase runs first, then the animated close, whose completion calls Dispose.
            _buyItem();
            AnimationClose();
        }

        public void OnClickCancelButton()
        {
            AnimationClose();    
        }

        /// <summary>
        /// Destroying the object makes each window single-use, so a new one must be instantiated
        /// for the next purchase.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }

    }
}
