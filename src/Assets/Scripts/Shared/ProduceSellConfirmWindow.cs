/*
 * Confirms the sale of a set of key rings. One icon per ring is created with alpha materials under
 * the content area, and the total of each ring's master selling_item_num is shown. Deciding sends
 * the ids to the proxy and, once the sale completes, calls the sell screen's Initialize(null) and
 * OnClickRemoveButton and then closes with an animation.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Scenes.Shared {
    public class ProduceSellConfirmWindow : WindowBase {
		[SerializeField]
		private GameObject _keyRingPrefab; //KeyRingIconPrefab
		[SerializeField]
		private Material _alphaMaterial;
		[SerializeField]
		private Material _alphaTextMaterial;
		[SerializeField]
		private Transform _content;
		[SerializeField]
		private Text _getSoulsNumText;
		private ProduceSellScreen _produceSellScreen;
		private List<KeyRingIcon> _keyRingIconList = new List<KeyRingIcon>();

		public void Initialize(List<KeyRingVO> keyRingList, ProduceSellScreen produceSellScreen) {
			_produceSellScreen = produceSellScreen;
			foreach (var keyRingVO in keyRingList) {
				GameObject go = Instantiate<GameObject>(_keyRingPrefab);
				go.SetActive(true);
				KeyRingIcon keyRingIcon = go.GetComponent<KeyRingIcon>();
				keyRingIcon.Initialize(keyRingVO, true);
				keyRingIcon.SetMaterial(_alphaMaterial, _alphaTextMaterial);
				keyRingIcon.transform.SetParent(_content, false);
				_keyRingIconList.Add(keyRingIcon);
			}

			// The total adds up each ring's selling_item_num: rings selling for 3, 3 and 5 show
			// 11.
			_getSoulsNumText.text = _keyRingIconList.Sum(x => x._keyRingVO.master.selling_item_num).ToString();
		}

		public void OnClickDecideButton() {
			List<int> idList = new List<int>();
			foreach (KeyRingIcon icon in _keyRingIconList) {
				// Destroyed icons are skipped; a destroyed Unity object compares equal to null
				// here.
				if (icon != null) {
					idList.Add(icon._keyRingVO.id);
				}
			}

			// The sell screen is only refreshed and the window only closed inside the success
			// callback, after the proxy reports the sale.
			App.proxy.keyRingProxy.SellKeyRings(idList, () => {
				_produceSellScreen.Initialize(null);
				_produceSellScreen.OnClickRemoveButton();
				AnimationClose();
			});
		}

		public void OnClickCancelButton() {
			AnimationClose();
		}

		/// <summary>
		/// Dispose also destroys the window's GameObject, so each confirmation is a fresh instance
		/// with a fresh icon list.
		/// </summary>
		protected override void Dispose() {
			base.Dispose();
			Destroy(gameObject);
		}
	}
}
