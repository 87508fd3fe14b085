/*
 * Drives every screen transition and asset bundle load for the game from one MonoBehaviour, which
 * is found by name under the app object. LoadSceneAsync attaches a handler to the current
 * controller's quit completion and then quits it. That handler unloads all loaded bundles, caches
 * or destroys the old controller, and loads the next scene from the CachedScenes object or through
 * SceneManager. Once the queued bundles are loaded, it parents the new controller under the right
 * content root and enters it. A name-keyed stack of return actions feeds the overlay's return
 * button. A polling subscription and a small concurrency gate serve single-bundle loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core.AssetBundle;
using Jalriren.SceneController;
using Jalriren.Util;
using Jalriren.VO;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Scenes.Shared;


namespace Jalriren.Core {
    public class SceneLoader : MonoBehaviour {
        public string currentSceneName { get; private set; }

		public Materials materials;
		public UITextureAssets uiAssets;
		public TapEffectCanvas tapEffectCanvas;
		
		static SceneLoader _instance = null;
		/// <summary>
		/// Lazily resolved on first access by searching the app hierarchy for an object named
		/// "SceneLoader", then cached in the static field.
		/// </summary>
		public static SceneLoader Instance {
			get {
				if(_instance == null) {
					_instance = App.Instance.FindDeep("SceneLoader").GetComponent<SceneLoader>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// The starting name "Initialize" also matters to LoadSceneAsync, which ignores requests to
		/// load a scene with that name.
		/// </summary>
		void Awake() {
			currentSceneName = "Initialize";
			
			SceneManager.sceneLoaded += OnSceneLoaded;
        }

	#region scene operation
		Camera _menuCamera;
		/// <summary>
		/// Like the other lazy getters below, this searches by object name on first access and
		/// keeps the result, so later reads cost nothing.
		/// </summary>
		Camera menuCamera {get{return _menuCamera ?? (_menuCamera = this.FindDeep("MenuCamera").GetComponent<Camera>());}}
		HTTPConnectionModal _httpConnectionModal;
		HTTPConnectionModal httpConnectionModal {get{return _httpConnectionModal ?? (_httpConnectionModal = this.FindDeep("HTTPConnectionModal").GetComponent<HTTPConnectionModal>());}}
		
		/// <summary>
		/// Default text shown in the connection modal during every transition started by
		/// LoadSceneAsync.
		/// </summary>
		string _message = "now Loading";

        /// <summary>
        /// Return targets keyed by controller object name; the entry with the highest index is the
        /// one the return button runs first.
        /// </summary>
        private Dictionary<String, ReturnAction> returnActionDic = new Dictionary<String, ReturnAction>();
        class ReturnAction
        {
            public int index;
            public Action action;

            public ReturnAction(int index, Action action)
            {
                this.index = index;
                this.action = action;
            }
        }
        
		GameObject _cachedScenesGO;
        GameObject cachedScenesGO {
			get {return _cachedScenesGO ?? (_cachedScenesGO = this.FindDeep("CachedScenes"));}
		}        

		Canvas _mainCanvas;
		Canvas mainCanvas {
			get {return _mainCanvas ?? (_mainCanvas = this.FindDeep("MainCanvas").GetComponent<Canvas>());}
		}

		GameObject _mainContentGO;
		GameObject mainContentGO {
			get {return _mainContentGO ?? (_mainContentGO = this.mainCanvas.FindDeep("MainContent"));}
		}
		GameObject _mainOverlayGO;
		public GameObject mainOverlayGO {
			get {return _mainOverlayGO ?? (_mainOverlayGO = this.mainCanvas.FindDeep("MainOverlay"));}
		}
        List<SceneControllerBase> _cachedSceneControllerList = new List<SceneControllerBase>();
		
		Canvas _fullscreenCanvas;
		Canvas fullscreenCanvas {
			get {return _fullscreenCanvas ?? (_fullscreenCanvas = this.FindDeep("FullscreenCanvas").GetComponent<Canvas>());}
		}		
		GameObject _fullscreenBackgroundImageGO;
		public GameObject fullscreenBackgroundImageGO {
			get {return _fullscreenBackgroundImageGO ?? (_fullscreenBackgroundImageGO = this.fullscreenCanvas.FindDeep("BackgroundImage"));}
		}

		GameObject _fullscreenContentGO;
		GameObject fullscreenContentGO {
			get {return _fullscreenContentGO ?? (_fullscreenContentGO = this.fullscreenCanvas.FindDeep("FullscreenContent"));}
		}
				
		BlackOutInLayer _blackOutInLayer;
		public BlackOutInLayer blackOutInLayer {
			get {return _blackOutInLayer ?? (_blackOutInLayer = this.FindDeep("BlackOutInLayer").GetComponent<BlackOutInLayer>());}
		}

		GameObject _cutInLayerGO;
		public GameObject cutInLayerGO {
			get {return _cutInLayerGO ?? (_cutInLayerGO = this.FindDeep("CutInLayer"));}
		}
		
		ChatWindow _chatWindow;
		public ChatWindow chatWindow {
			get {return _chatWindow ?? (_chatWindow = this.mainOverlayGO.FindDeep("ChatWindow").GetComponent<ChatWindow>());}
		}
		
		/// <summary>
		/// Searches the fullscreen content root, then the main content root, then a root object
		/// named "Canvas". If none holds a child with the scene name, it falls back to any
		/// SceneControllerBase in the scene.
		/// </summary>
		SceneControllerBase GetCurrentControllerBySceneName(string sceneName) {
			var gameObj = this.fullscreenContentGO.FindDeep(sceneName);
    		if(gameObj == null) {
	 			gameObj = this.mainContentGO.FindDeep(sceneName);
	 		}
	 		if(gameObj == null) {
				var canvasObj = GameObject.Find("/Canvas");
				if(canvasObj != null) {
					gameObj = canvasObj.FindDeep(sceneName);
				}
	 		}
    		if(gameObj == null) {
    			return GameObject.FindObjectOfType<SceneControllerBase>();
	 		}else {
    			return gameObj.GetComponentInChildren<SceneControllerBase>();
	 		}
		}

		/// <summary>
		/// Parents the controller under the root that matches its display type without keeping
		/// world position; Battle controllers stay where the scene put them.
		/// </summary>
		void SetSceneFront(SceneControllerBase controller) {
			if(controller == null) {
				return;
			}
			
			switch(controller.displayType) {
			case SceneControllerBase.DisplayType.Main:
				controller.gameObject.transform.SetParent(this.mainContentGO.transform, false);
				break;
			case SceneControllerBase.DisplayType.Fullscreen:
			case SceneControllerBase.DisplayType.Title:
				controller.gameObject.transform.SetParent(this.fullscreenContentGO.transform, false);
				break;
            case SceneControllerBase.DisplayType.Battle:
				// do nothing.
                break;
			default:
				UnityEngine.Debug.logger.LogError("Error", "out of range, unknown SceneControllerBase.DisplayType");
				break;
			}
		}

        private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            Utils.LogWarning("Scene '" + SceneManager.GetActiveScene().name + "' was loaded.");
        }

		/// <summary>
		/// Even when the scene is already cached this only logs an error and still loads the scene
		/// through SceneManager.
		/// </summary>
		IEnumerator LoadSceneAsyncInternal(string sceneName, Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> callback) {

			if(IsCachedScene(sceneName)) {
				UnityEngine.Debug.logger.LogError("Error", "CACHED SCENE!!");
			}
			
			var async = SceneManager.LoadSceneAsync(sceneName);
			yield return async;

			// The name is read from the active scene after the load finishes, so it reflects the
			// scene actually loaded.
			this.currentSceneName = SceneManager.GetActiveScene().name;
			var newController = GetCurrentControllerBySceneName(this.currentSceneName);

            InitRootCanvasGroup(newController);
			newController.gameObject.SetActive(true);
			if(assetBundleLoadCallback != null){
				assetBundleLoadCallback(newController);
                // Bundle loading runs only when an asset bundle callback is supplied.
                // LoadSceneAsync always passes one, so every transition it starts loads the queued
                // bundles before the enter callback.
                yield return StartCoroutine(LoadAssetBundlesAsync());
            }
            if(callback != null) {
				callback(newController);
			}
		}

		IEnumerator LoadSceneFromCache(string sceneName, Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> callback) {
			
			if(!IsCachedScene(sceneName)) {
				UnityEngine.Debug.logger.LogError("Error", "NOT CACHED SCENE!!");
				yield break;
			}

			this.currentSceneName = sceneName;
			
			SceneControllerBase newController = null;
			// Scans only direct children of CachedScenes; if several share the name, the last one
			// wins.
			foreach(Transform child in cachedScenesGO.transform) {
				if(child.gameObject.name == sceneName) {
					newController = child.GetComponent<SceneControllerBase>();
				}
			}

			InitRootCanvasGroup(newController);
            newController.gameObject.SetActive(true);
            if (assetBundleLoadCallback != null)
            {
                assetBundleLoadCallback(newController);
                yield return StartCoroutine(LoadAssetBundlesAsync());
            }
            if (callback != null)
            {
				callback(newController);
			}
			
			yield break;
		}

		/// <summary>
		/// Main scenes start fully transparent; the other display types keep their current alpha.
		/// </summary>
		void InitRootCanvasGroup(SceneControllerBase newController){
			switch(newController.displayType) {
			case SceneControllerBase.DisplayType.Main:
				newController.rootCanvasGroup.alpha = 0f;
				break;
			case SceneControllerBase.DisplayType.Fullscreen:
				break;
			case SceneControllerBase.DisplayType.Title:
				break;
			}
		}

    	void LoadSceneFromCacheOrNew(string sceneName, System.Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> beforeEnterCallback) {
    		if(!IsCachedScene(sceneName)) {
    			StartCoroutine(LoadSceneAsyncInternal(sceneName, assetBundleLoadCallback, beforeEnterCallback));
    		}else {
    			StartCoroutine(LoadSceneFromCache(sceneName, assetBundleLoadCallback, beforeEnterCallback));
    		}
    	}
		
		/// <summary>
		/// Deactivates the controller before moving it under CachedScenes, so cached scenes stay
		/// hidden until LoadSceneFromCache reactivates them.
		/// </summary>
		void CacheScene(SceneControllerBase controller) {
			var canvasRenderer = controller.gameObject;
			canvasRenderer.SetActive(false);
			canvasRenderer.transform.SetParent(cachedScenesGO.transform);
            _cachedSceneControllerList.Add(controller);
		}
		/// <summary>
		/// Rebuilds the controller list from the current CachedScenes children; it does not destroy
		/// or remove any cached object.
		/// </summary>
		public void ClearCachedScenes() {
			var _controllers = new List<SceneControllerBase>();
			foreach(Transform child in cachedScenesGO.transform) {
				var currentController = child.gameObject.GetComponent<SceneControllerBase>();
				_controllers.Add(currentController);
			}
			_cachedSceneControllerList = _controllers;
		}
		
		/// <summary>
		/// A scene counts as cached when a direct child of CachedScenes has exactly its name.
		/// </summary>
		bool IsCachedScene(string sceneName) {
			foreach(Transform child in cachedScenesGO.transform) {
				if(child.gameObject.name == sceneName) {
					return true;
				}
			}
			return false;
		}
	#endregion

		public void ShowHTTPConnectionModal(string text = " 通信中", bool isImageShow=true, TipsVO tipsVO = null){
			httpConnectionModal.Show(text, isImageShow, tipsVO);
		}
		public void HideHTTPConnectionModal(bool wait = false){
			httpConnectionModal.Hide(wait);
		}

		public void DisableAllBackground() {
			fullscreenBackgroundImageGO.SetActive(false);
			mainOverlayGO.SetActive(false);
		}

		/// <summary>
		/// The menu camera is enabled before any early return, so even ignored requests leave it
		/// on.
		/// </summary>
		public void LoadSceneAsync(string newSceneName, Action<SceneControllerBase> assetBundleLoadCallback, Action<SceneControllerBase> beforeEnterCallback, bool modal=true, bool showTips=false) {

			menuCamera.enabled = true;
			menuCamera.gameObject.SetActive(true);
			
			if(newSceneName == "Initialize") {
				return;
			}
			// Requesting the scene already shown just closes all open screens, except on TapStart,
			// where the same scene may be reloaded.
			if(currentSceneName != "TapStart" && newSceneName == currentSceneName){
				ScreenManager.CloseAllScreen();
				return;
			}

			if(modal){
				var nextDownloadImagePath = App.core.tips.downloadImagePath;
				if(showTips){
					// Image tips are used only when their image bundle is already in the loaded
					// asset map; otherwise a picked tip is shown.
					if (nextDownloadImagePath != string.Empty && this.assetBundleNameToAssetMap.Keys.Contains(nextDownloadImagePath)) {
						var imageTipsVO = App.core.tips.GetImageTipsVO();
						this.ShowHTTPConnectionModal(_message, true, imageTipsVO);
					}
					else {
						this.ShowHTTPConnectionModal(_message, true, App.core.tips.Pick());
					}
				}else{
					this.ShowHTTPConnectionModal(_message, true, null);
				}
			}
			
			var currentController = GetCurrentControllerBySceneName(currentSceneName);

            Action beforeScreenBackAction = null;
            // When the transition was started by the return button, the current scene is not
            // pushed as a return target.
            if(!isClickReturn){
                beforeScreenBackAction = currentController.returnThisScene;
            }
            // Removing both names keeps the scene being entered and the scene being left from
            // appearing twice in the return stack.
            if(returnActionDic.Keys.Contains(newSceneName))
            {
                returnActionDic.Remove(newSceneName);
            }
            if(returnActionDic.Keys.Contains(currentController.name))
            {
                returnActionDic.Remove(currentController.name);
            }

            if (beforeScreenBackAction != null)
            {
                if (returnActionDic.Keys.Contains(currentController.name))
                {
                    var tmpIndex = returnActionDic[currentController.name].index;
                    returnActionDic
                        .Where(a => a.Value.index>tmpIndex)
                        .ForEach(returnAction=> returnAction.Value.index--);
                    returnActionDic[currentController.name].index = returnActionDic.Count;
                }
                else
                {
                    // New targets go on top: with two entries already present, this one gets index
                    // 3 and runs first when the return button is pressed.
                    var beforeScreenBackAct = new ReturnAction(returnActionDic.Count + 1, beforeScreenBackAction);
                    returnActionDic.Add(currentController.name, beforeScreenBackAct);
                }
            }
			
            // Reset so that only the one transition triggered by a return click skips the push.
            isClickReturn = false;

            // Attached before Quit is called below, so the handler is in place when the current
            // controller reports that quitting is done.
            currentController.onQuitComplete += () => {
				
				currentController.gameObject.SetActive(false);

				// Unloads every bundle loaded so far and empties the load list before the next
				// scene starts to queue its own bundles.
				this.DisposeCachedAsset();
					
		    	switch(currentController.displayType) {
		    	case SceneControllerBase.DisplayType.Main:
					// Controllers marked for transition caching are moved under CachedScenes while
					// still inactive, so IsCachedScene finds them on the next visit by name.
					if(currentController.isTransitionCache) {
		    			currentController.transform.SetParent(cachedScenesGO.transform, false);
					}else {
						UnityEngine.Object.Destroy(currentController.gameObject);
						System.GC.Collect();
					}
					break;
				case SceneControllerBase.DisplayType.Fullscreen:
					if(currentController.isTransitionCache) {
						currentController.transform.SetParent(cachedScenesGO.transform, false);
					}else {
						UnityEngine.Object.Destroy(currentController.gameObject);
						System.GC.Collect();
					}
					break;
				// Battle scenes are always destroyed, whatever their caching flag. The screen is
				// blacked out at once and unused assets are unloaded.
				case SceneControllerBase.DisplayType.Battle:
					this.blackOutInLayer.gameObject.SetActive(true);
					this.blackOutInLayer.BlackOutNowait();
					UnityEngine.Object.Destroy(currentController.gameObject);
					var startGc = Time.realtimeSinceStartup;
					Debug.logger.LogWarning("SceneLoader", "GC.Collect:" + (Time.realtimeSinceStartup - startGc));
					System.GC.Collect();
					Resources.UnloadUnusedAssets();
					break;
				case SceneControllerBase.DisplayType.Title:
					if(currentController.isTransitionCache) {
		    			currentController.transform.SetParent(cachedScenesGO.transform, false);
					}else {
						UnityEngine.Object.Destroy(currentController.gameObject);
						System.GC.Collect();
					}
					break;
				default:
					UnityEngine.Debug.logger.LogError("Error", "out of range, unknown SceneControllerBase.DisplayType");
					break;
		    	}	
				
				// clear background
				this.fullscreenBackgroundImageGO.SetActive(false);

				// The first callback runs after the scene is active but before bundles load, and
				// is where bundle names get queued. The second runs after loading.
				this.LoadSceneFromCacheOrNew(newSceneName, (newController)=>{
					if(assetBundleLoadCallback != null)
					{
						assetBundleLoadCallback(newController);
						// Fullscreen scenes black out immediately so they are not visible while
						// their bundles load.
						if(newController.displayType == SceneControllerBase.DisplayType.Fullscreen)
						{
							blackOutInLayer.gameObject.SetActive(true);
							blackOutInLayer.BlackOutNowait();
						}
					}
					
					// A pending tips image is queued with the scene's bundles so it loads in the
					// same pass.
					var nextDownloadImagePath = App.core.tips.NextDownloadImagePath();
					if(nextDownloadImagePath != string.Empty) {
						this.loadAssetBundleNameList.Add(nextDownloadImagePath);
					}
					
					_mainOverlayGO.GetComponent<MainOverlayController>().chatWindow.OnClickCloseButton();
				}, (newController)=>{
					// Reaching Garden empties the return stack and shows the content list buttons;
					// every other scene hides them.
					if(currentSceneName == "Garden"){
						returnActionDic.Clear();
						mainOverlayGO.GetComponent<MainOverlayController>().ShowContentListButotns();
					}else{
						mainOverlayGO.GetComponent<MainOverlayController>().HideContentListButotns();
					}

                    // Passing null rebuilds the return button from the return stack and the new
                    // scene's settings.
                    this.SetOnClickReturnButtonAction(null);

                    if (beforeEnterCallback != null) {
						beforeEnterCallback(newController);
					}
						
					// Main scenes enter at once; the other types enter only after the black-out
					// finishes.
					switch(newController.displayType) {
					case SceneControllerBase.DisplayType.Main:
						SetSceneFront(newController);
						HideHTTPConnectionModal();
						newController.Enter();
						break;
					case SceneControllerBase.DisplayType.Fullscreen:
						blackOutInLayer.BlackOut(()=>{
							HideHTTPConnectionModal();
							fullscreenBackgroundImageGO.SetActive(true);
							SetSceneFront(newController);
							newController.Enter();
						});
						break;
					case SceneControllerBase.DisplayType.Battle:
						blackOutInLayer.BlackOut(()=>{
							HideHTTPConnectionModal();
							fullscreenBackgroundImageGO.SetActive(true);
							SetSceneFront(newController);
							newController.Enter();
						});
						break;
					case SceneControllerBase.DisplayType.Title:
						blackOutInLayer.BlackOut(()=>{
							HideHTTPConnectionModal();
							fullscreenBackgroundImageGO.SetActive(true);
							SetSceneFront(newController);
							newController.Enter();
						});
						break;
					}
				
					// The old controller's callbacks are cleared only after the new scene has been
					// placed and entered.
					currentController.ClearCallbacks();
					currentController = null;
				});
			};
			
			currentController.Quit();
			
		}

		/// <summary>
		/// Convenience overload: modal on, no asset bundle callback.
		/// </summary>
		public void LoadSceneAsync(string newSceneName, Action<SceneControllerBase> beforeEnterCallback, bool showTips=false) {
			LoadSceneAsync(newSceneName, null, beforeEnterCallback, true, showTips);
		}
		/// <summary>
		/// Convenience overload: modal on, no callbacks.
		/// </summary>
		public void LoadSceneAsync(string newSceneName, bool showTips=false) {
			LoadSceneAsync(newSceneName, null, null, true, showTips);
		}
		
	#region overlay operation

		/// <summary>
		/// The overlay is activated before its controller is asked to enter or quit, so both calls
		/// work even if it was hidden.
		/// </summary>
		public void EnterOverlay(bool noTime = false) {
			this.mainOverlayGO.SetActive(true);
			this.mainOverlayGO.GetComponent<MainOverlayController>().Enter(noTime);
		}
		
		public void QuitOverlay(bool noTime=false) {
			this.mainOverlayGO.SetActive(true);
			this.mainOverlayGO.GetComponent<MainOverlayController>().Quit(noTime);
		}
		
		public void SetSupportUnitFaceIconInOverlay() {
			this.mainOverlayGO.GetComponent<MainOverlayController>().SetSupportUnitFaceIconAsync();
		}
	#endregion

		/// <summary>
		/// Loaded bundle assets keyed by bundle name; emptied on each scene transition by
		/// DisposeCachedAsset.
		/// </summary>
		public Dictionary<string, UnityEngine.Object> assetBundleNameToAssetMap = new Dictionary<string, UnityEngine.Object>();
		public List<string> loadAssetBundleNameList = new List<string>();
		
		/// <summary>
		/// Returns null when the name is missing or the stored asset is not of type T.
		/// </summary>
		public T FindAsset<T> (string a_name) where T : UnityEngine.Object
		{
			UnityEngine.Object asset;
			this.assetBundleNameToAssetMap.TryGetValue (a_name, out asset);
			return (asset != null) ? asset as T : default(T);
		}

		public IEnumerator LoadAssetBundlesAsync() {
			
			// Duplicates are dropped first so each bundle is requested once. The list is then
			// split into groups that are loaded one after another.
			this.loadAssetBundleNameList = loadAssetBundleNameList.Distinct().ToList();
			
			var assetNames = AssetDownloader.DivideAssetNameList(loadAssetBundleNameList);

			foreach(var names in assetNames)
			{
				yield return AssetDownloader.LoadAssetBundlesAsyncInternal(names, this.assetBundleNameToAssetMap);
			}
			
			// Hides the modal that LoadSceneAsync showed, once the last group has loaded.
			Instance.HideHTTPConnectionModal();
		}

		/// <summary>
		/// 全てのアセットバンドルをロードの終了を待つ
		/// </summary>
		/// <param name="names">AssetBundle名</param>
		/// <param name="OnAllAssetLoadEnd">終了時Action</param>
		public List<System.IDisposable> LoadAssetBundlesAsync(List<string> names, Action<Dictionary<string, UnityEngine.Object>> OnAllAssetLoadEnd)
		{
			// Results for this request only, kept apart from the shared asset map.
			var loadedAsset = new Dictionary<string, UnityEngine.Object>();

			var loadHandles = new List<System.IDisposable> ();
			
			//ロードがある場合
			if(names.Count > 0)
			{
				int loadedCount = 0;

				for(int i = 0; i < names.Count; i++)
				{
					var loadName = names[i];
					
					// For a name that is already loaded, the callback runs synchronously and the
					// returned handle is null.
					var asybRe = LoadAssetBundleAsync(loadName, (UnityEngine.Object asset) =>
					{
						if(!loadedAsset.Keys.Contains(loadName))
						{
							loadedAsset.Add(loadName,asset);
						}
						
						// Counts callbacks, not distinct names: for ["a","a"] two callbacks bring
						// the count to 2 and fire the completion callback, with one dictionary
						// entry.
						loadedCount++;

						if(loadedCount == names.Count)
						{
							OnAllAssetLoadEnd(loadedAsset);
						}
					});

					loadHandles.Add (asybRe);
				}
			}
			//ロードがない場合は即終了を返す
			else
			{
				// With an empty list the completion callback runs synchronously, before this
				// method returns.
				OnAllAssetLoadEnd(loadedAsset);
			}
			return loadHandles;
		}
		
		/// <summary>
		/// assetBundleをロードする
		/// </summary>
		/// <param name="name">AssetBundle名</param>
		public System.IDisposable LoadAssetBundleAsync(string name, Action<UnityEngine.Object> OnLoadEnd) {
			
			System.IDisposable loadWaitSubscrption = null;
			
			// Already loaded: the callback runs immediately and no subscription is created.
			if(this.assetBundleNameToAssetMap.ContainsKey(name)) {
				if(OnLoadEnd != null) {
					OnLoadEnd(this.assetBundleNameToAssetMap[name]);
				}
				return loadWaitSubscrption;
			}
			
			// A new load coroutine starts only if the bundle manager is not already downloading
			// this name; otherwise this only waits for the result.
			if(!AssetBundleManager.IsDownloading(name)) {
    			var loadWaitEnumerator = WaitAndLoadBundleAsync(name);
	    		StartCoroutine(loadWaitEnumerator);
	    		if(!_currentLoadWaitIEnumerator.Keys.Contains(name)) {
	    			_currentLoadWaitIEnumerator.Add(name, loadWaitEnumerator);
	    		}
			}
	    	// Polls every frame until the name appears in the asset map, fires once, then disposes
	    	// itself and drops its bookkeeping entry.
	    	loadWaitSubscrption = 
	    		this.transform.UpdateAsObservable()
    			.Where(_=> Instance.assetBundleNameToAssetMap.ContainsKey(name))
	    		.Take(1)
	    		.Subscribe(_=> {
					if(OnLoadEnd != null) {
		    			OnLoadEnd(this.assetBundleNameToAssetMap[name]);
					}
					loadWaitSubscrption.Dispose();
					loadWaitSubscrption = null;
	    			if(_currentLoadingSubscription.Keys.Contains(name)) {
	    				_currentLoadingSubscription.Remove(name);
	    			}
	    		});
	    	// Only the first subscription per name is recorded, so later requests for a name
	    	// already in flight are not tracked here.
	    	if(!_currentLoadingSubscription.Keys.Contains(name)) {
				_currentLoadingSubscription.Add(name, loadWaitSubscrption);
			}
			return loadWaitSubscrption;
		}
		
		/// <summary>
		/// Waits while more than MAX_PARALLEL_LOAD_NUM loads are in flight. With the value 1, loads
		/// proceed while zero or one are running, so a third waits while two are active.
		/// </summary>
		IEnumerator WaitAndLoadBundleAsync(string name) {
    		var targetNames = new List<string>();
    		targetNames.Add(name);

    		while(_currentWaitLoadEndNames.Count > MAX_PARALLEL_LOAD_NUM) {
	    		yield return null;
    		}

    		// Rechecked after waiting, because another request may have loaded or started
    		// downloading the same bundle in the meantime.
    		if(this.assetBundleNameToAssetMap.Keys.Contains(name) || AssetBundleManager.IsDownloading(name)) {
	    		yield break;
    		}

    		_currentWaitLoadEndNames.Add(name);
    		
    		yield return AssetDownloader.LoadAssetBundlesAsyncInternal(targetNames, this.assetBundleNameToAssetMap);
		
    		if(_currentWaitLoadEndNames.Contains(name)) {
    			_currentWaitLoadEndNames.Remove(name);
    		}
    		if(_currentLoadWaitIEnumerator.Keys.Contains(name)) {
    			_currentLoadWaitIEnumerator.Remove(name);
    		}
		}
		
		/// <summary>
		/// Cancels pending waits, polling subscriptions and load coroutines; bundles already in the
		/// asset map are kept.
		/// </summary>
		public void DisposeLoadingAsset() {
			_currentWaitLoadEndNames.Clear();
			foreach(var sub in _currentLoadingSubscription) {
				sub.Value.Dispose();
			}
			_currentLoadingSubscription.Clear();
			_currentLoadWaitIEnumerator.ForEach(enu=> this.StopCoroutine(enu.Value));
			_currentLoadWaitIEnumerator.Clear();
		}

		int MAX_PARALLEL_LOAD_NUM = 1;
		List<string> _currentWaitLoadEndNames = new List<string>();
		Dictionary<string, System.IDisposable> _currentLoadingSubscription = new Dictionary<string, System.IDisposable>();
		Dictionary<string, IEnumerator> _currentLoadWaitIEnumerator = new Dictionary<string, IEnumerator>();

    /// <summary>
    /// Set by the return button's click handler and read by the next LoadSceneAsync.
    /// </summary>
    private bool isClickReturn;
        public void SetOnClickReturnButtonAction(Action screenBackAction){
			var mainOverlayController = this.mainOverlayGO.GetComponent<MainOverlayController>();
            // An explicit action, or any open screen, takes priority over the scene return stack;
            // the given action is passed through even if null.
            if (screenBackAction != null || ScreenManager.isOpenAnyScreen)
            {
                mainOverlayController.SetOnClickReturnButton(screenBackAction);
			} else {
				var currentController = GetCurrentControllerBySceneName(currentSceneName);
				// Evaluated as (controller allows return) or (stack not empty), so a non-empty
				// stack enables the button even without a controller.
				if(currentController != null && currentController.ableToReturnButton || returnActionDic.Count > 0){
					// Snapshot taken now, ordered by descending index; later changes to the stack
					// do not affect this handler until it is rebuilt.
					var returnActions = returnActionDic.Values.OrderByDescending(returnAction=> returnAction.index).ToList();
					mainOverlayController.SetOnClickReturnButton(()=>{
						isClickReturn = true;
						if(returnActions.Count > 0){
							returnActions[0].action();
						}
						else{
							// With nothing on the stack, return goes to the Garden scene.
							GardenSceneController.Load(false);
						}
					});
				}else{
					mainOverlayController.SetOnClickReturnButton(null);
				}
			}
		}
#region tap effect
		public void EnableTapEffect() {
			// Tap effects are switched only when a tap effect canvas is assigned; otherwise both
			// calls do nothing.
			if(this.tapEffectCanvas != null) {
				this.tapEffectCanvas.enableEffect = true;
			}
		}
		public void DisableTapEffect() {
			if(this.tapEffectCanvas != null) {
				this.tapEffectCanvas.enableEffect = false;
			}
		}
#endregion
		/// <summary>
		/// Unloads each bundle by name through the bundle manager, then empties both the map and
		/// the pending load list.
		/// </summary>
		private void DisposeCachedAsset() {
			foreach (var assetBundleName in assetBundleNameToAssetMap.Keys)
			{
				Debug.Log(assetBundleName + " is UnLoaded");
				AssetBundleManager.UnloadAssetBundle(assetBundleName);
			}
			loadAssetBundleNameList.Clear();
            assetBundleNameToAssetMap.Clear();
		}
    }
}
