/*
 * Clears the Unity asset cache a quarter second after this window first reaches the Opened mode,
 * then closes itself and opens a confirmation window that carries onCacheCleared only when the
 * clear succeeded.
 */
using UnityEngine;
using System;
using UniRx;
using Jalriren.Util;

namespace Jalriren.SceneController
{
	public class NowCacheClearingWindow: WindowBase
	{
		public Action onCacheCleared;

		protected override void Awake ()
		{
			base.Awake ();

			// First() makes the clear run once, on the first frame in which mode is seen as
			// Opened.
			transform.ObserveEveryValueChanged (_ => mode)
				.Where (a => a == WindowBase.Mode.Opened)
				.First ()
				.Subscribe (mode => {
					Observable.Timer (TimeSpan.FromMilliseconds (250)).Subscribe (_ => {
						//キャッシュクリア
						bool isCached = Caching.CleanCache ();

						AnimationClose (null);

						if (isCached) {
							//キャッシュクリアの完了を知らせるウインドウを表示する
							ConfirmWindow confirmWindow = ConfirmWindow.Build ("確認", "キャッシュクリアしました。", onCacheCleared);
							WindowManager.OpenWithModal (confirmWindow);
						} else {
							ConfirmWindow confirmWindow = ConfirmWindow.Build ("確認", "キャッシュクリアできませんでした。", null);
							WindowManager.OpenWithModal (confirmWindow);
						}

						("Cache Cleared!" + isCached).Log ();
					});
				});
		}
		
		protected override void Dispose ()
		{
			base.Dispose ();

			// インスタンスの消去
			UnityEngine.Object.Destroy (gameObject);
		}
	}
}
