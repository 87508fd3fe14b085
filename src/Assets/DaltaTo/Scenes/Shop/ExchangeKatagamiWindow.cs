/*
 * Lists the items to be exchanged and shows the sum of their counts. On confirmation it asks the
 * shop proxy to exchange souls, reloads the inventory, then closes and runs the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ExchangeKatagamiWindow : WindowBase
    {
        [SerializeField] private KatagamiListScrollView _katagamiListScrollView;
        [SerializeField] private Text _exchageKatagamiNum;

        private int _soulNum;
        private Action _callback;

        public void Initialize(List<ItemVO> itemVOs, Action callback)
        {
            _callback = callback;
            _katagamiListScrollView.Init(itemVOs);
            // The displayed number is the total count across all listed items, so counts 2, 3 and
            // 1 show 6.
            _soulNum = itemVOs.Sum(x => x.num);
            _exchageKatagamiNum.text = _soulNum.ToString();
        }

        public void OnClickExchangeButton()
        {
            App.proxy.shopProxy.ExchangeSouls(() =>
            {
                // The inventory is reloaded before the callback, so the caller sees the holdings
                // after the exchange.
                App.proxy.inventoryProxy.LoadInventory(() =>
                {
                    AnimationClose();
                    _callback();
                });
            });
        }

        public void OnClickCancelButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }
    }
}
