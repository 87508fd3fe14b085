/*
 * Spawns a key ring icon from a prefab in place of this placeholder. The copy is created at this
 * object's position under _parentTransform and activated. It is initialized from a player key ring
 * or a master record when one is given, and returned while the placeholder object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalriren.VO;

namespace Scenes.Shared
{
	/// <summary>
	/// キーリング生成
	/// </summary>
	public class CreateKeyRing : MonoBehaviour
	{
		[SerializeField] GameObject _keyRingPrefab;
		[SerializeField] Transform _parentTransform;

		/// <summary>
		/// キーリングプレファブ生成
		/// </summary>
		public KeyRingIcon CreateKeyRingItem(KeyRingVO keyRingVO = null)
		{
			GameObject Keyring = (GameObject)GameObject.Instantiate(_keyRingPrefab, this.transform.position, Quaternion.identity, _parentTransform);
			Keyring.gameObject.SetActive(true);
			if (keyRingVO != null)
			{
				Keyring.GetComponent<KeyRingIcon>().Initialize(keyRingVO);
			}
			// Destroy takes effect at the end of the frame, so returning the new icon afterwards
			// is unaffected.
			Destroy(this.gameObject);
			return Keyring.GetComponent<KeyRingIcon>();
		}

		public KeyRingIcon CreateKeyRingItem(KeyRingMasterVO keyRingMasterVO)
		{
			GameObject Keyring = (GameObject)GameObject.Instantiate(_keyRingPrefab, this.transform.position, Quaternion.identity, _parentTransform);
			Keyring.gameObject.SetActive(true);
			if(keyRingMasterVO != null)
			{
				Keyring.GetComponent<KeyRingIcon>().Initialize(keyRingMasterVO);
			}
			Destroy(this.gameObject);
			return Keyring.GetComponent<KeyRingIcon>();
		}
	}
}
