/*
 * Shows one production material slot in one of three states: locked, empty with an install prompt,
 * or holding a key ring icon. The icon is created on first use and reused after that, and a
 * particle is only spawned over a visible icon.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;

namespace Scenes.Shared {
	public class ProduceSelectedMaterialIcon : MonoBehaviour {
		private KeyRingVO _keyRingVO;
		private KeyRingIcon _keyRingIcon;
		[SerializeField]
		private CreateKeyRing _createKeyRing;
		[SerializeField]
		private GameObject _install;
		[SerializeField]
		private GameObject _lock;

		public void Initialize(KeyRingVO keyRingVO, bool isLock) {
			_keyRingVO = keyRingVO;
			// Every state object is hidden first, so a reused slot never shows two states at once.
			// A locked slot overrides both the empty (null) case and the key-ring case.
			_lock.SetActive(false);
			_install.SetActive(false);
			if (_keyRingIcon != null) {
				_keyRingIcon.gameObject.SetActive(false);
            }
			if (isLock) {
				_lock.SetActive(true);
			}
			else if (keyRingVO == null) {
				_install.SetActive(true);
			}
			else {
				if (_keyRingIcon == null) {
					_keyRingIcon = _createKeyRing.CreateKeyRingItem();
				}
				_keyRingIcon.gameObject.SetActive(true);
				_keyRingIcon.Initialize(_keyRingVO, true);
			}
		}

		[SerializeField]
		private GameObject _particlePrefab;
		private GameObject _particle;
		public GameObject CreateParticle() {
			// When no icon is visible, no particle is created and the previous _particle, or null,
			// is returned.
			if (_keyRingIcon != null && _keyRingIcon.gameObject.activeSelf) {
				_particle = Instantiate<GameObject>(_particlePrefab);
				_particle.transform.SetParent(this.transform);
				_particle.GetRectTransform().anchoredPosition = Vector3.zero;
			}
			return _particle;
		}
    }
}
