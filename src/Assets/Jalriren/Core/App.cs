/*
 * Root component of the first scene that exposes the game's subsystems as static accessors and
 * runs startup from login to the home scene. A login entry point hands control to LoadGameData,
 * whose nested callbacks load masters, player, units and inventory in turn, then create the Faye
 * client and open its channels before the caller's callback runs. Setting fayeProxyCreated there
 * makes Update pump Faye messages each frame from then on. OnInitializeComplete is the later step:
 * it waits for AssetBundleManager to initialize, then shows the download scene and finally the
 * garden.
 */
using System;
using System.Collections;
using Jalriren.Core.AssetBundle;
using Jalriren.SceneController;
using UnityEngine;

namespace Jalriren.Core
{
	/// <summary>
	/// 最初のシーンのルートオブジェクトに付くアプリ本体。各部品への入口とログインからホームまでの起動手順を持つ
	/// </summary>
	public class App : MonoBehaviour
	{
		private static App _instance;
		private static global::Shared.WebViewManager _webView;

		public static AppCore core = new AppCore();
		public static AppMain main = new AppMain();

		public static App Instance {
			get {
				// Falls back to a scene search when read before Awake has run or after the
				// instance was destroyed, and caches what it finds.
				if (_instance == null) _instance = FindObjectOfType<App>();
				return _instance;
			}
		}

		public static AppProxy proxy { get { return AppProxy.Instance; } }
		public static AppLoader loader { get { return AppLoader.Instance; } }
		public static SceneLoader sceneLoader { get { return SceneLoader.Instance; } }
		public static ServerConfig serverConfig { get { return ServerConfig.Instance; } }
		public static string deviceModel { get { return SystemInfo.deviceModel; } }

		public static global::Shared.WebViewManager webView {
			get {
				if (_webView == null) _webView = Instance.FindDeep("WebViewManager", true).GetComponent<global::Shared.WebViewManager>();
				return _webView;
			}
		}

		/// <summary>Fayeクライアントを作成済みか（AutoLoginがリフレクションで読むのでフィールド）</summary>
		public bool fayeProxyCreated;

		public bool IsDevelopmentBuild { get { return Debug.isDebugBuild; } }

		void Awake()
		{
			_instance = this;
		}

		void Update()
		{
			if (fayeProxyCreated) proxy.fayeProxy.HandleMessage();
		}

		/// <summary>保存済みのuuidでログインし、ゲームデータを読み込む</summary>
		public void UuidLoginStart(Action callback = null)
		{
			proxy.userProxy.Login(() => LoadGameData(callback));
		}

		public void DebugLoginStart(int userId, string host, Action callback)
		{
			// The host config is applied before DebugLogin so that the login request already goes
			// to the entered host.
			serverConfig.SetConfigFromDebugInput(host);
			proxy.userProxy.DebugLogin(userId, () => LoadGameData(callback));
		}

		public void BattleDebugLoginStart(int userId, string host)
		{
			DebugLoginStart(userId, host, null);
		}

		/// <summary>プレイヤー作成シーンへ（ログインはシーン側で行う）</summary>
		public void CreatePlayer(string host)
		{
			serverConfig.apiHost = host;
			sceneLoader.LoadSceneAsync("PlayerCreate");
		}

		/// <summary>起動処理の完了：アセットのマニフェストを読み、アセットをダウンロードしてホームへ</summary>
		public void OnInitializeComplete()
		{
			StartCoroutine(DownloadAssetsAndGoHome());
		}

		IEnumerator DownloadAssetsAndGoHome()
		{
			yield return AssetBundleManager.Initialize();
			AssetBundleDownloadSceneController.Load(() => GardenSceneController.Load(true));
		}

		// マスター → プレイヤー → ユニット → 持ち物 → Faye接続 → プレイヤーチャンネル購読（募集一覧チャンネルも購読：ホームの救護要請表示を随時更新）
		void LoadGameData(Action callback)
		{
			proxy.gameProxy.Masters(() =>
			proxy.playerProxy.LoadSelf(() =>
			proxy.unitProxy.LoadSelfUnits(() =>
			proxy.inventoryProxy.LoadInventory(() => {
				proxy.fayeProxy.CreateClient();
				// Set right after the client exists, before the player channel opens, so Update
				// starts handling Faye messages at once.
				fayeProxyCreated = true;
				proxy.fayeProxy.OpenPlayerCh().Done(() => {
					proxy.fayeProxy.OpenMatchingListCh();
					// The caller's callback waits until the player channel is open; null is
					// allowed.
					if (callback != null) callback();
				});
			}))));
		}
	}
}
