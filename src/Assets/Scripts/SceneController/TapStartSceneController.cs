/*
 * Controls the title scene where a player starts the game. Tapping the screen logs in an existing
 * player. When no UUID is stored, the tap instead leads through a terms window, a backup login
 * window and a confirmation before a new player is created. Every create-or-login path goes
 * through PlayerCreateOrLogin, which first asks ServerConfig for the access point using this
 * build's version and build number. Other buttons enter or issue transfer codes, show information
 * and support pages in a web view, or open a cache-clear window, while Update and the skip button
 * end the logo splash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Sound;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Experimental.Director;
using Facebook.Unity;
using System;
using UniRx;
using TwitterKit.Unity;
using Scenes.Development;
using Scenes.Shared;

namespace Jalriren.SceneController
{
	public class TapStartSceneController : SceneControllerBase
	{
		public override string sceneName { get { return "TapStart"; } }
		public override string bgmName { get { return bgmNone; } }
		public override SceneControllerBase.DisplayType displayType { get { return SceneControllerBase.DisplayType.Title; } }

		[SerializeField] Text clientVersion;
		[SerializeField] Text playerId;
		[SerializeField] Button debugStartButton;
		[SerializeField] TermsWindow _termsWindow;
		[SerializeField] InputHangOverCodeWindow _inputHangOverCodeWindow;
		[SerializeField] GameObject _nowCacheClearingWindow;
		[SerializeField] GameObject _cacheClearWindowPrefab;
		[SerializeField] GameObject _backupLoginWindowPrefab;

		[SerializeField] BGMData _titleBGM;
		[SerializeField] SEContainer _titleTapSE;
		[SerializeField] SEContainer _decideSE;
		[SerializeField] VoiceContainer[] _titleVoice;

		private Boolean _isClicked = false;

		/// <summary>
		/// Returns to this scene from elsewhere: BGM stops, the screen blacks out, cached scenes
		/// are dropped and TapStart is loaded; before the scene is entered, the time scale is reset
		/// to 1, asset bundle cancelling is cleared and the screen fades back in.
		/// </summary>
		public static void Load()
		{
			SoundManager.Instance.StopBGM();

			SceneLoader.Instance.blackOutInLayer.BlackOut(() => {
				App.sceneLoader.ClearCachedScenes();
				App.sceneLoader.LoadSceneAsync(
					newSceneName: "TapStart",
					assetBundleLoadCallback: null,
					beforeEnterCallback: (c) => {
						Time.timeScale = 1;
						App.core.isCancelLoadAssetBundle = false;
						SceneLoader.Instance.blackOutInLayer.BlackIn();
					}
				);
			});
		}

		override protected void Start()
		{
			// Facebookログインボタンの初期化
			InitializeFacebookLoginButton ();
			// Twitterログインボタンの初期化
			InitializeTwitterLoginButton ();

			// The debug start button appears only in development builds.
			debugStartButton.gameObject.SetActive(App.Instance.IsDevelopmentBuild);
			SceneLoader.Instance.QuitOverlay(false);
			VersionChecker versionChecker = GetComponent<VersionChecker>();

			_isClicked = false;

			// A zero ID is treated as no player and hides the label; any other ID is padded to
			// nine digits, e.g. 1234 shows as ID:000001234.
			if (PlayerID.Instance.playerID == 0) {
				playerId.gameObject.SetActive (false);
			} else {
				playerId.text = "ID:" + PlayerID.Instance.playerID.ToString().PadLeft(9, '0');
			}
			clientVersion.text = "ver " + versionChecker.GetVersion() + "(" + versionChecker.GetBuildNumber() + ")";
		}

		public override event Action onBeforeQuit;
		public override event Action onQuitComplete;

		/// <summary>
		/// After the quit events, the scene's children are reset to the tap-start layout: debug
		/// login hidden, and panel, logo and skip button shown.
		/// </summary>
		public override void Quit()
		{
			if (onBeforeQuit != null)
			{
				onBeforeQuit();
			}
			onQuitComplete();

			gameObject.transform.Find("DebugLogin").gameObject.SetActive(false);
			gameObject.transform.Find("Panel").gameObject.SetActive(true);
			gameObject.transform.Find("Logo").gameObject.SetActive(true);
			gameObject.transform.Find("SkipButton").gameObject.SetActive(true);

			transition.Quit(true);
		}

		override protected void Update()
		{
			base.Update();

			////Logoのアニメーションが停止したかどうか確認し、アニメーオフ
			UnityEngine.Animator logoAnime = this.gameObject.FindDeep("Logo", true).GetComponent<Animator> ();

			// Runs every frame: once the logo's first layer has played through (normalizedTime of
			// 1 or more), the splash is ended as if skip had been pressed; after that the logo is
			// inactive and this check no longer fires.
			if ( logoAnime != null && logoAnime.gameObject.activeSelf == true) {
				if (logoAnime.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
					StopSplashAnimation ();

					GameObject skipButtonObj = GameObject.Find ("SkipButton");
					if (skipButtonObj != null) {
						skipButtonObj.SetActive (false);
					}
				}
			}
		}

		// 開発用ログイン（UUID入力の画面を開く）
		public void OnClickDebugLogin()
		{
			// Ends the splash first, which also starts the title BGM, before the debug login panel
			// is shown.
			StopSplashAnimation();

			// タップスタート用の要素を消す
			this.gameObject.FindDeep ("Panel", false).SetActive (false);

			// UUIDを入力してデバッグログイン
			var debugLogin = this.gameObject.FindDeep ("DebugLogin", true).GetComponent<DebugLogin>();
			debugLogin.gameObject.SetActive ( true );
		}

		// Facebookログイン
		public void OnClickFacebookLogin()
		{
			var perms = new List<string>();
			// Logs in with an empty read-permission list; FacebookLoginCallback then continues to
			// player creation or login.
			FB.LogInWithReadPermissions(perms, FacebookLoginCallback);
		}

		// Twitterログイン
		public void OnClickTwitterLogin()
		{
			Twitter.LogIn(TwitterLoginComplete, TwitterLoginFailure);
		}

		public void OnClick()
		{
			// StopDoubleClick holds _isClicked for 0.5 s, so repeated taps within that time are
			// ignored.
			if (!_isClicked) {
				StartCoroutine (this.StopDoubleClick ());
				this.PlayerCreateOrLoginWithModal();
			}
		}
			
		private void PlayerCreateOrLoginWithModal()
		{
			//UUIDが空の場合T&Cをだす
			if (string.IsNullOrEmpty (SavableSingleton<LoginID>.Instance.uuid)) {
				_decideSE.PlaySE (); //SE

				// Agreeing to the terms opens the backup login window; declining only closes the
				// terms.
				var terms = Instantiate(_termsWindow.gameObject).GetComponent<TermsWindow>();
				terms.onClickAgree = OpenBackupLoginWindow;
				WindowManager.OpenWithModal(terms);
			} else {
				//登録済みプレイヤーはモーダルウィンドウなし
				this.PlayTitleSEAndVoice();
				// The title sound was just played here, so PlayerCreateOrLogin is told not to play
				// it again.
				this.PlayerCreateOrLogin (false);
			}
		}

		private IEnumerator StopDoubleClick()
		{
			_isClicked = true;
			yield return new WaitForSeconds (0.5f);
			_isClicked = false;
		}

		/// <summary>
		/// 引き継ぎボタン押下処理
		/// </summary>
		public void OnClickTransferButton ()
		{
			// プレイヤー登録がない時だけデータ引き継ぎダイアログを出す
			if (string.IsNullOrEmpty (SavableSingleton<LoginID>.Instance.uuid)) {
				// Without a UUID the player may enter a transfer code; with one, a new code is
				// issued for this player instead.
				this.Transfer();
			} else {
				this.GenerateTransferCode();
			}
		}

		/// <summary>
		/// お知らせボタン押下処理
		/// </summary>
		public void OnClickInformation ()
		{
			// Records the time the information was seen before opening the page.
			SavableSingleton<LoginID>.Instance.TouchLastSeenInformationAt ();

			var url = ServerConfig.Instance.siteHost + "/informations";
			App.webView.Show (url, "お知らせ");
		}

		// 入力ダイアログを開く
		private void OpenInputCodeDialog()
		{
			var yesno = YesNoWindow.Build(
				title: "データの引き継ぎについて",
				message: "機種変更コードでデータの引き継ぎを行ってからゲームを開始する場合、\n「いいえ」をタップして画面右下の\n「引き継ぎ」ボタンから引き継ぎを行ってください。\n\nデータ引き継ぎを行わず、新しくプレイヤーを作成しますか？\n\n<color=red>※プレイヤー作成後は機種変更コードの入力およびデータ引き継ぎはできません。</color>",
				onYes: () => {
					// Choosing yes creates a new player; no just closes the dialog so the transfer
					// button can be used.
					this.PlayerCreateOrLogin (true);
				},
	
				yesText: "はい",
				noText: "いいえ");

			WindowManager.OpenWithModal(yesno);

		}

		// プレイヤー作成 or ログイン
		// 詳細
		// UUIDなし:プレイヤー作成の処理
		// UUIDあり:ログインの処理
		private void PlayerCreateOrLogin(bool playSound = true)
		{
			// タイトルSEの再生
			if (playSound) {
				this.PlayTitleSEAndVoice ();
			}

			// The access point is fetched first. CanLogin then picks between UUID login and
			// CreatePlayer with the returned URL; UUID login hides the tap panel, tracks the login
			// and completes initialization.
			GetAccessPoint(url => {
				if (SavableSingleton<LoginID>.Instance.CanLogin())
				{
					Debug.Log("uuid found, start to login");
					// UUID記録済みはログインする
					App.Instance.UuidLoginStart(() => {
						this.gameObject.FindDeep("Panel", false).SetActive(false);

						AppsFlyerManager.Instance.trackLogin();

						App.Instance.OnInitializeComplete();
					});
				}
				else
				{
					Debug.Log("uuid not found, start to create player");
					// UUIDがないのでプレイヤー登録
					App.Instance.CreatePlayer(url);
				}
			});
		}

		/// <summary>
		/// 「スキップ」ボタン押下処理
		/// </summary>
		public void OnClickSkipSplash()
		{
			StopSplashAnimation();

			//押したボタンを消す
			GameObject skipButtonObj = GameObject.Find ("SkipButton");
			if (skipButtonObj != null) {
				skipButtonObj.SetActive (false);
			}
		}

		/// <summary>
		/// タイトルSEの再生
		/// </summary>
		private void PlayTitleSEAndVoice()
		{
			//タイトルSE
			this._titleTapSE.PlaySE ();

			//タイトルボイスー
			int voiceNum = UnityEngine.Random.Range (0, 4);
			if (this._titleVoice.Length > voiceNum) {
				this._titleVoice[voiceNum].PlayVoice ();
			}

			//BGM,フェードアウトして再生
			string nextBGMName = _titleBGM.audioClip.name;
			// The current BGM fades out over 2 seconds into the title BGM, which is named by its
			// clip.
			SoundManager.Instance.bgmPlayer.FadeOut (nextBGMName, 2f);
		}

		//ログインの確認ウィンドありバージョン開く処理
		public void OpenBackupLoginWindow()
		{
			var window = Instantiate(_backupLoginWindowPrefab).GetComponent<BackupLoginWindow>();

			// The window's three choices lead to Twitter login, Facebook login and the
			// create-player confirmation.
			window.Initialize (
				OnClickTwitterLogin,    //Twitter
				OnClickFacebookLogin,   //Facebook
				OpenInputCodeDialog);   //引き継ぎ

			//開く処理	
			WindowManager.OpenWithModal(window);
		}

		/// <summary>
		/// 「困ったときは」ボタン押下処理
		/// </summary>
		public void OnClickContactButton()
		{
			// URLを渡す
			string initializeReqUrl = ServerConfig.Instance.siteHost + "/supports?";

			Dictionary<string, string> parameters = new Dictionary<string, string>
			{
				{ "device_os", WWW.EscapeURL(SystemInfo.operatingSystem) },
				{ "device_model", WWW.EscapeURL(App.deviceModel) },
			};

			// Appends key=value& pairs and then trims the last ampersand, giving e.g.
			// /supports?device_os=X&device_model=Y with escaped values.
			foreach (KeyValuePair<string, string> item in parameters)
			{
				initializeReqUrl += item.Key + "=" + item.Value + "&";
			}
			initializeReqUrl = initializeReqUrl.TrimEnd('&');

			App.webView.Show(
				initializeReqUrl,
				"お問い合わせ"
			);
		}

		/// <summary>
		/// 「ゲームが起動しない時は」ボタン押下処理
		/// </summary>
		public void OnClickCacheClearButton()
		{
			var window = Instantiate(_cacheClearWindowPrefab).GetComponent<Scenes.Shared.CacheClearWindow>();
			WindowManager.OpenWithModal(window);
		}

		// スプラッシュアニメーションを止める
		private void StopSplashAnimation()
		{
			// GameObject.Find skips inactive objects, so once the logo is deactivated below, later
			// calls return without restarting the BGM.
			var logo = GameObject.Find("Logo");
			if (logo == null)
			{
				return;
			}

			SoundManager.Instance.PlayBGM(_titleBGM);

			var animator = logo.GetComponent<Animator>();

			if (animator != null)
			{
				// The Animator is stopped through its DirectorPlayer base before the logo is
				// hidden.
				DirectorPlayer director = (DirectorPlayer)animator;
				director.Stop();

				animator.gameObject.SetActive(false);
			}
		}

		private void InitializeFacebookLoginButton()
		{
			// Facebook SDK 初期化
			FB.Init(() => {
				// FB初期化完了時
				Debug.Log ("Facebook SDK is initialized");
				if (FB.IsLoggedIn)
				{
					// このタイミングでは、まだ、PlayerAccountが用意されているわけではないので、あとにする
				}
			});
		}

		private void FacebookLoginCallback(ILoginResult result)
		{
			// Success is judged by FB.IsLoggedIn rather than by the result object.
			if (FB.IsLoggedIn)
			{
				// プレイヤー登録 or ログイン
				this.PlayerCreateOrLogin();
			}
			else
			{
				Debug.LogError("Facebook Login error");
			}
		}

		private void InitializeTwitterLoginButton()
		{
			Twitter.Init();

			TwitterSession session = Twitter.Session;

			if (session != null)
			{
			}
		}

		public void TwitterLoginComplete(TwitterSession session)
		{
			// プレイヤー登録 or ログイン
			PlayerCreateOrLogin();
		}

		public void TwitterLoginFailure(ApiError error)
		{
			//　ログイン失敗
			Debug.LogError("Twitter Login Failure: code=" + error.code + " msg=" + error.message);
		}

		/// <summary>
		/// 引き継ぎコードの入力
		/// </summary>
		private void Transfer()
		{
			this.GetAccessPoint(url => {
				// The code window opens only after the access point arrives; once the transfer
				// completes, PlayerCreateOrLogin logs in or creates the player.
				InputHangOverCodeWindow createdInputHangOverCodeWindow = Instantiate (_inputHangOverCodeWindow).GetComponent<InputHangOverCodeWindow> ();
				createdInputHangOverCodeWindow.onComplete = () => {
					this.PlayerCreateOrLogin ();
				};

				WindowManager.OpenWithModal (createdInputHangOverCodeWindow);
			});
		}
			
		private void GenerateTransferCode()
		{
			this.GetAccessPoint(url => {
			
				// Logs in before requesting the code; the code and password are shown in a
				// confirmation window for the player to note down.
				App.proxy.userProxy.Login(() => {
					App.proxy.userProxy.GetTransferCode((string code, string pass) => {
						string title = "確認";
						string message = "引き継ぎコードを発行しました。\n\n" + "コード: " + code + "\n" + "パスワード: " + pass + "\n\n" + "引き継ぎコードはメモをして大切に保管して下さい。";

						ConfirmWindow confirmWindow = ConfirmWindow.Build(title, message);
						WindowManager.OpenWithModal(confirmWindow);
					});
				});
			});
		}

		private void GetAccessPoint(Action<String> callback)
		{
			// Each call passes this build's version and build number, the same pair that Start
			// shows in the version label.
			VersionChecker versionChecker = GetComponent<VersionChecker>();
			ServerConfig.Instance.GetAccessPoint (versionChecker.GetVersion (), versionChecker.GetBuildNumber (), callback);
		}
	}
}
