/*
 * Shows a battle field texture, looked up by name in the shared battle assets, on a UI image, and
 * clears it on release.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle
{
	public class BackgroundField : MonoBehaviour
	{
		public RawImage fieldImage;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init (string battleFieldName)
		{
			var texture = BattleAssets.Instance.GetAsset<Texture2D> (battleFieldName);
			// A missing texture is only logged, so the image is then given null.
			if (texture == null) {
				Debug.logger.LogError ("Error", "not found battle field prefab");
			}
			fieldImage.texture = texture;
		}

		/// <summary>
		/// ターゲット表示を開始する
		/// </summary>
		public void ShowTargetMask ()
		{
		}

		/// <summary>
		/// ターゲット表示を終了する
		/// </summary>
		public void HideTargetMask ()
		{
		}

		/// <summary>
		/// 開放
		/// </summary>
		public void Dispose ()
		{
			// Only detaches the texture from the image; a later Init can assign another.
			fieldImage.texture = null;
		}
	}
}
