/*
 * Shows how many large and small coins the player holds and what they are worth in money, then
 * hands that total to a caller-supplied action when the exchange button is pressed. Initialize
 * must run first, because it computes the total and stores the action that OnClickExchangeButton
 * invokes. The window makes no server call itself and leaves the exchange to that action.
 */
using System;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ExchangeGoldWindow : WindowBase
    {
        [SerializeField] private ItemIcon _largeGoldIcon;
        [SerializeField] private ItemIcon _smallGoldIcon;
        [SerializeField] private ItemIcon _moneyIcon;
        [SerializeField] private Text _haveLargeGoldNum;
        [SerializeField] private Text _haveSmallGoldNum;
        [SerializeField] private Text _exchangeGoldNum;

        private Action<int> _changeGold;
        private int _exchageMoneyNum;

        public void Initialize(ItemMasterVO largeCoinMaster, ItemMasterVO smallCoinMaster, Action<int> change)
        {
            // A coin type the player holds none of has its icon hidden rather than showing a zero
            // count.
            if (largeCoinMaster.have_num > 0)
            {
                _largeGoldIcon.SetItemIcon(largeCoinMaster);
                _haveLargeGoldNum.text = largeCoinMaster.have_num.ToString();
            }
            else
            {
                _largeGoldIcon.gameObject.SetActive(false);
            }

            if (smallCoinMaster.have_num > 0)
            {
                _smallGoldIcon.SetItemIcon(smallCoinMaster);
                _haveSmallGoldNum.text = smallCoinMaster.have_num.ToString();
            }
            else
            {
                _smallGoldIcon.gameObject.SetActive(false);
            }

            _haveSmallGoldNum.text = smallCoinMaster.have_num.ToString();

            var moneyMaster = App.core.itemMasters.FirstOrDefault(a => a.Value.kind == (int) ItemMasterVO.ITEM_KIND.MONEY).Value;
            _moneyIcon.SetItemIcon(moneyMaster);

            // Each coin's kind_code serves as its per-coin money value. For example, 3 large coins
            // with kind_code 100 and 5 small coins with kind_code 10 give 300 + 50 = 350.
            var largeCoinMoneyNum = largeCoinMaster.have_num * largeCoinMaster.kind_code;
            var smallCoinMoneyNum = smallCoinMaster.have_num * smallCoinMaster.kind_code;

            _exchageMoneyNum = largeCoinMoneyNum + smallCoinMoneyNum;
            _exchangeGoldNum.text = _exchageMoneyNum.ToString();

            _changeGold = change;
        }

        public void OnClickExchangeButton()
        {
            // The total was fixed in Initialize, so coins gained or spent while the window is open
            // are not counted.
            _changeGold(_exchageMoneyNum);
            AnimationClose();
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
