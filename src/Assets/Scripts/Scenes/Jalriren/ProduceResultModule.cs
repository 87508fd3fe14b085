/*
 * Fills the production result panel with the key ring's level now and after one level-up. It also
 * lists every ability the ring's master code can grant, heaviest weight first, each with its share
 * of the total weight as a rounded percent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Scenes.Produce {
    public class ProduceResultModule : MonoBehaviour {
		[SerializeField]
		private Text _beforeLevelText;
		[SerializeField]
		private Text _afterLevelText;
		[SerializeField]
		private GameObject _pickableAbilityPrefab;
		[SerializeField]
		private Transform _pickableAbilityList;

		public void SetData(KeyRingVO keyRingVO) {
			SetLevel(keyRingVO.level, keyRingVO.level + 1);
			BuildPickableAbility(keyRingVO.master.code);
		}

		private void SetLevel(int beforeLevel, int afterLevel) {
			_beforeLevelText.text = _afterLevelText.text = "";
			// A level of 0 leaves its text empty. Each ASCII digit is shifted into the full-width
			// digit range, so level 12 shows as Lv１２.
			if (beforeLevel != 0) {
				_beforeLevelText.text = "Lv" + Regex.Replace(beforeLevel.ToString(), @"[0-9]", p => ((char)(p.Value[0] - '0' + '０')).ToString());
			}
			if (afterLevel != 0) {
				_afterLevelText.text = "Lv" + Regex.Replace(afterLevel.ToString(), @"[0-9]", p => ((char)(p.Value[0] - '0' + '０')).ToString());
			}
		}

		private void BuildPickableAbility(int code) {
			List<KeyRingComposingMasterVO> composings = MasterVO.Instance.KeyRingComposingMasterDic[code];
			float sum = composings.Sum(x => x.weight);

			// Child 0 is kept and every later child is removed. DestroyImmediate lowers childCount
			// at once, which lets this loop end; a deferred Destroy would leave the count
			// unchanged inside the loop.
			while (_pickableAbilityList.transform.childCount > 1) {
				DestroyImmediate(_pickableAbilityList.transform.GetChild(1).gameObject);
			}
			List<KeyRingComposingMasterVO> sortedComposings = composings.OrderByDescending(y => y.weight).ToList();
            foreach (KeyRingComposingMasterVO composing in sortedComposings) {
				string description = App.core.passiveAbilityMasterDic[composing.passive_ability_code].description;

				GameObject pickableAbility = Instantiate<GameObject>(_pickableAbilityPrefab);
				// The share is weight / sum * 100, rounded. Weights 3 and 1 give 75 and 25.
				// Rounded shares need not total 100: three equal weights give 33 each.
				pickableAbility.GetComponent<PickableAbility>().SetData(description, System.Math.Round(composing.weight / sum * 100).ToString());
				pickableAbility.transform.SetParent(_pickableAbilityList.transform, false);
				pickableAbility.SetActive(true);
			}
		}
    }
}
