/*
 * Runs the waiting room for a raid recruitment. Initialize fills the boss panel, starts periodic
 * polling, watches the MatchingVO status and member list, and wires up sending and receiving
 * stamps. Each join redraws the lamps and list rows, and an incoming stamp is matched to its
 * sender's row. Cancel, status 5, app pause, timeout and a failed battle start all go through
 * QuitRoom, which drops the subscriptions and the stamp handler before asking the server to quit
 * and returning to an earlier screen with a confirm window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Util;
using Jalriren.Sound;
using UniRx;

namespace Scenes.Matching
{
	public class RecruitRoomScreen : ScreenBase
	{
		/// <summary>
		/// SLEEP and UNCONNECTED stop Count_Time and stop the connection-error handler from
		/// quitting a second time.
		/// </summary>
		private enum State
		{
			NORMAL = 1,
			UNCONNECTED = 2,
			SLEEP = 3
		}

		public override Action onReturnClick
		{
			get
			{
				return this.OnClickCancelButton;
			}
		}

		public override bool tapModalToClose
		{
			get
			{
				return false;
			}
		}

		// 募集ルームの情報
		private MatchingVO _matchingVO;

		// 定期通信のループを停止するTimer
		private IDisposable _pollSubscription;

		// Matchingの状態を監視するSubscription
		private IDisposable _stateSubscription;

		// RaidPlayerVO(募集ルームのユーザを監視)
		private IDisposable _joinSubscription;

		[SerializeField]
		private RequirePlayerLamps _playerLamps;

		[SerializeField]
		private RawImage	_difficultyImage;

		[SerializeField]
		private EnemyUnitIcon	_enemyUnitIcon;

		[SerializeField]
		private Text	_bossNameText;

		[SerializeField]
		private Text	_requireAPText;

		[SerializeField]
		private GameObject	_raidPlayerListItemPrefab;

		[SerializeField]
		private Transform	_raidPlayerListParent;

		/// <summary>
		/// Wall-clock start as milliseconds since the top of the hour, from 0 to 3,599,999;
		/// Count_Time moves it back an hour when the clock wraps past the hour.
		/// </summary>
		private float fStartTime;	//開始時間をミリ秒単位で保持する

		[SerializeField]
		private Text _restTimeText;

		[SerializeField]
		private StampModule _stampModule;

		/// <summary>
		/// Seconds left when Initialize ran. Count_Time subtracts the elapsed time from it each
		/// frame without changing it, and sets it to 0 only on timeout.
		/// </summary>
		private ReactiveProperty<float> _restTime = new ReactiveProperty<float>(0f);

		private State _state = State.NORMAL;

		[SerializeField]
		private SEContainer _stampSE;

		[SerializeField]
		private SEContainer _matchingSE;

		private List<RaidPlayerListItem> _createdListItem = new List<RaidPlayerListItem>();

		private void Update()
		{
			this.Count_Time();
		}

		private void OnConnectionErrorCallback()
		{
			// Only the first failure leaves the room; later calls while sleeping or disconnected
			// do nothing.
			if (_state == State.SLEEP || _state == State.UNCONNECTED)
			{
				return;
			}
			_state = State.UNCONNECTED;
			QuitRoom("募集が中断されました");
		}

		public void Initialize(MatchingVO matchingVO)
		{
			this._matchingVO = matchingVO;
			_state = State.NORMAL;
			this.SetBossInfo();
			this.SetPollTimer();
			//募集が開始されているならオーバーレイを隠す
			SceneLoader.Instance.QuitOverlay(true);

			_restTime.Value = _matchingVO.left_sec;
			DateTime currentTime = DateTime.Now;
			// Hours are dropped, so 10:02:03.500 gives 123,500.
			this.fStartTime = ((currentTime.Minute * 60) * 1000) + (currentTime.Second * 1000) + (currentTime.Millisecond);

			//募集コストの更新
			_requireAPText.text = matchingVO.enemyPopVO.required_ap.ToString();

			_playerLamps.InstantiatePlayerLamps(matchingVO);

			// マッチングが切れた時の処理
			if (_stateSubscription != null)
			{
				// Disposing the earlier status subscription keeps a repeated Initialize from
				// leaving two handlers that would each quit the room.
				_stateSubscription.Dispose();
				_stateSubscription = null;
			}

			_stateSubscription = _matchingVO.status.Subscribe(a =>
				{
					// On status 5 it closes open windows, closes and clears the current matching's
					// channel, then quits.
					if (a == 5)
					{
						//募集が中断された時はモーダルウインドウが立っていることがあるので
						//画面遷移する前に閉じておく。
						WindowManager.CloseAllWindow();

						if (App.core.currentMatchingVO != null)
						{
							App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
							App.core.currentMatchingVO = null;
						}

						QuitRoom("募集が中断されました");
					}
				});

			if (_joinSubscription != null)
			{
				_joinSubscription.Dispose();
				_joinSubscription = null;
			}

			// The rows are built here once, because the count subscription below reacts only to
			// later changes.
			UpdateScrollView();
			_joinSubscription = _matchingVO.raidPlayers.ObserveCountChanged().Subscribe(_ => this.OnOtherPlayerJoin());

			App.proxy.fayeProxy.onStampReceive = ReceivePlayerStamp;

			this._stampModule.Initialize(
				App.core.stampMasters.Values.ToList(),
				(StampMasterVO stampMaster) => App.proxy.matchingProxy.Stamp(stampMaster.name));
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// Going to the background leaves the room unless a disconnect already did; SLEEP then
			// halts Count_Time.
			if( pauseStatus && this._state != State.UNCONNECTED )
			{
				this._state = State.SLEEP;
				this.QuitRoom("募集が中断されました");
			}
		}


		private void SetBossInfo()
		{
			this._enemyUnitIcon.SetFaceIcon(_matchingVO.enemyPopVO.enemyUnitMaster);
			this._bossNameText.text = _matchingVO.enemyPopVO.enemyUnitMaster.name;
			this._difficultyImage.texture = SceneLoader.Instance.uiAssets._raidDifficultyIcons[_matchingVO.difficulty];
		}

		private void SetPollTimer()
		{
			float hourseconds = App.core.gameInfoVO.matching_poll_interval;

			// Polls every matching_poll_interval seconds and ignores the reply; AddTo also ends
			// the timer when this object is destroyed.
			this._pollSubscription = Observable.Interval(TimeSpan.FromSeconds(hourseconds)).Subscribe(n => {
				App.proxy.matchingProxy.poll(null, www => { });
			}).AddTo(this);
		}

		private void OnOtherPlayerJoin()
		{
			_matchingSE.PlaySE();
			_matchingVO.member_count = _matchingVO.raidPlayers.Count;
			this._playerLamps.InstantiatePlayerLamps(_matchingVO);
			this.UpdateScrollView();
		}

		private void UpdateScrollView()
		{
			// Rebuilds every row; idx is the player's position in raidPlayers, starting at 0.
			ClearScrollView();

			int idx = 0;
			foreach (RaidPlayerVO playerVO in _matchingVO.raidPlayers)
			{
				RaidPlayerListItem listItem = GameObject.Instantiate(_raidPlayerListItemPrefab).GetComponent<RaidPlayerListItem>();
				listItem.Initialize(playerVO, idx);
				listItem.transform.SetParent(_raidPlayerListParent, false);

				_createdListItem.Add(listItem);
				++idx;
			}
		}

		private void ClearScrollView()
		{
			_createdListItem.Clear();

			// Destroy takes effect at the end of the frame, so the old rows are still children
			// while the new ones are added.
			foreach (Transform t in _raidPlayerListParent)
			{
				GameObject.Destroy(t.gameObject);
			}
		}

		public void OnClickBattleStartButton()
		{
			// Success also requires App.core.currentRaidBattle to be set; if it is null, the
			// result is treated as a failure.
			App.proxy.battleProxy.EnemyPop(_matchingVO.enemyPopVO.code, _matchingVO.raidPlayers.Count, (int mode_num) =>
				{
					if (App.core.currentRaidBattle != null)
					{
						if (_pollSubscription != null)
						{
							_pollSubscription.Dispose();
							_pollSubscription = null;
						}

						App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id);

						App.core.currentRaidBattle.LoadScene();
					}
					else
					{
						QuitRoom ("戦闘開始に失敗しました。","エラー");
					}
				}, www =>
				{
					QuitRoom("戦闘開始に失敗しました。","エラー");
				});
		}

		private void QuitRoom(string mes, string titleMes = "確認")
		{
			// Subscriptions are dropped first so no status, join or poll callback fires while the
			// quit request is pending.
			DisposeSubscriptions();

			//募集が中断された時はモーダルウインドウが立っていることがあるので
			//画面遷移する前に閉じておく。
			WindowManager.CloseAllWindow();

			// If the quit request fails, the matching channel is closed here, and the player
			// returns to the earlier screen either way.
			App.proxy.matchingProxy.Quit(() =>
			{
				ReturnPreScreen(mes,titleMes);
			}, (www) =>
			{
				if (App.core.currentMatchingVO != null)
				{
					App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
				}
				ReturnPreScreen(mes,titleMes);
			});
		}

		private void ReturnPreScreen(string mes,string titleMes = "確認")
		{
			ScreenBase newScreen = ScreenManager.GetPreScreen(2);

			ScreenManager.Open(newScreen, false, false, true);
			WindowManager.OpenWithModal(ConfirmWindow.Build(titleMes, mes), true);
		}

		private void ReceivePlayerStamp(int player_id, string stamp_name)
		{
			// Stamps from players with no row are dropped; the row supplies the sender's
			// partyOrder for the balloon.
			RaidPlayerListItem senderItem = _createdListItem.FirstOrDefault(a => a.playerVO.id == player_id);
			if (senderItem == null)
			{
				return;
			}

			this._stampSE.PlaySE();
			_stampModule.ShowStampBalloon(player_id, stamp_name, senderItem.partyOrder);
		}

		public void OnClickCancelButton()
		{
			QuitRoom("募集を中断しました。");
		}

		private void DisposeSubscriptions()
		{
			if (_stateSubscription != null)
			{
				_stateSubscription.Dispose();
				_stateSubscription = null;
			}

			if (_joinSubscription != null)
			{
				_joinSubscription.Dispose();
				_joinSubscription = null;
			}

			if (_pollSubscription != null)
			{
				_pollSubscription.Dispose();
				_pollSubscription = null;
			}

			this._createdListItem.Clear();
			App.proxy.fayeProxy.onStampReceive = null;
			// ルームを抜ける際、Overlayが消えていない場合は表示する
			SceneLoader.Instance.EnterOverlay(true);
		}
		#region タイマーメソッド
			private void Count_Time()
		{

			//起動中のまま残り時間を超えたかユーザーが終了した場合
			if ((_state == State.SLEEP || _state == State.UNCONNECTED) || _restTime.Value <= 0)
			{
				return;
			}
			//カウントダウン中の処理
			float restTime_s;
			DateTime currentTime = DateTime.Now;
			int ip_m = (currentTime.Minute * 60) * 1000;//分をミリ秒に変換
			int ip_s = (currentTime.Second) * 1000;//秒をミリに変換
			int ip_ms =  (currentTime.Millisecond);//ミリ秒を取得
			restTime_s = ip_m + ip_s + ip_ms;

			//前分に修正
			if(restTime_s < this.fStartTime)
			{
				this.fStartTime -= 3600000f;
			}

			//残り時間＝残り時間-((現在時刻)-(開始時間))/1000
			float disTime = this._restTime.Value - ((restTime_s - this.fStartTime) / 1000);
			if (disTime < 0)
			{
				disTime = 0;
			}

			//制限時間がゼロより上が前提
			if ((0 < this._restTime.Value) && (disTime == 0f))
			{
				this._restTime.Value = 0;
				//時間超過で解散
				QuitRoom("時間切れのため、パーティを解散しました。");
			}
			this._restTimeText.text = Jalriren.Util.Utils.ConvertSecToTimeString(disTime, false, true);
		}
		#endregion
		}
}
