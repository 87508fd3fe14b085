/*
 * Lets the player spend several speed tickets on an area at once. Initialize reads the held count
 * from the kind-2 item master, picks a starting count from SpeedTicketCanUseMaxNum capped at 10,
 * and sets the buttons. Plus and minus change the count with wrap-around, and each change
 * re-checks whether the use button is enabled; when it is not, a second button explains why or
 * opens the AP purchase window. Confirming sends the request, shows the summed rewards, lowers the
 * local item count and recomputes the default count.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Scenes.WorldMap {
    public class SpeedTicketModule : MonoBehaviour {
        /// <summary>
        /// Default count offered after Initialize or after a use, when more is allowed.
        /// </summary>
        private int _fristUseSpeedTicketNum = 10;
        /// <summary>
        /// Upper bound on tickets spent in one use.
        /// </summary>
        private int _canUseMaxSpeedTicketNum = 50;
        [SerializeField]
        private Text _speedTicketNum;
        [SerializeField]
        private Text _useSpeedTicketNum;
        [SerializeField]
        private Button _speedTicketUseButton;
        [SerializeField]
        private GameObject _speedTicketUseInfoWindowPrefab;
        [SerializeField]
        private GameObject _ticketRewardWindowPrefab;
        [SerializeField]
        private Button _speedTicketCantUseButton;
        [SerializeField]
        private GameObject _buyApWindowPrefab;
        private int _useTicketNum;
        private int _haveTicketNum;
        private AreaMasterVO _areaMasterVO;
        private RegionMasterVO _regionMasterVO;
        /// <summary>
        /// Stored by CanUseSpeedTicket, so every RefreshUseButton call replaces it.
        /// </summary>
        private List<int> _currentPartyIndexes;
        private Action _useSpeedTicketCallBack;
        private bool _isActive = false;

        public bool isActive {
            get {
                return this._isActive;
            }
        }

        public void Initialize(AreaMasterVO areaMasterVO, RegionMasterVO regionMasterVO, List<int> partyIndexes, Action useSpeedTicketCallBack) {
            this._areaMasterVO = areaMasterVO;
            this._regionMasterVO = regionMasterVO;
            this._isActive = true;
            KeyValuePair<int, ItemMasterVO> keyValuePair = Enumerable.FirstOrDefault<KeyValuePair<int, ItemMasterVO>>(App.core.itemMasters, (vo => vo.Value.kind == 2));
            this._haveTicketNum = keyValuePair.Value.have_num;
            this._speedTicketNum.text = this._haveTicketNum.ToString();
            // Starts from the largest allowed count but no more than 10: 30 usable tickets give
            // 10, 4 give 4.
            this._useTicketNum = this.SpeedTicketCanUseMaxNum();
            if (this._useTicketNum > this._fristUseSpeedTicketNum)
                this._useTicketNum = this._fristUseSpeedTicketNum;
            this._useSpeedTicketNum.text = this._useTicketNum.ToString();
            this._useSpeedTicketCallBack = useSpeedTicketCallBack;
            this.RefreshUseButton(partyIndexes);
        }

        private bool CanUseSpeedTicket(List<int> partyIndexes) {
            this._currentPartyIndexes = partyIndexes;
            // Every condition must hold: at least one party, AP for every use, enough entries
            // left, a positive count, and no more than the held tickets.
            return this.HasSufficentPartyNum() && this.HasSufficientAP(this._useTicketNum) && (this.HasSufficientCharQuestNum(this._useTicketNum) && this._useTicketNum > 0) && this._useTicketNum <= this._haveTicketNum;
        }

        private bool HasSufficientAP(int times = 1) {
            // AP must cover every use: required_ap 10 with 5 tickets needs 50 AP.
            return App.core.playerVO.ap >= this._areaMasterVO.required_ap * times;
        }

        private bool HasSufficientCharQuestNum(int times = 1) {
            // A region missing from charRegions sets no limit; otherwise its enterable_count must
            // be at least times.
            if (Enumerable.FirstOrDefault<RegionVO>(Enumerable.Where<RegionVO>(App.core.playerVO.charRegions, (vo => vo.region_code == this._areaMasterVO.region_code))) != null) {
                int enterableCount = Enumerable.FirstOrDefault<RegionVO>(Enumerable.Where<RegionVO>(App.core.playerVO.charRegions, (vo => vo.region_code == this._areaMasterVO.region_code))).enterable_count;
                if (enterableCount >= times)
                    return true;
            }
            else
                return true;
            return false;
        }

        private bool HasSufficentPartyNum() {
            return this._currentPartyIndexes.Count >= 1;
        }

        private void CheckUseSpeedTicketNum() {
            int maxNum = this._haveTicketNum;
            // The limit is the held tickets, capped at 50.
            if (maxNum > this._canUseMaxSpeedTicketNum)
                maxNum = this._canUseMaxSpeedTicketNum;
            // Wraps around: going below 1 jumps to the limit and going above it drops to 1, so
            // with 12 held, 12 + 1 becomes 1 and 1 - 1 becomes 12.
            if (this._useTicketNum < 1)
                this._useTicketNum = maxNum;
            else if (this._useTicketNum > maxNum)
                this._useTicketNum = 1;
            this._useSpeedTicketNum.text = this._useTicketNum.ToString();
        }

        public void OnClickPlusUseSpeedTicketNum() {
            // With no tickets held the count is left unchanged.
            if (this._haveTicketNum == 0)
                return;
            ++this._useTicketNum;
            this.CheckUseSpeedTicketNum();
            this.RefreshUseButton(this._currentPartyIndexes);
        }

        public void OnClickMinusUseSpeedTicketNum() {
            if (this._haveTicketNum == 0)
                return;
            --this._useTicketNum;
            this.CheckUseSpeedTicketNum();
            this.RefreshUseButton(this._currentPartyIndexes);
        }

        public void OnClickUseSpeedTicket() {
            SpeedTicketUseInfoWindow ticketUseInfoWindow = Instantiate<GameObject>(this._speedTicketUseInfoWindowPrefab).GetComponent<SpeedTicketUseInfoWindow>();
            // The dialog shows the AP cost, required_ap times the count, and on confirm uses the
            // count current at that moment.
            ticketUseInfoWindow.Initialize(
                this._areaMasterVO.required_ap * this._useTicketNum,
                () => {
                    this.UseSpeedTicket(this._useTicketNum);
                });
            WindowManager.OpenWithModal(ticketUseInfoWindow, true);
        }

        private void CreateRewardWindow(List<int> partyIndexes, int speedTicketNum, List<BattleRewardVO> battleRewardVOs) {
            List<PartyVO> partyVOList = new List<PartyVO>();
            using (List<int>.Enumerator enumerator = partyIndexes.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    int index = enumerator.Current;
                    // Each party index maps to the kind-0 party with that index; First throws if
                    // none matches.
                    PartyVO partyVo = Enumerable.First<PartyVO>(Enumerable.Where<PartyVO>(App.core.partyVOs, (a => a.kind == 0 && a.index == index)));
                    partyVOList.Add(partyVo);
                }
            }
            TicketRewardWindow ticketRewardWindow = Instantiate<GameObject>(this._ticketRewardWindowPrefab).GetComponent<TicketRewardWindow>();
            // The area label is the region name plus the last character of the area name.
            string addString = string.Empty + Enumerable.Last(this._areaMasterVO.name);
            string areaName = this._regionMasterVO.name + " " + addString;
            System.Action callBack = () => { this.RefreshUseButton(this._currentPartyIndexes); };
            ticketRewardWindow.Initialize(areaName, speedTicketNum, partyVOList, battleRewardVOs, callBack);
            WindowManager.OpenWithModal(ticketRewardWindow, true);
        }

        private void UseSpeedTicket(int useNum) {
            App.proxy.battleProxy.UseSpeedTicket(this._currentPartyIndexes, this._areaMasterVO.code, useNum, (battleRewardVOs =>
            {
                this.CreateRewardWindow(this._currentPartyIndexes, useNum, battleRewardVOs);
                ItemMasterVO speedTicketMaster = Enumerable.FirstOrDefault<KeyValuePair<int, ItemMasterVO>>(App.core.itemMasters, (vo => vo.Value.kind == 2)).Value;
                // Lowers the local item count by the tickets spent, then rereads the held count
                // from the master.
                Enumerable.FirstOrDefault<ItemVO>(App.core.items, (vo => vo.item_code == speedTicketMaster.code)).num -= useNum;
                this._haveTicketNum = speedTicketMaster.have_num;
                this._speedTicketNum.text = this._haveTicketNum.ToString();
                // Resets the count the same way Initialize does, then applies the wrap check.
                this._useTicketNum = this.SpeedTicketCanUseMaxNum();
                if (this._useTicketNum > this._fristUseSpeedTicketNum)
                    this._useTicketNum = this._fristUseSpeedTicketNum;
                this._useSpeedTicketNum.text = this._useTicketNum.ToString();
                this.CheckUseSpeedTicketNum();
                if (this._useSpeedTicketCallBack != null)
                    this._useSpeedTicketCallBack();
                
            }));
        }

        public void OnClickCantUseSpeedTicket() {
            string str = string.Empty;
            bool isBuyApOpened = false;
            // Reasons are checked in order and only the first failing one is reported; a shortage
            // of AP opens the purchase window instead of a message, which refreshes the button
            // when it closes.
            if (!this.HasSufficentPartyNum())
                str = "討伐隊を1つ以上選択してください\n";
            else if (!this.HasSufficientCharQuestNum(this._useTicketNum))
                str = "本日の挑戦回数が上限に達しています\n";
            else if (this._useTicketNum > this._haveTicketNum)
                str = "退魔の塩が不足しています\n";
            else if (!this.HasSufficientAP(this._useTicketNum)) {
                isBuyApOpened = true;
                BuyApWindow buyApWindow = Instantiate<GameObject>(this._buyApWindowPrefab).GetComponent<BuyApWindow>();
                buyApWindow.Initialze(() => { this.RefreshUseButton(this._currentPartyIndexes); });
                WindowManager.OpenWithModal(buyApWindow, true);
            }
            if (!isBuyApOpened) {
                ConfirmWindow window = ConfirmWindow.Build("確認", str, null);
                WindowManager.OpenWithModal(window, true);
            }
        }
        
        private int SpeedTicketCanUseMaxNum() {
            int maxNum = this._haveTicketNum;
            // Uses the current AP can pay for, rounded down: 95 AP with required_ap 30 gives 3.
            int apTimes = App.core.playerVO.ap / this._areaMasterVO.required_ap;
            if (maxNum > apTimes)
                maxNum = apTimes;
            int enterableCount = maxNum;
            // The region's entry count caps the result only when the region is in charRegions.
            if (Enumerable.FirstOrDefault<RegionVO>(Enumerable.Where<RegionVO>(App.core.playerVO.charRegions, (vo => vo.region_code == this._areaMasterVO.region_code))) != null)
                enterableCount = Enumerable.FirstOrDefault<RegionVO>(Enumerable.Where<RegionVO>(App.core.playerVO.charRegions, (vo => vo.region_code == this._areaMasterVO.region_code))).enterable_count;
            if (maxNum > enterableCount)
                maxNum = enterableCount;
            if (maxNum > this._canUseMaxSpeedTicketNum)
                maxNum = this._canUseMaxSpeedTicketNum;
            // Never returns 0, so the counter shows at least 1; in each case that would give 0,
            // CanUseSpeedTicket still keeps the use button disabled.
            if (maxNum == 0)
                maxNum = 1;
            return maxNum;
        }

        public void RefreshUseButton(List<int> partyIndexes) {
            // The use button is enabled exactly when the explain button is hidden.
            this._speedTicketUseButton.interactable = this.CanUseSpeedTicket(partyIndexes);
            this._speedTicketCantUseButton.gameObject.SetActive(!this.CanUseSpeedTicket(partyIndexes));
        }
    }
}
