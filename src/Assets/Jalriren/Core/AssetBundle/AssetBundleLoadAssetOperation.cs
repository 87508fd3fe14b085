/*
 * Base for asynchronous asset loads that a coroutine can yield on directly: MoveNext returns true
 * until IsDone, and because Current is always null Unity resumes the coroutine every frame until
 * the load finishes.
 */
using System.Collections;

namespace Jalriren.Core.AssetBundle
{
	/// <summary>
	/// アセットバンドルからアセットを読む非同期処理。コルーチンで yield return すると読み終わるまで待つ
	/// </summary>
	public abstract class AssetBundleLoadAssetOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }

		/// <summary>AssetBundleManager が毎フレーム呼ぶ。処理中なら true</summary>
		internal abstract bool Update();
		public abstract bool IsDone();
		public abstract T GetAsset<T>() where T : UnityEngine.Object;

		public UnityEngine.Object GetAsset()
		{
			return GetAsset<UnityEngine.Object>();
		}
	}
}
