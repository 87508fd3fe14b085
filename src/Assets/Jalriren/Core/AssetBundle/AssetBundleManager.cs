/*
 * Downloads asset bundles by name from the asset server and keeps them in static maps shared by
 * every caller: downloads in flight, loaded bundles and per-bundle download errors. Load starts at
 * most one download per bundle and queues an operation for each request. The component's Update
 * polls each frame, moving finished downloads into the loaded or error map and then advancing the
 * queued operations. Bundles requested before Initialize has read the manifest are downloaded
 * directly instead of through the hash-keyed cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.Core.AssetBundle
{
	/// <summary>
	/// アセットバンドルを ServerConfig.assetBundleServer からダウンロードし、読み込んだバンドルを管理する
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		const string MANIFEST_BUNDLE_NAME = "AssetBundles";

		static AssetBundleManager _instance;
		static readonly Dictionary<string, UnityEngine.AssetBundle> _loadedAssetBundles = new Dictionary<string, UnityEngine.AssetBundle>();
		/// <summary>
		/// A name stays here only until Update sees its download finish, so IsDownloading reports
		/// only downloads still in flight.
		/// </summary>
		static readonly Dictionary<string, WWW> _downloadingWWWs = new Dictionary<string, WWW>();
		static readonly List<AssetBundleLoadAssetOperation> _inProgressOperations = new List<AssetBundleLoadAssetOperation>();

		/// <summary>ダウンロードに失敗したバンドル名 → エラー</summary>
		public static readonly Dictionary<string, string> DownloadingErrors = new Dictionary<string, string>();

		/// <summary>バンドルのハッシュ一覧（Initialize で読む）</summary>
		public static UnityEngine.AssetBundleManifest AssetBundleManifest { get; private set; }

		public static AssetBundleManager Instance {
			get {
				// Update on this component drives every download and operation, so Load touches
				// Instance to make sure it exists.
				if (_instance == null) _instance = App.Instance.gameObject.AddComponent<AssetBundleManager>();
				return _instance;
			}
		}

		/// <summary>マニフェストを読み込む</summary>
		public static IEnumerator Initialize()
		{
			var operation = Load(MANIFEST_BUNDLE_NAME, "AssetBundleManifest");
			yield return operation;
			AssetBundleManifest = operation.GetAsset<UnityEngine.AssetBundleManifest>();
		}

		/// <summary>バンドルの中のアセット（バンドル名の最後の部分の名前）を読む</summary>
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName)
		{
			// The asset name is the text after the last '/': "ui/icons/sword" reads the asset
			// "sword". With no '/', LastIndexOf returns -1 and the whole name is used.
			return Load(assetBundleName, assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1));
		}

		public static bool IsDownloading(string assetBundleName)
		{
			return _downloadingWWWs.ContainsKey(assetBundleName);
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			UnityEngine.AssetBundle assetBundle;
			if (!_loadedAssetBundles.TryGetValue(assetBundleName, out assetBundle)) return;
			assetBundle.Unload(false);
			_loadedAssetBundles.Remove(assetBundleName);
		}

		/// <summary>ダウンロード中・読み込み中の処理をすべて止める</summary>
		public static void ResetAssetBundleLoader()
		{
			// Bundles already loaded stay in the loaded map; only downloads, queued operations and
			// recorded errors are dropped.
			foreach (var www in _downloadingWWWs.Values) www.Dispose();
			_downloadingWWWs.Clear();
			_inProgressOperations.Clear();
			DownloadingErrors.Clear();
		}

		/// <summary>ダウンロードに失敗したバンドルを読み直す</summary>
		public static List<AssetBundleLoadAssetOperation> ErrorLoadRetry()
		{
			// The names are copied before Clear empties the map. Each one is then requested again,
			// and Load removes any error left for it.
			var names = DownloadingErrors.Keys.ToList();
			DownloadingErrors.Clear();
			return names.Select(name => LoadAssetAsync(name)).ToList();
		}

		/// <summary>読み終わったら callback。keep_data が false ならバンドルを解放する</summary>
		public void LoadAssetAsync(string assetBundleName, Action<UnityEngine.Object> callback, bool keep_data = false)
		{
			LoadAssetsAsync(new[] { assetBundleName }, assets => callback(assets[0]), keep_data);
		}

		public void LoadAssetsAsync(string[] assetBundleNames, Action<UnityEngine.Object[]> callback, bool keep_data = false)
		{
			StartCoroutine(LoadAssets(assetBundleNames, callback, keep_data));
		}

		IEnumerator LoadAssets(string[] assetBundleNames, Action<UnityEngine.Object[]> callback, bool keep_data)
		{
			var operations = assetBundleNames.Select(name => LoadAssetAsync(name)).ToList();
			// All downloads were started on the line above, so waiting on each in turn costs about
			// as long as the slowest one.
			foreach (var operation in operations) yield return operation;
			var assets = operations.Select(operation => operation.GetAsset()).ToArray();
			if (!keep_data) {
				// Unload(false) keeps the assets already taken out above alive for the callback.
				foreach (var name in assetBundleNames) UnloadAssetBundle(name);
			}
			callback(assets);
		}

		internal static UnityEngine.AssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			UnityEngine.AssetBundle assetBundle;
			// A failed download leaves an error and no bundle, so either out value or the result
			// may be null.
			DownloadingErrors.TryGetValue(assetBundleName, out error);
			_loadedAssetBundles.TryGetValue(assetBundleName, out assetBundle);
			return assetBundle;
		}

		static AssetBundleLoadAssetOperation Load(string assetBundleName, string assetName)
		{
			// A second request for a bundle that is loaded or still downloading reuses it, but
			// still gets its own operation.
			if (!_loadedAssetBundles.ContainsKey(assetBundleName) && !_downloadingWWWs.ContainsKey(assetBundleName)) {
				DownloadingErrors.Remove(assetBundleName);
				var url = ServerConfig.Instance.assetBundleServer + "/" + assetBundleName;
				// マニフェスト（とマニフェストを読む前のバンドル）はそのままダウンロード、ほかはハッシュでキャッシュから読むかダウンロードして保存する
				_downloadingWWWs.Add(assetBundleName, assetBundleName == MANIFEST_BUNDLE_NAME || AssetBundleManifest == null ? new WWW(url)
					: WWW.LoadFromCacheOrDownload(url, AssetBundleManifest.GetAssetBundleHash(assetBundleName)));
			}
			var operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName);
			_ = Instance; // 毎フレーム処理を進めるコンポーネントを用意する
			_inProgressOperations.Add(operation);
			return operation;
		}

		void Update()
		{
			// The finished entries are copied first because the loop removes them from the
			// dictionary.
			foreach (var pair in _downloadingWWWs.Where(pair => pair.Value.isDone).ToList()) {
				if (!string.IsNullOrEmpty(pair.Value.error)) {
					DownloadingErrors[pair.Key] = pair.Value.error;
				} else {
					_loadedAssetBundles[pair.Key] = pair.Value.assetBundle;
				}
				pair.Value.Dispose();
				_downloadingWWWs.Remove(pair.Key);
			}
			// An operation stays queued until its Update returns false.
			_inProgressOperations.RemoveAll(operation => !operation.Update());
		}
	}
}
