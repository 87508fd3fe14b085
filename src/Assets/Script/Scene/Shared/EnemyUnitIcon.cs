/*
 * Shows an enemy's face icon, loaded asynchronously from the icon path in the master data. The
 * image is hidden while it loads and shown when the asset arrives, and only the newest load
 * subscription is kept.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.VO;

namespace Scenes.Shared {

	public class EnemyUnitIcon : MonoBehaviour {

		RawImage _iconRawImage;

		IDisposable _loadSub;

		void Awake()
		{
			GameObject iconGo = this.FindDeep("Icon");
			if (iconGo != null) {
				_iconRawImage = iconGo.GetComponent<RawImage>();
			}
		}

		public void Initialize(EnemyUnitMasterVO enemyUnitMasterVO)
		{
			SetFaceIcon(enemyUnitMasterVO);
		}

		public void SetIconColor(Color color) {
			if (_iconRawImage != null) {
				_iconRawImage.color = color;
			}
		}

		public void SetFaceIcon(EnemyUnitMasterVO vo) {

			// Disposes the previous load subscription before starting another, so at most one is
			// held at a time.
			DisposeLoadSubscription();

			if (_iconRawImage != null) {
				_iconRawImage.enabled = false;

				_loadSub = Jalriren.Core.SceneLoader.Instance.LoadAssetBundleAsync(vo.icon_path, asset =>
				{
					_iconRawImage.texture = (Texture2D)asset;
					_iconRawImage.enabled = true;
					// Releases the subscription once the texture is set, so a later call has
					// nothing left to dispose.
					DisposeLoadSubscription();
				});

			}
		}

		void DisposeLoadSubscription() {
			if (_loadSub != null) {
				_loadSub.Dispose();
				_loadSub = null;
			}
		}
	}
}
