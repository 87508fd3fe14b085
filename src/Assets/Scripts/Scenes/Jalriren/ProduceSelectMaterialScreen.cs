/*
 * Lets the player choose up to required_quantity material key rings for one key ring. Candidates
 * fill a scroll view, earlier picks from materialList are restored as the selected ids, and clicks
 * add or remove ids within the limit. Deciding sends every selected ring back to the material
 * screen given at setup and then calls onReturnClick.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Shared;
using Scenes.UnitMenu.KeyRingsList;
using UnityEngine;

namespace Jalriren.SceneController {
    public class ProduceSelectMaterialScreen: ScreenBase {
		private KeyRingVO _keyRingVO;
		private ProduceMaterialScreen _materialScreen;
		[SerializeField]
		private List<GameObject> _whenNothingInActiveList;
		[SerializeField]
		private List<GameObject> _whenNothingActiveList;
		[SerializeField]
		private KeyRingsListScrollView _keyRingsListScrollView;

		public void Initialize(KeyRingVO keyRingVO, List<KeyRingVO> keyRingVOs, List<KeyRingVO> materialList, ProduceMaterialScreen materialScreen) {
			_materialScreen = materialScreen;
			_keyRingVO = keyRingVO;

			if (keyRingVOs.Count == 0) {
				Nothing();
			}
			else {
				_keyRingsListScrollView.Init(keyRingVOs, true, null, KeyRingsListScrollView.ShadowState.none);
				KeyRingsListItem header = _keyRingsListScrollView._keyRingsItemList[0];
				header.name = TutorialVO.TUTORIAL_KEYRING_NAME;
				foreach (var item in _keyRingsListScrollView._keyRingsItemList) {
					AddOnClick(item.gameObject);
				}
				// Null entries in materialList are dropped, so only filled slots become selected
				// ids.
				_keyRingsListScrollView._selectedList = materialList.Where(x => x != null).Select(x => x.id).ToList();

				// The cursor state is set only when the restored picks already reach
				// required_quantity. With 2 of 3 picked, it stays none.
				if (_keyRingsListScrollView._selectedList.Count == _keyRingVO.required_quantity) {
					_keyRingsListScrollView.SetCursors(KeyRingsListScrollView.ShadowState.set);
				}
				else {
					_keyRingsListScrollView.SetCursors(KeyRingsListScrollView.ShadowState.none);
				}
			}
		}

		private void AddOnClick(GameObject go) {
			go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnClickKeyRingsListItem(go.GetComponent<KeyRingsListItem>()));
		}

		public void OnClickKeyRingsListItem(KeyRingsListItem keyRingsListItem) {
			// Clicking a selected ring removes it at any count. Clicking an unselected ring when
			// the count already equals required_quantity does nothing, so the selection never
			// grows past the limit.
			if (_keyRingsListScrollView._selectedList.Contains(keyRingsListItem._keyRingVO.id)) {
				// 素材を取り除く
				_keyRingsListScrollView._selectedList.Remove(keyRingsListItem._keyRingVO.id);
				_keyRingsListScrollView.SetCursors(KeyRingsListScrollView.ShadowState.remove);
				return;
			}

			if (_keyRingsListScrollView._selectedList.Count < _keyRingVO.required_quantity) {
				// 素材を追加
				_keyRingsListScrollView._selectedList.Add(keyRingsListItem._keyRingVO.id);
				if (_keyRingsListScrollView._selectedList.Count == _keyRingVO.required_quantity) {
					// 全部選び終わった
					_keyRingsListScrollView.SetCursors(KeyRingsListScrollView.ShadowState.set);
				}
				else {
					// カーソルだけ変える
					_keyRingsListScrollView.SetCursors(KeyRingsListScrollView.ShadowState.none);
				}
			}
		}

		public void OnClickDecideButton() {
			// The material screen receives the selected rings before this screen returns.
			_materialScreen.SetData(_keyRingsListScrollView.FindAllSelectedKeyRings());
			onReturnClick();
		}

		private void Nothing() {
			foreach (GameObject item in _whenNothingInActiveList) {
				item.SetActive(false);
			}
			foreach (GameObject item in _whenNothingActiveList) {
				item.SetActive(true);
			}
		}
    }
}
