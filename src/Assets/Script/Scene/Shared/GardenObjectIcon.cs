/*
 * Loads a garden item's icon from an asset bundle and sizes its RawImage to match. The image is
 * looked up lazily, hidden during the load and shown when the asset arrives. Vehicles get a fixed
 * enlarged size and a raised position; other items are scaled so that their longer side becomes
 * 128.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.VO;
using Jalriren;
using Jalriren.Core;

namespace Scenes.Shared {

	public class GardenObjectIcon : MonoBehaviour {

		RawImage _gardenObjectImage;

		IDisposable _loadSub;

		/// <summary>
		/// Caches the RawImage of the descendant named Icon on first access, and searches again on
		/// each access until it has been found.
		/// </summary>
		RawImage gardenObjectImage {
			get {
				if (_gardenObjectImage == null) {
					GameObject iconGo = this.FindDeep ("Icon");
					if (iconGo != null) {
						_gardenObjectImage = iconGo.GetComponent<RawImage> ();
					}
				}
				return _gardenObjectImage;
			}
		}

		public void Initialize(ItemMasterVO itemMasterVO)
		{
			SetGardenObjectIcon(itemMasterVO);
		}

		public void SetGardenObjectIcon(ItemMasterVO itemMasterVO) {

			DisposeLoadSubscription();

			gardenObjectImage.enabled = false;
			_loadSub = SceneLoader.Instance.LoadAssetBundleAsync(itemMasterVO.asset_bundle_icon_path, asset =>
			{
				gardenObjectImage.enabled = true;

				// GardenObjectのpixel 情報を取得

				GardenObjectVO vo = new GardenObjectVO(itemMasterVO);

				// The last six digits of parameter_code being 111111 mark the vehicle case; for
				// example 3111111 % 1000000 is 111111.
				if (vo.parameter_code % 1000000 == 111111) {

					// 乗り物の場合

					// テクスチャの大きさを裏で元に戻しているので、再度拡大
					(gardenObjectImage.transform as RectTransform).sizeDelta = new Vector2(64, 64) * 1.8f;

					// 拡大後、高さを移動する 
					(gardenObjectImage.transform as RectTransform).anchoredPosition = new Vector2(0, 15);

				} else {

					// それ以外の場合

					float value = (vo.texPixel.x > vo.texPixel.y) ? vo.texPixel.x : vo.texPixel.y;
					// For example, a 256×64 texture gives value 256 and magnification 2, so the
					// size is 128×32; a 64×32 texture gives 0.5, so the image is enlarged to
					// 128×64.
					float magnification = value / 128;
				
					(gardenObjectImage.transform as RectTransform).sizeDelta = new Vector2(vo.texPixel.x / magnification, vo.texPixel.y / magnification);
				}

				gardenObjectImage.texture = (Texture2D)asset;

			});
		}

		void DisposeLoadSubscription() {
			if (_loadSub != null) {
				_loadSub.Dispose();
				_loadSub = null;
			}
		}
	}
}
