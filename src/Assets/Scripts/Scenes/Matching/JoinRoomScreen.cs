/*
 * Runs the waiting screen for a joined matching room: it shows the boss, counts down the time
 * left, lists the joined players and relays stamps. Initialize wires everything up: it starts a
 * repeating server poll, seeds the countdown from left_sec, and subscribes to the room's status
 * and player count. It also routes incoming stamps to the list items. Update advances the
 * countdown from the wall clock. Every way out (timeout, disconnect, pause, the cancel button, a
 * room status change) funnels into Cancel, which disposes the subscriptions and returns to the
 * previous screen. _state stops Update and the disconnect handler from acting once the screen is
 * asleep or disconnected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.Util;
using Jalriren.VO;
using JetBrains.Annotations;
using Scenes.Shared;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching {
public class JoinRoomScreen : ScreenBase {
    
    /// <summary>
    /// Room data set by Initialize; its status and raidPlayers streams drive the subscriptions
    /// below.
    /// </summary>
    private MatchingVO _matchingVO;
    /// <summary>
    /// Seconds left at the moment fStartTime was taken; set to 0 on expiry so Update returns early
    /// afterwards.
    /// </summary>
    private readonly ReactiveProperty<float> _restTime = new ReactiveProperty<float>(0);
    /// <summary>
    /// The three subscriptions below are released together by DisposeSubscriptions.
    /// </summary>
    private IDisposable _pollSubscription;
    private IDisposable _stateSubscription;
    private IDisposable _joinSubscription;
    /// <summary>
    /// Reset to NORMAL by Initialize; SLEEP and UNCONNECTED make Update and the disconnect handler
    /// return early.
    /// </summary>
    private State _state = State.NORMAL;
    
    [SerializeField]
    private RequirePlayerLamps _playerLamps;
    [SerializeField]
    private RawImage _difficultyImage;
    [SerializeField]
    private EnemyUnitIcon _enemyUnitIcon;
    [SerializeField]
    private Text _bossNameText;
    [SerializeField]
    private Text _restTimeText;
    [SerializeField]
    private GameObject _raidPlayerListItemPrefab;
    [SerializeField]
    private Transform _raidPlayerListParent;
    [SerializeField]
    private StampModule _stampModule;
    
    [SerializeField]
    private SEContainer _stampSE;
    [SerializeField]
    private SEContainer _matchingSE;

    /// <summary>
    /// Milliseconds past the start of the hour when the countdown was seeded, in the same units as
    /// the value Update computes.
    /// </summary>
    private float fStartTime;

    /// <summary>
    /// Items built by UpdateScrollView; ReceivePlayerStamp searches this to place stamp balloons.
    /// </summary>
    private List<RaidPlayerListItem> _createdListItem = new List<RaidPlayerListItem>();
    
    private enum State {
        NORMAL = 1,
        UNCONNECTED,
        SLEEP
    }
    
    [NotNull]
    public override Action onReturnClick {
        get {
            return OnClickCancelButton;
        }
    }

    public override bool tapModalToClose {
        get {
            return false;
        }
    }

    private void Update() {
        if (this._state == State.SLEEP || this._state == State.UNCONNECTED)
            return;
        if ((double) this._restTime.Value <= 0.0)
            return;
        // Milliseconds since the top of the current hour, from 0 to 3,599,999.
        int nowMs = DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond;
        float now = nowMs;
        // If the hour rolled over, the start is moved back one hour. Example: start 59:50.000 =
        // 3,590,000; now 00:05.000 = 5,000, so start becomes -10,000 and the elapsed time is
        // 15,000 ms.
        if (now < this.fStartTime)
            this.fStartTime -= 3.6E+06f;
        // Seconds left = seconds at start minus elapsed seconds, e.g. 60 − 15,000/1000 = 45,
        // clamped below at 0.
        float remaining = (float)((double) this._restTime.Value - ((double) now - (double) this.fStartTime) / 1000.0);
        if ((double) remaining < 0.0)
            remaining = 0.0f;
        // Fires once, because zeroing _restTime makes the check above return on later frames.
        if ((double) this._restTime.Value > 0.0 && (double) remaining == 0.0) {
            this._restTime.Value = 0.0f;
            this.Cancel("時間切れのため、パーティが解散されました", false, false);
        }
        this._restTimeText.text = Utils.ConvertSecToTimeString(remaining, false, true);
    }

    private void OnConnectionErrorCallback() {
        if (this._state == State.SLEEP || this._state == State.UNCONNECTED)
            return;
        // Marked before cancelling so repeated errors or a later pause do nothing.
        this._state = State.UNCONNECTED;
        this.Cancel("通信が切れました", false, false);
    }

    public void Initialize(MatchingVO matchingVO) {
        this._matchingVO = matchingVO;
        this._state = State.NORMAL;
        this.SetBossInfo();
        this.SetPollTimer();
        // Paired with the EnterOverlay call in DisposeSubscriptions.
        SceneLoader.Instance.QuitOverlay(true);
        this._restTime.Value = (float)this._matchingVO.left_sec;
        this.fStartTime = (float)(DateTime.Now.Minute * 60 * 1000 + DateTime.Now.Second * 1000 + DateTime.Now.Millisecond);
        // Drops any earlier handler so a second Initialize does not stack status callbacks.
        if (this._stateSubscription != null) {
            this._stateSubscription.Dispose();
            this._stateSubscription = (IDisposable)null;
        }
        this._playerLamps.InstantiatePlayerLamps(matchingVO);
        // Status 5 closes all windows and the room channel, then cancels with kick_or_quit true,
        // so no server cancel is sent. Status 3 only reaches MatchBattleJoinStart.
        this._stateSubscription = this._matchingVO.status.Subscribe<int>((status => {
            if (status == 5) {
                WindowManager.CloseAllWindow();
                if (App.core.currentMatchingVO != null) {
                    App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
                    App.core.currentMatchingVO = null;
                }
                this.Cancel("募集が中断されました", true, false);
            }
            if (status != 3)
                return;
            this.MatchBattleJoinStart();
        }));
        if (this._joinSubscription != null) {
            this._joinSubscription.Dispose();
            this._joinSubscription = (IDisposable)null;
        }
        // Called directly because the subscription passes false to ObserveCountChanged, so it
        // reports only later changes and not the current count.
        this.OnOtherPlayerJoin();
        this._joinSubscription = this._matchingVO.raidPlayers.ObserveCountChanged(false).Subscribe<int>((_ => this.OnOtherPlayerJoin()));
        // Requires App.core.currentMatchingVO to be non-null here.
        App.core.currentMatchingVO.isJoinRoomSceneLoaded.Value = true;
        // Stamps arrive here until DisposeSubscriptions clears the callback.
        App.proxy.fayeProxy.onStampReceive = new Action<int, string>(ReceivePlayerStamp);
        this._stampModule.Initialize(App.core.stampMasters.Values.ToList<StampMasterVO>(), (stampMaster => App.proxy.matchingProxy.Stamp(stampMaster.name, null)));
    }

    private void OnApplicationPause(bool pauseStatus) {
        if (this._state == State.UNCONNECTED)
            return;
        if (pauseStatus) {
            this._state = State.SLEEP;
            // Any pause leaves the room; resuming does not rejoin.
            this.Cancel("募集が中断されました", false, true);
        }
    }

    private void SetBossInfo() {
        this._enemyUnitIcon.SetFaceIcon(this._matchingVO.enemyPopVO.enemyUnitMaster);
        this._bossNameText.text = this._matchingVO.enemyPopVO.enemyUnitMaster.name;
        // difficulty indexes the icon array directly and must be within its range.
        this._difficultyImage.texture = (Texture)SceneLoader.Instance.uiAssets._raidDifficultyIcons[this._matchingVO.difficulty];

    }

    private void SetPollTimer() {
        // Polls every matching_poll_interval seconds and ignores the response; AddTo also ends the
        // poll when this component is destroyed.
        this._pollSubscription = Observable.Interval(TimeSpan.FromSeconds((double)App.core.gameInfoVO.matching_poll_interval)).Subscribe<long>((n => App.proxy.matchingProxy.poll(null, (www => {})))).AddTo((Component)this);
    }

    /// <summary>
    /// Runs on every count change as well as once from Initialize, playing the sound and rebuilding
    /// the lamps and list each time.
    /// </summary>
    private void OnOtherPlayerJoin() {
        this._matchingSE.PlaySE();
        this._matchingVO.member_count = this._matchingVO.raidPlayers.Count;
        this._playerLamps.InstantiatePlayerLamps(this._matchingVO);
        this.UpdateScrollView();
    }

    private void UpdateScrollView() {
        this.ClearScrollView();
        int index = 0;
        foreach (RaidPlayerVO raidPlayerVo in (Collection<RaidPlayerVO>)this._matchingVO.raidPlayers) {
            // The index passed to the item is the player's position in raidPlayers.
            RaidPlayerListItem listItem = UnityEngine.Object.Instantiate<GameObject>(this._raidPlayerListItemPrefab).GetComponent<RaidPlayerListItem>();
            listItem.Initialize(raidPlayerVo, index);
            ((Component)listItem).transform.SetParent(this._raidPlayerListParent, false);
            this._createdListItem.Add(listItem);
            ++index;
        }
    }

    private void ClearScrollView() {
        // Cleared first so ReceivePlayerStamp cannot match items that are being destroyed.
        this._createdListItem.Clear();
        foreach (Transform transform in this._raidPlayerListParent)
            UnityEngine.Object.Destroy(transform.gameObject);
    }
    
    private void Cancel(string mes, bool kick_or_quit, bool over_suspend) {
        // Disposed first so status or join handlers cannot fire while the screen is leaving.
        this.DisposeSubscriptions();
        if (kick_or_quit) {
            this.ReturnPreScreen(mes, "確認");
        } else {
            Action returnWithCloseCh = (() => {
                this.ReturnPreScreen(mes, "確認");
                if (App.core.currentMatchingVO == null)
                    return;
                App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
                App.core.currentMatchingVO = null;
            });
            // Success and failure both run the same action, so the player always returns and the
            // channel is closed whatever the server answers.
            App.proxy.matchingProxy.Cancel(returnWithCloseCh, (_ => returnWithCloseCh()));
        }
    }

    private void ReturnPreScreen(string mes, string titleMes = "確認") {
        ScreenBase preScreen = ScreenManager.GetPreScreen(2);
        // Opens the screen returned by GetPreScreen(2), then shows mes over it in a modal confirm
        // window titled titleMes.
        ScreenManager.Open(preScreen, false, false, true);
        WindowManager.OpenWithModal(ConfirmWindow.Build(titleMes, mes, null), true);
    }

    public void OnClickCancelButton() {
        this.Cancel("部屋を抜けました", false, false);
    }

    private void MatchBattleJoinStart() {
        Utils.Log("JoinRoomSceneController.MatchBattleJoinStart()", Utils.LogLevel.INFO, false);
    }

    private void ReceivePlayerStamp(int player_id, string stamp_name) {
        // A stamp from a player with no list item is dropped; the balloon is placed using the
        // item's partyOrder.
        RaidPlayerListItem raidPlayerListItem = this._createdListItem.FirstOrDefault<RaidPlayerListItem>((item => item.playerVO.id == player_id));
        if (raidPlayerListItem == null)
            return;
        this._stampSE.PlaySE();
        this._stampModule.ShowStampBalloon(player_id, stamp_name, raidPlayerListItem.partyOrder);
    }

    private void DisposeSubscriptions() {
        if (this._stateSubscription != null) {
            this._stateSubscription.Dispose();
            this._stateSubscription = (IDisposable)null;
        }
        if (this._joinSubscription != null) {
            this._joinSubscription.Dispose();
            this._joinSubscription = (IDisposable)null;
        }
        if (this._pollSubscription != null) {
            this._pollSubscription.Dispose();
            this._pollSubscription = (IDisposable)null;
        }
        // Only the references are cleared; the list's GameObjects stay until ClearScrollView runs.
        this._createdListItem.Clear();
        App.proxy.fayeProxy.onStampReceive = null;
        SceneLoader.Instance.EnterOverlay(true);
    }
}
}
