/*
 * Shows a key ring before and after production. The snapshot passed in is drawn next to the
 * player's current key ring with the same id, and the text shows the description of the last
 * passive ability code in the updated ring's list.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Shared;

namespace Jalriren.SceneController {
    public class ProduceResultWindow: WindowBase {
		[SerializeField]
		private Text _abilityText;
		[SerializeField]
		private CreateKeyRing _beforeKeyRingItem;
		[SerializeField]
		private CreateKeyRing _afterKeyRingItem;

		public void Initialize(KeyRingVO beforeKeyRing) {
			KeyRingVO afterKeyRing = App.core.playerVO.keyRings.Find(x => x.id == beforeKeyRing.id);
			_beforeKeyRingItem.CreateKeyRingItem(beforeKeyRing);
			_afterKeyRingItem.CreateKeyRingItem(afterKeyRing);
			List<int> codes = afterKeyRing.passiveAbilityCodes;
			// Takes the last entry as the newly gained ability, so the updated ring needs at least
			// one code; an empty list makes Count - 1 equal -1.
			int code = codes[codes.Count - 1];
            _abilityText.text = App.core.passiveAbilityMasterDic[code].description;
		}

		public void OnClickCloseButton() {
			Close();
		}

		/// <summary>
		/// Dispose also destroys the window's GameObject, so each result is shown in a fresh
		/// instance.
		/// </summary>
		protected override void Dispose() {
			base.Dispose();
			Destroy(gameObject);
		}
    }
}
