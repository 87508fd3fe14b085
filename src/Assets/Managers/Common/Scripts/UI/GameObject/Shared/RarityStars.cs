using UnityEngine;
using Jalriren.Core;

namespace Scenes.Shared {
	/// <summary>
	/// Rebuilds the child star images for a rarity value, using textures from
	/// SceneLoader.Instance.uiAssets. A rarity below 5 gets one small star per point, placed along
	/// an arc; the offsets are scaled by this RectTransform's width relative to 128. A rarity of 5
	/// or more gets one large star at a fixed offset that is not scaled.
	/// </summary>
	public class RarityStars : MonoBehaviour {
		private const float BASE_RADIUS = 128f;

		private float radiusRatio {
			get {
				var rectTransform = transform as RectTransform;

                // A width of 256 gives a ratio of 2, which doubles every arc offset.
                return rectTransform.sizeDelta.x/BASE_RADIUS;
			}
		}

		// レアリティのスターを生成
		public void InstantiateRarityStars (int rarity) {
            // 全部消す
			foreach (Transform t in gameObject.transform) {
				// Destroy takes effect at the end of the frame, so the old stars are still
				// children while the new ones are added.
				GameObject.Destroy (t.gameObject);
			}

            // 星を作って配置
			if (rarity < 5) {
				// Only indices 0 to 3 have a case. A rarity of 4 draws four stars whose scale
				// rises from 0.7 to 1; a rarity of zero or less draws none.
				for (int i = 0; i < rarity; i++) {
					switch (i) {
					case 0:
						InstantiateRarityStar (SceneLoader.Instance.uiAssets.rarityStar1, 0.7f, new Vector2 (-52f, -17f) * radiusRatio);
						break;
					case 1:
						InstantiateRarityStar (SceneLoader.Instance.uiAssets.rarityStar1, 0.8f, new Vector2 (-45f, -31f) * radiusRatio);
						break;
					case 2:
						InstantiateRarityStar (SceneLoader.Instance.uiAssets.rarityStar1, 0.9f, new Vector2 (-30f, -43f) * radiusRatio);
						break;
					case 3:
						InstantiateRarityStar (SceneLoader.Instance.uiAssets.rarityStar1, 1f, new Vector2 (-10f, -50f) * radiusRatio);
						break;
					}
				}
			} else {
                // ☆５は一つで
				InstantiateRarityStar (SceneLoader.Instance.uiAssets.rarityStar5, 1.0f, new Vector2 (-35f, -35f));
			}
		}

        // 星を作る
		private void InstantiateRarityStar (Texture2D texture, float scale, Vector2 anchoredPos) {
			// The star is sized to the texture's pixel size before scaling. SetParent with false
			// keeps its local values instead of its world position.
			var rarityStarGO = new GameObject ();
			var rectTransform = rarityStarGO.AddComponent<RectTransform> ();
			rectTransform.SetParent (this.transform, false);
			rectTransform.sizeDelta = new Vector2 (texture.width, texture.height);
			rectTransform.localScale = new Vector3 (scale, scale);
			rectTransform.anchoredPosition = anchoredPos;

			var rawImageStar = rarityStarGO.AddComponent<UnityEngine.UI.RawImage> ();
			rawImageStar.texture = texture;
		}
	}
}
