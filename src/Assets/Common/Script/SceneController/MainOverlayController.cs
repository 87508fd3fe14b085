/*
 * Drives the header and footer overlay that stays over the main screens. Awake binds player
 * values, the current scene name, raid requests and world chat to the widgets. Update polls
 * payment campaigns to toggle the sale icon. Enter and Quit slide the header and footer in and out
 * using one lazily built GoKit flow, played forward or backward. The Mode field blocks repeated
 * calls, and the flow's completion handler sets the final mode. OnClickContentButton animates the
 * footer button group between two x positions, guarded by isMoving, while the remaining handlers
 * open windows or load scenes, some only after a proxy load calls back with data.
 */
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Matching;
using Scenes.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController

{
    /// <summary>
    /// Mainオーバーレイ制御
    /// </summary>
	public class MainOverlayController : MonoBehaviour
	{
        /// <summary>
        /// 状態
        /// </summary>
		private enum Mode
		{
			/// <summary>
			/// Entered is the first member, so a new controller starts as Entered, and an Enter
			/// call before any Quit returns without effect.
			/// </summary>
			Entered,
			Entering,
			Quitted,
			Quitting
		}

        /// <summary>
        /// RaidMenu
        /// </summary>
        [SerializeField]
        GameObject _raidMenuScreen;

        /// <summary>
        /// ChatWindow
        /// </summary>
        [SerializeField]
        ChatWindow _chatWindow;

        /// <summary>
        /// 小さなチャットテキストエリア
        /// </summary>
        [SerializeField]
        UpperSmallChatArea _upperSmallTextArea;

        /// <summary>
        /// 顔アイコン
        /// </summary>
        [SerializeField]
        ProfileFaceIcon _profileFaceIcon;

        /// <summary>
        /// 戻るボタン
        /// </summary>
        [SerializeField]
        Button _returnButton;

        /// <summary>
        /// HOMEへ戻るボタン
        /// </summary>
        [SerializeField]
        GameObject _homeGO;

        /// <summary>
        /// パワーのテキスト
        /// </summary>
        [SerializeField]
        Text _powerText;

        /// <summary>
        /// モンのテキスト
        /// </summary>
        [SerializeField]
        Text _monText;

        /// <summary>
        /// ランクのテキスト
        /// </summary>
        [SerializeField]
        Text _rankText;

        /// <summary>
        /// ランクゲージ
        /// </summary>
        [SerializeField]
        Image _rankGauge;

        /// <summary>
        /// アクションポイントのテキスト
        /// </summary>
        [SerializeField]
        Text _actionPointText;

        /// <summary>
        /// アクションポイントゲージ
        /// </summary>
        [SerializeField]
        Image _actionPointGauge;

        /// <summary>
        /// footerボタングループのコンテンツ
        /// </summary>
        [SerializeField]
        RectTransform _footerButtonGroupRT;

        /// <summary>
        /// 課金セールアイコン
        /// </summary>
        [SerializeField]
        GameObject _paymentCampaignIconGO;

        /// <summary>
        /// プロフィール確認ウインドウプレハブ
        /// </summary>
        [SerializeField]
        GameObject _profileWindowPreafab;

        /// <summary>
        /// ショップウィンドウプレハブ
        /// </summary>
        [SerializeField]
        GameObject _paymentShopWindowPrefab;

        /// <summary>
        /// クエスト完了通知
        /// </summary>
        [SerializeField]
        GameObject _questCompleteExclamationGO;

        /// <summary>
        /// レイドの救援要請
        /// </summary>
        [SerializeField]
        GameObject _raidHelpGO;

        /// <summary>
        /// クエストウインドウプレハブ
        /// </summary>
        [SerializeField]
        GameObject _questWindowPreafab;

        /// <summary>
        /// Cached reference to this component's own GameObject, filled on first use by rootGO.
        /// </summary>
        private GameObject _rootGO;

        private GameObject rootGO
        {
            get
            {
                if (_rootGO == null)
                {
                    _rootGO = gameObject;
                }
                return _rootGO;
            }
        }

        private GameObject _headerGO;

        /// <summary>
        /// Header child found by name under the root on first use; the lookup repeats on later
        /// reads only while the cached value is still null.
        /// </summary>
        private GameObject headerGO
        {
            get
            {
                if (_headerGO == null)
                {
                    _headerGO = rootGO.FindDeep("Header");
                }
                return _headerGO;
            }
        }

        private GameObject _footerGO;

        /// <summary>
        /// Footer child, found and cached the same way as the header.
        /// </summary>
        private GameObject footerGO
        {
            get
            {
                if (_footerGO == null)
                {
                    _footerGO = rootGO.FindDeep("Footer");
                }
                return _footerGO;
            }
        }

        /// <summary>
        /// Shown and hidden positions of the header and footer, recorded when enterFlow is first
        /// built and reused by Enter and Quit for instant moves.
        /// </summary>
        private Vector3 headerInitialPosition;

        private Vector3 headerQuitPosition;

        private Vector3 footerInitialPosition;

        private Vector3 footerQuitPosition;      

        /// <summary>
        /// Built once by the enterFlow getter, with headerEnterTween and footerEnterTween as its
        /// two members.
        /// </summary>
        private GoTweenFlow _enterFlow;

        private GoTween headerEnterTween;

        private GoTween footerEnterTween;

        /// <summary>
        /// Hooks that other code can assign; within this class only onClickSoloButtonAction is
        /// read, by OnClickSoloButton.
        /// </summary>
        public System.Action onClickUnitMenuButtonAction;

        public System.Action onClickProduceMenuButtonAction;

        public System.Action onClickSoloButtonAction;

        /// <summary>
        /// Tracks the enter/quit animation state: Enter and Quit set the transitional values, and
        /// the flow completion handler sets Entered or Quitted.
        /// </summary>
        private Mode mode { get; set; }

        /// <summary>
        /// Length in seconds of each header and footer slide tween.
        /// </summary>
        float transitionDuration = 0.20f;

        /// <summary>
        /// Anchored x positions of the footer content buttons when hidden (220) and when shown
        /// (100).
        /// </summary>
        private const float HIDE_CONTENT_POS_X = 220.0f;
        private const float SHOW_CONTENT_POS_X = 100.0f;

        /// <summary>
        /// isShowFooterButtons records which of the two x positions the buttons were last sent to;
        /// isMoving is true while the content toggle animation runs.
        /// </summary>
        bool isShowFooterButtons = true;
        private bool isMoving;

		#region override

		/// <summary>
        /// Awake
        /// </summary>
        void Awake()
        {
            // モン表示
            App.core.playerVO.ObserveEveryValueChanged(a => a.money)
                .Select( a => string.Format("{0:#,0}", a) )
                .SubscribeToText(_monText);

            // パワー表示
            App.core.playerVO.ObserveEveryValueChanged(a => a.point)
                .Select( a => string.Format("{0:#,0}", a) )
                .SubscribeToText(_powerText);

            // ランク表示
            App.core.playerVO.ObserveEveryValueChanged(a => a.rank)
                .Select( a => a.ToString() )
                .SubscribeToText(_rankText);

            // ランクゲージ
            App.core.playerVO.ObserveEveryValueChanged(a => a.rank_exp).Subscribe(_ =>
            {
                // The gauge never drops below 0.3, and progress fills only the remaining 0.7.
                float maxFillAmount = 0.3f;

                // Reads current_rank_exp and rank_up_exp from the player rather than the observed
                // rank_exp value, so it recomputes whenever rank_exp changes.
                float percentage = (float)App.core.playerVO.current_rank_exp / (float)App.core.playerVO.rank_up_exp;

                // NaN arises when both values are zero (0/0), and the gauge then shows the 0.3
                // floor.
                if (float.IsNaN(percentage))
                {
                    _rankGauge.fillAmount = maxFillAmount;
                }
                else
                {
                    // Equals percentage * 0.7 + 0.3, because 1 / (1 / 0.7) = 0.7; for example, 50
                    // of 100 exp gives 0.5 * 0.7 + 0.3 = 0.65.
                    _rankGauge.fillAmount = (percentage / (1f / (1 - maxFillAmount))) + maxFillAmount;
                }
            });

            // 町へ戻るボタン
            SceneLoader.Instance.ObserveEveryValueChanged(a => a.currentSceneName).Subscribe(a =>
            {
                // The home button is hidden only while the current scene is named Garden.
                _homeGO.SetActive(a != "Garden");
            });
        
            // アクションポイント
            App.core.playerVO.ObserveEveryValueChanged(a => a.ap).Subscribe(a =>
            {
                // For example, ap 30 with max_ap 60 gives fill 0.5 and the text 30/60; this
                // subscription and the next refresh the same gauge, so a change to either value
                // updates it.
                _actionPointGauge.fillAmount = (float)a / (float)App.core.playerVO.max_ap;
                _actionPointText.text = a + "/" + App.core.playerVO.max_ap;
            });

            // スタミナMAX
            App.core.playerVO.ObserveEveryValueChanged(a => a.max_ap).Subscribe(a =>
            {
                // Mirror of the ap subscription, triggered by max_ap changes and reading the
                // current ap.
                _actionPointGauge.fillAmount = (float)App.core.playerVO.ap / (float)a;
                _actionPointText.text = App.core.playerVO.ap + "/" + a;
            });

            // レイド救護要請表示
            App.core.currentMatchingList.ObserveCountChanged().Subscribe(a=>{
                // The raid help marker is shown while the matching list has at least one entry.
                _raidHelpGO.SetActive( a > 0 );
            });

            // Assigns rather than adds the world chat handler, so it replaces any handler set
            // before.
            App.proxy.fayeProxy.onReceiveWorldChatMessage = (MessageVO messageVO) => {
                    // Every message reaches the small upper text area, and the full chat window
                    // also receives it, but only while it is open.
                    if ( _chatWindow.opened ){
                        // チャットが開いている時は直接送る
                        _chatWindow.OnReceiveMessage(messageVO);
                    }
                    // 小さなテキストエリアに表示
                    _upperSmallTextArea.ReceiveMessage(messageVO);
                };
        }
        /// <summary>
        /// Update
        /// </summary>
        void Update()
        {
            // Re-evaluates the sale icon every frame, so campaign open states that change over
            // time are reflected.
            updatePaymentCampaignIcon();
        }

        void updatePaymentCampaignIcon()
        {
            // With no campaign list loaded yet, the icon keeps its current active state.
            if( App.core.PaymentCampaignVOList == null ){
                return;
            }

            // The icon is active when at least one campaign reports IsOpen and inactive otherwise.
            List<PaymentCampaignVO> openedCampaignLists = App.core.PaymentCampaignVOList.Where( vo => vo.IsOpen ).ToList();
            if( openedCampaignLists.Count > 0 ){
                _paymentCampaignIconGO.SetActive(true);
            }else{
                _paymentCampaignIconGO.SetActive(false);
            }
        }

		#endregion

        #region GoKit

        /// <summary>
        /// Lazily builds the header/footer slide flow on first access and records the shown and
        /// hidden positions at that moment, so the first access must happen while both are at their
        /// normal on-screen layout positions.
        /// </summary>
        private GoTweenFlow enterFlow
        {
            get
            {
                // Later reads return the same flow, so the recorded positions are never refreshed.
                if (_enterFlow != null)
                {
                    return _enterFlow;
                }

                // Header, Footerの遷移情報を作成する
                RectTransform headerRectTransform = headerGO.GetComponent<RectTransform>();

                // 初期位置を記録する
                headerInitialPosition = headerRectTransform.localPosition;

                // 終了位置を記録する
                headerQuitPosition = new Vector3(headerInitialPosition.x, headerInitialPosition.y + headerRectTransform.rect.height, 0);

                // The header's hidden position is one rect height above its start, so it slides up
                // out of view.
                RectTransform footerRectTransform = footerGO.GetComponent<RectTransform>();

                // 初期位置を記録する
                footerInitialPosition = footerRectTransform.localPosition;

                // 終了位置を記録する
                var footerOffset = 5.0f;
                // The footer hides to the right by its rect width plus 5 units; for example, width
                // 600 at x 0 gives a hidden x of 605.
                footerQuitPosition = new Vector3(footerInitialPosition.x + footerRectTransform.rect.width + footerOffset, footerInitialPosition.y, 0);

                // Both tweens move toward the shown positions, so playing the flow forward enters
                // and playing it backward quits.
                headerEnterTween = headerRectTransform.localPositionTo(transitionDuration, headerInitialPosition);
                // The init handler snaps the header to its hidden spot before the tween starts, so
                // the slide begins off screen.
                headerEnterTween.setOnInitHandler(
                    delegate (AbstractGoTween tween)
                    {
                        // モード遷移でvisibleに状態になっているので非表示に変更してから開始
                        headerRectTransform.localPosition = headerQuitPosition;
                    });

                footerEnterTween = footerRectTransform.localPositionTo(transitionDuration, footerInitialPosition);
                footerEnterTween.setOnInitHandler(
                    delegate (AbstractGoTween tween)
                    {
                        // モード遷移でvisibleに状態になっているので非表示に変更してから開始
                        footerRectTransform.localPosition = footerQuitPosition;
                    });

                // Both tweens are inserted at time 0, so the header and footer slide together over
                // transitionDuration.
                _enterFlow = new GoTweenFlow();
                _enterFlow.tag = "System";
                _enterFlow.insert(0, headerEnterTween);
                _enterFlow.insert(0, footerEnterTween);

                // A forward run ends in Entered and a reversed run in Quitted; Enter and Quit rely
                // on this to leave the transitional modes.
                _enterFlow.setOnCompleteHandler(
                    delegate (AbstractGoTween tween)
                    {
                        if (!_enterFlow.isReversed)
                        {
                            mode = Mode.Entered;
                        }
                        else
                        {
                            mode = Mode.Quitted;
                        }
                    }
                );

                return _enterFlow;
            }
        }
        #endregion

        #region Header contents

        /// <summary>
        /// メイン画面へ遷移する.
        /// </summary>
        /// <param name="noTime"> 指定を行うとアニメーションを再生せずに遷移する. </param>
        public void Enter(bool noTime)
        {
			// Calls are ignored while already entered or entering, so repeated calls do not
			// restart the animation.
			var lmode = this.mode;

			switch(lmode)
			{
			case Mode.Entered:
			case Mode.Entering:
				return;
			}

            // Reading enterFlow here builds it if needed, which also fills the stored positions
            // used below, and the flow is reset to its start.
            enterFlow.goTo(0f, true);
       
            RectTransform headerRectTransform = headerGO.GetComponent<RectTransform>();
            RectTransform footerRectTransform = footerGO.GetComponent<RectTransform>();

            // With noTime the overlay jumps to its shown positions and becomes Entered at once,
            // without going through the completion handler.
            if (noTime)
            {
                headerRectTransform.localPosition = headerInitialPosition;
                footerRectTransform.localPosition = footerInitialPosition;

                mode = Mode.Entered;
            }
            else
            {
                // モードに遷移する前に非表示状態にしておく
                headerRectTransform.localPosition = headerQuitPosition;
                // Placing both at the hidden positions first keeps the overlay from flashing at
                // its shown place before the slide.
                footerRectTransform.localPosition = footerQuitPosition;

                // 開始時はmodeをチェンジ
                mode = Mode.Entering;
                // Mode stays Entering until the flow's completion handler sets Entered.
                enterFlow.playForward();
            }       
            
            // The face icon is refreshed on every accepted Enter, animated or not.
            SetSupportUnitFaceIconAsync();
        }

        /// <summary>
        /// 別の画面へ遷移する.
        /// </summary>
        /// <param name="noTime"> 指定を行うとアニメーションを再生せずに遷移する.</param>
        public void Quit(bool noTime)
        {
			// Calls are ignored while already quitted or quitting.
			var lmode = this.mode;

			switch(lmode)
			{
			case Mode.Quitted:
			case Mode.Quitting:
				return;
			}

            // Jumps the flow to its end, the fully shown state, so the backward play runs the full
            // slide out.
            enterFlow.goTo(float.MaxValue, true);

            // With noTime only the footer is moved directly to its hidden position, and the mode
            // becomes Quitted at once.
            if (noTime)
            {
                mode = Mode.Quitted;

                (footerGO.transform as RectTransform).localPosition = footerQuitPosition;                
            }
            else
            {
                // Mode stays Quitting until the reversed flow completes and its handler sets
                // Quitted.
                mode = Mode.Quitting;
                enterFlow.playBackwards();
            }
        }

        /// <summary>
        /// スタミナ回復するための課金ボタンをタップ
        /// </summary>
        public void OnClickActionPointConfirmButton()
        {
            // アクションポイントの最大値を超えてしまう時は購入出来なくする
            if ( App.core.playerVO.ap + App.core.gameInfoVO.paid_ap > App.core.gameInfoVO.max_ap)
            {
                // Refuses the purchase when current ap plus the purchased amount would exceed the
                // game's max_ap; for example, ap 90 with paid_ap 20 and max_ap 100 gives 110, so
                // only the notice opens.
                ConfirmWindow confirmWindow = ConfirmWindow.Build(
                    "確認",
                    "スタミナの上限" + App.core.gameInfoVO.max_ap + "を超えてしまうため回復できません。",
                    null);

                WindowManager.OpenWithModal(confirmWindow);
                return;
            }

            // Otherwise asks for confirmation showing the paid_ap_power cost, and only the yes
            // callback calls BuyAP; this method does no ap update of its own.
            YesNoWindow yesNoWindow = YesNoWindow.Build(
               "確認",
               "神霊石" + App.core.gameInfoVO.paid_ap_power + "個を消費して" +
               "\nスタミナ" + App.core.gameInfoVO.paid_ap + "を回復しますか？",
               () =>
               {
                   App.proxy.paymentShopProxy.BuyAP(() =>
                   {
                   }, 
                   null);
               },
               null);

            WindowManager.OpenWithModal(yesNoWindow);
        }

        // 年齢別認証後にチャージに飛べるように表示
        public void OnClickPowerConfirmButton()
        {
            // Instantiates a fresh age-check shop window from the prefab on every tap.
            PaymentShopAgeWindow  window = Instantiate(_paymentShopWindowPrefab).GetComponent<PaymentShopAgeWindow>();
            WindowManager.OpenWithModal(window);
        }

        /// <summary>
        /// ユニットメニューボタンクリック.
        /// </summary>
        public void OnClickUnitMenuButton()
        {
            UnitMenuSceneController.Load();
        }

        /// <summary>
        /// ガチャメニューボタンクリック.
        /// </summary>
        public void OnClickGachaMenuButton()
        {
            GachaMenuSceneController.Load();
        }

		/// <summary>
		/// 拠点ボタンタップ
		/// </summary>
		public void OnClickHomeButton()
		{
			GardenSceneController.Load();
		}

        /// <summary>
        /// ショップボタンタップ
        /// </summary>
        public void OnClickShopButton()
        {
            ShopSceneController.Load();
        }

        /// <summary>
        /// クエストボタンタップ
        /// </summary>
        public void OnClickQuestButton()
        {
            // The quest window is created only once the quest list load calls back with data.
            App.proxy.questProxy.Load((List<QuestVO> questVOs) =>
            {
                MainQuestWindow window = Instantiate(_questWindowPreafab).GetComponent<MainQuestWindow>();
                window.Initialize(questVOs);
                WindowManager.OpenWithModal(window);
            });
        }

        /// <summary>
        /// ユニット生産メニューボタンクリック.
        /// </summary>
        public void OnClickProduceMenuButton()
        {
            ProduceMenuSceneController.Load();
        }
        /// <summary>
        /// 町へ戻るボタンタップ
        /// </summary>
        public void OnClickGoHomeButton()
        {
            GardenSceneController.Load();
        }

        /// <summary>
        /// ソロアタックのボタンタップ
        /// </summary>
        public void OnClickSoloButton()
        {
            // An assigned onClickSoloButtonAction replaces the default world map load.
            if (onClickSoloButtonAction != null)
            {
                onClickSoloButtonAction.Invoke();
            }
            else
            {
                OnClickSoloButtonDefault();
            }
        }

        /// <summary>
        /// チャットボタンタップ
        /// </summary>
        public void OnClickChatButton()
        {
            // The chat button only opens a notice and does not open _chatWindow.
            ConfirmWindow confirmWindow = ConfirmWindow.Build(
                "確認",
                "現在チャット機能が使えません。\n詳しくはお知らせをご確認ください。",
                null);

            WindowManager.OpenWithModal(confirmWindow);
        }

        /// <summary>
        /// ソロアタックのボタンタップ(デフォルトの動作)
        /// </summary>
        public void OnClickSoloButtonDefault()
        {
            WorldMapSceneController.Load();
        }

        /// <summary>
        /// Opens a new profile window instance, initialized before being shown modally.
        /// </summary>
        public void OnClickProfileButton()
        {
            ProfileWindow window = Instantiate(_profileWindowPreafab).GetComponent<ProfileWindow>();
            window.Initialize();
            WindowManager.OpenWithModal(window);
        }

        /// <summary>
        /// コンテンツボタンタップ
        /// </summary>
        public void OnClickContentButton()
        {
            // Taps during a running toggle animation are ignored until the flow completes.
            if( isMoving ){
                return;
            }

            isMoving = true;
            GoTweenFlow flow = new GoTweenFlow();

            var index = 0;

            // Iterating a RectTransform visits its direct children, so only the group's immediate
            // buttons move.
            foreach (Transform footerObjTransform in _footerButtonGroupRT)
            {
                RectTransform footerObjRT = footerObjTransform as RectTransform;

                // Each button keeps its y, and only its anchored x changes.
                float posY = footerObjRT.anchoredPosition.y;
                GoTween cellTween = null;

                // Direction comes from the state before this tap: shown buttons go to x 220, and
                // hidden ones return to 100.
                if (isShowFooterButtons)
                {
                    cellTween = footerObjRT.anchoredPositionTo(0.2f, new Vector3(HIDE_CONTENT_POS_X, posY, 0), GoEaseType.QuadOut);
                }
                else
                {
                    cellTween = footerObjRT.anchoredPositionTo(0.2f, new Vector3(SHOW_CONTENT_POS_X, posY, 0), GoEaseType.QuadOut);
                }

                // Each button starts 0.05 s after the previous one; with four buttons the last
                // starts at 0.15 s and the flow ends at 0.35 s.
                flow.insert(0.05f * index, cellTween);
                index++;
            }

            // The flag flips immediately, before the animation finishes.
            isShowFooterButtons = !isShowFooterButtons;
            flow.play();

            // On completion the guard is released and this one-off flow is destroyed.
            flow.setOnCompleteHandler(
               delegate (AbstractGoTween t)
               {
                   isMoving = false;
                   flow.destroy();
               });
        }

        /// <summary>
        /// ボタン表示
        /// </summary>
        public void ShowContentListButotns()
        {
            // Instant counterpart of the toggle: snaps every direct child to the shown x without
            // tweening.
            foreach (Transform footerObjTransform in _footerButtonGroupRT)
            {
                RectTransform footerObjRT = footerObjTransform as RectTransform;

                float posY = footerObjRT.anchoredPosition.y;
                footerObjRT.anchoredPosition = new Vector3(SHOW_CONTENT_POS_X, posY, 0);
            }

            // Keeps the toggle state in step, so the next content tap hides the buttons.
            isShowFooterButtons = true;
        }

        /// <summary>
        /// ボタン非表示
        /// </summary>
        public void HideContentListButotns()
        {
            // Snaps every direct child to the hidden x at once, without tweening.
            foreach (Transform footerObjTransform in _footerButtonGroupRT)
            {
                RectTransform footerObjRT = footerObjTransform as RectTransform;

                float posY = footerObjRT.anchoredPosition.y;
                footerObjRT.anchoredPosition = new Vector3(HIDE_CONTENT_POS_X, posY, 0);
            }

            // Keeps the toggle state in step, so the next content tap shows the buttons again.
            isShowFooterButtons = false;
        }

        #endregion

        #region public

        public ChatWindow chatWindow
        {
            get { return _chatWindow; }
        }

        /// <summary>
        /// 顔アイコンと戻るボタンの表示を切り替える
        /// </summary>
        public void SwitchHomeAndFavoriteUnitButton(bool showFavoriteUnit)
        {
            // The face icon and the return button are shown alternately, never both.
            _profileFaceIcon.gameObject.SetActive(showFavoriteUnit);
            _returnButton.gameObject.SetActive(!showFavoriteUnit);
        }

        /// <summary>
        /// 戻るボタンのアクションを登録する
        /// </summary>
        public void SetOnClickReturnButton(Action onClickReturnButton)
        {
            // A null action restores the face icon; otherwise the return button replaces it.
            if (onClickReturnButton == null)
            {
                _profileFaceIcon.gameObject.SetActive(true);
                _returnButton.gameObject.SetActive(false);
            }
            else
            {
                _profileFaceIcon.gameObject.SetActive(false);
                _returnButton.gameObject.SetActive(true);
                // Clearing listeners first leaves exactly one callback, the latest one passed in.
                _returnButton.onClick.RemoveAllListeners();
                _returnButton.onClick.AddListener(() =>
                {
                    onClickReturnButton.Invoke();
                });
            }
        }

        public void OnClickRaidHelpButton()
        {
            // The help marker opens the raid menu on its room list.
            OpenRaidMenuScreen( RaidMenuScreen.Menu.ROOM_LIST );
        }
        public void OpenRaidMenuScreen( RaidMenuScreen.Menu menu )
        {
            // The raid menu screen is built only after the enemy list load calls back, and it is
            // opened through ScreenManager rather than WindowManager.
            App.proxy.matchingProxy.LoadOpenPossibleEnemyList((List<EnemyPopVO> enemyPopVOList) =>
            {
                RaidMenuScreen windowCanvas = Instantiate(_raidMenuScreen).GetComponent<RaidMenuScreen>();
                windowCanvas.Initialize( enemyPopVOList, menu );
                ScreenManager.Open(windowCanvas);
            });
        }

        /// <summary>
        /// サポートユニットの顔アイコンをセットする
        /// </summary>
        public void SetSupportUnitFaceIconAsync(){
            // Passes the player's favorite_appearance_code to the face icon.
            _profileFaceIcon.SetUnitFaceIcon( App.core.playerVO.favorite_appearance_code);
        }

        public void InKeyRingScreen(bool isActive)
        {
            // Shows or hides the home button together with the entire footer object.
            _homeGO.SetActive(isActive);
            footerGO.SetActive(isActive);
        }

        #endregion
    }
}
