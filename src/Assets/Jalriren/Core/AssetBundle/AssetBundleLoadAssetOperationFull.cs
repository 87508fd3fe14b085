/*
 * Two-stage load: Update polls AssetBundleManager each frame until the named bundle is loaded,
 * then starts LoadAssetAsync and stops asking for updates, after which IsDone follows the request.
 * A download error also ends the wait, with IsDone true and GetAsset returning null.
 */
using System;
using UnityEngine;

namespace Jalriren.Core.AssetBundle
{
	/// <summary>
	/// バンドルのダウンロードを待ち、読み込まれたらアセットの読み込みを始める
	/// </summary>
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		public readonly string assetBundleName;
		readonly string _assetName;
		string _downloadingError;
		UnityEngine.AssetBundle _assetBundle;

		/// <summary>アセットの読み込み要求（バンドルが読み込まれるまで null）</summary>
		public AssetBundleRequest request { get; private set; }

		/// <summary>バンドルがまだ取得できない理由（デバッグログ用）</summary>
		public Func<string> checkGetLoadedAssetBundleReturnNullFunc;

		public AssetBundleLoadAssetOperationFull(string assetBundleName, string assetName)
		{
			this.assetBundleName = assetBundleName;
			_assetName = assetName;
			checkGetLoadedAssetBundleReturnNullFunc = () => _downloadingError
				?? (AssetBundleManager.IsDownloading(assetBundleName) ? "downloading" : "not loaded");
		}

		internal override bool Update()
		{
			if (request != null) return false;
			_assetBundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out _downloadingError);
			if (_assetBundle != null) {
				request = _assetBundle.LoadAssetAsync(_assetName);
				return false;
			}
			// Asks for more updates only while neither a bundle nor an error has arrived; an error
			// ends polling as well.
			return _downloadingError == null;
		}

		public override bool IsDone()
		{
			// Before a request exists the operation counts as done only on error, so a yielding
			// coroutine keeps waiting while the bundle downloads.
			return request == null ? _downloadingError != null : request.isDone;
		}

		public bool IsError()
		{
			return _downloadingError != null;
		}

		public override T GetAsset<T>()
		{
			if (request == null || !request.isDone) return null;
			// 名前だけで読んだアセットが求める型でなければ、その型で読み直す
			return request.asset as T ?? _assetBundle.LoadAsset<T>(_assetName);
		}
	}
}
