/*
 * Button set for one screen that registers with ButtonGroupManager at Start. It unlocks the tower
 * button once the player's rank reaches 10 and shows a sub-button while it is locked.
 */
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI{
	public class ButtonManager : MonoBehaviour {

		public ButtonGroupManager.ButtonGroupCode buttonGroupCode;

		[SerializeField] Button _towerButton;
		[SerializeField] GameObject _towerSubButton;

		void Start() {
			ButtonGroupManager.Instance.AddButtonManager(this);
			UpdateButtons();
		}

		public void UpdateButtons() {
			if (_towerButton != null) {
				// Rank 9 leaves the button disabled with the sub-button shown, and rank 10 enables
				// it; _towerSubButton is used whenever _towerButton is set.
				if (Core.App.core.playerVO.rank >= 10) {
					_towerButton.interactable = true;
					_towerSubButton.SetActive(false);
				} else {
					_towerButton.interactable = false;
					_towerSubButton.SetActive(true);
				}
			}
		}

		public void OnClickTowerButton() {
			// The rank 10 in this message is written separately from the check in UpdateButtons.
			ConfirmWindow window = ConfirmWindow.Build("確認", "プレイヤーランク" + 10 + "で解放されます。", null);
      		WindowManager.OpenWithModal(window);
		}
	}
}
