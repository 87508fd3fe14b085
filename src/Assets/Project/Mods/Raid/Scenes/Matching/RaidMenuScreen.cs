/*
 * Runs the raid matching menu, with tabs for today's bosses, normal bosses, event bosses and open
 * rooms. Initialize stores the boss pop list, selects a tab through SwitchShowBossType, binds the
 * AP label and the room-exists mark, and starts a countdown to the next day. Boss tabs filter the
 * stored list by kind and hand it to the boss list module, while the room tab hands control to the
 * room list module. Picking a difficulty leads through the reward screen and party select to
 * creating a match, and picking a room leads through party select to joining it. Update counts the
 * timer down and reloads the list once it passes zero, and Dispose releases the two subscriptions
 * and the room list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Util;
using Jalriren.VO;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching
{
    public class RaidMenuScreen : ScreenBase
    {
        /// <summary>
        /// Values start at 1, so 0 matches no member and serves as "no tab selected". A fresh
        /// instance starts there, and UpdateTodayRaid sets it back to 0 to force a redraw of the
        /// same tab.
        /// </summary>
        public enum Menu
        {
            TODAY_BOSS_LIST = 1,
            NORMAL_BOSS_LIST,
            ROOM_LIST,
            EVENT_BOSS_LIST
        }

        /// <summary>
        /// The room list is cleared before the base return behaviour runs, so no rooms remain once
        /// the screen is left.
        /// </summary>
        public override Action onReturnClick { get { return () => { _roomList.ClearRoomList(); base.onReturnClick(); }; } }
        public override bool tapModalToClose { get { return false; } }

        [SerializeField]
        private Image _todayBossButtonImage;
        [SerializeField]
        private Image _normalBossButtonImage;
        [SerializeField]
        private Image _RoomButtonImage;
        [SerializeField]
        private Image _EventBossButtonImage;

        [SerializeField]
        private Text _nextUpdateText;

        [SerializeField]
        private BossListModule _bossList;
        [SerializeField]
        private RoomListModule _roomList;

        [SerializeField]
        private Text _currentAPText;

        [SerializeField]
        private GameObject _roomExistExclamationGO;

        [SerializeField]
        private GameObject _raidBossRewardScreen;
        [SerializeField]
        private GameObject _raidPartySelectScreen;
        [SerializeField]
        private GameObject _recruitRoomScreen;
        [SerializeField]
        private GameObject _joinRoomScreen;
        [SerializeField]
        private Sprite _selectedFrame;
        [SerializeField]
        private Sprite _contentFrame;
        [SerializeField]
        private GameObject _eventButton;
        [SerializeField]
        private Sprite _eventSelectedFrame;
        [SerializeField]
        private Sprite _eventContentFrame;

        /// <summary>
        /// Seconds until the daily refresh, set from Utils.GetNextDaySec and lowered every frame;
        /// Awake binds it to _nextUpdateText. The value -100 marks a refresh that has already been
        /// requested.
        /// </summary>
        private ReactiveProperty<float> _nextUpdateSec = new ReactiveProperty<float>(0);

        private float _sec = 0;

        private List<EnemyPopVO> _enemyPopVOList;

        /// <summary>
        /// Stays 0 until the first Initialize, so the first SwitchShowBossType call never returns
        /// early.
        /// </summary>
        private Menu _currentMenu;

        private IDisposable _apSubscription;
        private IDisposable _roomExistSubscription;

        private void Awake()
        {
            // A positive remainder is formatted by ConvertSecToTimeString; zero or below shows
            // "00:00". Both get the "更新 " prefix.
            _nextUpdateSec.Select(a => a > 0 ? Utils.ConvertSecToTimeString(a) : "00:00")
                .Select(a => "更新 " + a).SubscribeToText(_nextUpdateText);

            // レイドではメインオーバーレイのコンテンツリストボタンは非表示にするため非表示
            SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>().HideContentListButotns();
        }

        private void Update()
        {
            _sec += Time.deltaTime;

            _nextUpdateSec.Value -= Time.deltaTime;
            // The open window (-100, 0) fires the reload on the first frame the countdown crosses
            // zero. For example, 0.01 minus a 0.02 frame gives -0.01, which triggers
            // UpdateTodayRaid and is then pinned to -100. Further frames push it below -100, so
            // the reload is not repeated until Initialize sets a new countdown.
            if (-100 < _nextUpdateSec.Value && _nextUpdateSec.Value < 0)
            {
                UpdateTodayRaid();

                _nextUpdateSec.Value = -100;
            }
        }

        /// <summary>
        /// Besides the first call, this also runs from UpdateTodayRaid after each reload, and each
        /// call sets up the subscriptions again through CreateSubscription.
        /// </summary>
        public void Initialize(List<EnemyPopVO> enemyPopVOList, Menu menu)
        {
            _enemyPopVOList = enemyPopVOList;

            SwitchShowBossType(menu);

            CreateSubscription();

            _sec = 0;

            _nextUpdateSec.Value = Utils.GetNextDaySec();

            // The event tab button is shown only when at least one entry has the EVENT kind.
            _eventButton.SetActive(enemyPopVOList.FindAll(a => a.kind == (int)EnemyPopVO.KIND.EVENT).Count() != 0);
        }

        /// <summary>
        /// On a successful load the current tab is remembered and _currentMenu is reset to 0. This
        /// stops SwitchShowBossType from returning early, so the same tab is rebuilt from the new
        /// list before the update notice opens. No failure callback is given.
        /// </summary>
        public void UpdateTodayRaid()
        {
            App.proxy.matchingProxy.LoadOpenPossibleEnemyList(
                enemyPopVOList =>
                {
                    var menu = _currentMenu;
                    _currentMenu = 0;
                    Initialize(enemyPopVOList, menu);
                    WindowManager.OpenWithModal(
                            ConfirmWindow.Build("確認", "本日のレイドバトルが更新されました"), true);
                },
                null);
        }

        /// <summary>
        /// Returns at once if the requested tab is already selected. Otherwise it puts the old
        /// tab's button back to its unselected frame, with the event tab using its own frame pair,
        /// and then shows and fills the module for the new tab. A _currentMenu of 0 falls through
        /// the first switch, so only the new tab changes.
        /// </summary>
        private void SwitchShowBossType(Menu menu)
        {
            if (menu == _currentMenu) return;
            switch (_currentMenu)
            {
                case Menu.TODAY_BOSS_LIST:
                    _todayBossButtonImage.sprite = _contentFrame;
                    break;
                case Menu.NORMAL_BOSS_LIST:
                    _normalBossButtonImage.sprite = _contentFrame;
                    break;
                case Menu.ROOM_LIST:
                    _RoomButtonImage.sprite = _contentFrame;
                    break;
                case Menu.EVENT_BOSS_LIST:
                    _EventBossButtonImage.sprite = _eventContentFrame;
                    break;
            }

            _currentMenu = menu;

            switch (_currentMenu)
            {
                case Menu.TODAY_BOSS_LIST:
                    _roomList.gameObject.SetActive(false);
                    _bossList.gameObject.SetActive(true);
                    _todayBossButtonImage.sprite = _selectedFrame;
                    var todayEnemyPopVOList = _enemyPopVOList.Where(vo => vo.kind == (int)EnemyPopVO.KIND.TODAY).ToList();
                    // Every boss tab clears the room list, so rooms are not left loaded behind the
                    // boss list.
                    _roomList.ClearRoomList();
                    _bossList.Initialize(todayEnemyPopVOList, OnClickDifficultyCallBack, false);
                    break;
                case Menu.NORMAL_BOSS_LIST:
                    _roomList.gameObject.SetActive(false);
                    _bossList.gameObject.SetActive(true);
                    _normalBossButtonImage.sprite = _selectedFrame;
                    var normalEnemyPopVOList = _enemyPopVOList.Where(vo => vo.kind == (int)EnemyPopVO.KIND.NORMAL).ToList();
                    _roomList.ClearRoomList();
                    _bossList.Initialize(normalEnemyPopVOList, OnClickDifficultyCallBack, false);
                    break;
                case Menu.ROOM_LIST:
                    _RoomButtonImage.sprite = _selectedFrame;
                    _bossList.gameObject.SetActive(false);
                    _roomList.gameObject.SetActive(true);
                    _roomList.Initialize(OnClickRoomCallBack);
                    break;
                case Menu.EVENT_BOSS_LIST:
                    _roomList.gameObject.SetActive(false);
                    _bossList.gameObject.SetActive(true);
                    _EventBossButtonImage.sprite = _eventSelectedFrame;
                    var eventEnemyPopVOList =
                        _enemyPopVOList.Where(vo => vo.kind == (int)EnemyPopVO.KIND.EVENT).ToList();
                    _roomList.ClearRoomList();
                    // The third argument is true only for the event tab; both other boss tabs pass
                    // false.
                    _bossList.Initialize(eventEnemyPopVOList, OnClickDifficultyCallBack, true);
                    break;
            }
        }

        public void OnClickTodayBossList()
        {
            SwitchShowBossType(Menu.TODAY_BOSS_LIST);
        }

        public void OnClickNormalBossList()
        {
            SwitchShowBossType(Menu.NORMAL_BOSS_LIST);
        }

        public void OnClickRoomList()
        {
            SwitchShowBossType(Menu.ROOM_LIST);
        }

        public void OnClickEventBossList()
        {
            SwitchShowBossType(Menu.EVENT_BOSS_LIST);
        }

        /// <summary>
        /// Called by the boss list. It opens the reward screen, whose next button calls
        /// OnClickNextButtonCallBack with the same boss and difficulty.
        /// </summary>
        public void OnClickDifficultyCallBack(EnemyPopVO enemyPopVO, int difficulty)
        {
            var raidBossRewardScreen = Instantiate(_raidBossRewardScreen).GetComponent<RaidBossRewardScreen>();
            raidBossRewardScreen.Initialize(enemyPopVO, difficulty, OnClickNextButtonCallBack);
            ScreenManager.Open(raidBossRewardScreen);
        }

        /// <summary>
        /// The party select screen gets the boss's barrier attribute so it can warn before sending
        /// a party. Once a party is picked, a Create request is sent. When it succeeds, the chosen
        /// party becomes the only entry in App.core.selectedPartyVOs with kind MAIN, and the
        /// recruit screen opens with the returned matching data.
        /// </summary>
        public void OnClickNextButtonCallBack(EnemyPopVO enemyPopVO, int difficulty)
        {
            var raidPartySelectScreen = Instantiate(_raidPartySelectScreen).GetComponent<RaidPartySelectScreen>();
            raidPartySelectScreen.Initialize(
                selectedPartyVO =>
                {
                    App.proxy.matchingProxy.Create(
                        enemyPopVO,
                        difficulty,
                        selectedPartyVO.index,
                        matchingVO =>
                        {
                            App.core.selectedPartyVOs.Clear();
                            App.core.selectedPartyVOs.Add(selectedPartyVO);

                            App.core.selectedPartyKind = PartyVO.KINDS.MAIN;
                            var recruitRoomScreen = Instantiate(_recruitRoomScreen).GetComponent<RecruitRoomScreen>();
                            recruitRoomScreen.Initialize(matchingVO);
                            ScreenManager.Open(recruitRoomScreen);
                        });
                },
                enemyPopVO.enemyUnitMaster.attribute_barrier_kind);
            ScreenManager.Open(raidPartySelectScreen);
        }

        /// <summary>
        /// Join flow for an existing room, following the same steps as creating one but with the
        /// room's boss attribute. It opens the join screen instead of the recruit screen.
        /// </summary>
        private void OnClickRoomCallBack(MatchingVO matchingVO)
        {
            var raidPartySelectScreen = Instantiate(_raidPartySelectScreen).GetComponent<RaidPartySelectScreen>();
            raidPartySelectScreen.Initialize(
                selectedPartyVO =>
                {
                    App.proxy.matchingProxy.Join(
                        matchingVO,
                        selectedPartyVO.index,
                        argMatchingVO =>
                        {
                            App.core.selectedPartyVOs.Clear();
                            App.core.selectedPartyVOs.Add(selectedPartyVO);

                            App.core.selectedPartyKind = PartyVO.KINDS.MAIN;
                            var joinRoomScreen = Instantiate(_joinRoomScreen).GetComponent<JoinRoomScreen>();
                            joinRoomScreen.Initialize(argMatchingVO);

                            ScreenManager.Open(joinRoomScreen);
                        },
                        www =>
                        {
                            if (string.IsNullOrEmpty(www.error))
                            {
                                var wwwJsonData = JsonMapper.ToObject(www.text);
                                var responseJsonData = wwwJsonData["response"];
                                var headJsonData = responseJsonData["head"];
                                var message = (string)headJsonData["message"];
                                WindowManager.OpenWithModal(
                                        ConfirmWindow.Build("確認", message),
                                        true);
                            }

                            ScreenManager.Return();
                        });
                },
                matchingVO.enemyPopVO.enemyUnitMaster.attribute_barrier_kind);
            ScreenManager.Open(raidPartySelectScreen);
        }

        /// <summary>
        /// The prompt shows the stone cost paid_ap_power and the stamina paid_ap taken from
        /// gameInfoVO. On yes, BuyAP is called with an empty completion, and the AP label is
        /// updated only by the subscription made in CreateSubscription.
        /// </summary>
        public void OnClickActionPointConfirmButton()
        {
            var window = Jalriren.SceneController.YesNoWindow.Build("確認",
                    "神霊石" + App.core.gameInfoVO.paid_ap_power + "個を消費して\nスタミナ" + App.core.gameInfoVO.paid_ap + "を回復しますか？",
                    () =>
                    {
                        App.proxy.paymentShopProxy.BuyAP(() =>
                        {
                        });
                    }
            );
            Jalriren.SceneController.WindowManager.OpenWithModal(window, true);
        }

        /// <summary>
        /// Both values are written once directly, then kept current. ObserveEveryValueChanged
        /// checks playerVO.ap every frame, and ObserveCountChanged reports changes in the matching
        /// list's count.
        /// </summary>
        private void CreateSubscription()
        {
            _currentAPText.text = App.core.playerVO.ap.ToString();
            _apSubscription = App.core.playerVO.ObserveEveryValueChanged(a => a.ap)
                .Subscribe(
                    (a) => { _currentAPText.text = a.ToString(); });

            _roomExistExclamationGO.SetActive(App.core.currentMatchingList.Count > 0);
            _roomExistSubscription = App.core.currentMatchingList.ObserveCountChanged().Subscribe(a =>
            {
                _roomExistExclamationGO.SetActive(a > 0);
            });
        }

        /// <summary>
        /// The null checks let Dispose run even when no subscription was made. Clearing the fields
        /// keeps a second call from disposing the same subscription twice.
        /// </summary>
        protected override void Dispose()
        {
            if (_apSubscription != null)
            {
                _apSubscription.Dispose();
                _apSubscription = null;
            }

            if (_roomExistSubscription != null)
            {
                _roomExistSubscription.Dispose();
                _roomExistSubscription = null;
            }

            _roomList.Dispose();

            base.Dispose();
        }
    }
}
