/*
 * Fills an enemy unit panel from master data. Awake looks up the name, race and resistance child
 * objects by name once, and SetData writes only into the ones that were found.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Scenes.Shared {
	public class EnemyUnitAssignment : MonoBehaviour {

		Text _nameText;
		Text _raceText;
		EnemyResistance _enemyResistance;

		void Awake() {
			_nameText = FindTextComponent("NameText");

			// 種族
			_raceText = FindTextComponent("RaceText");

			GameObject resistanceElementGo = transform.FindDeep("EnemyResistance");
			if (resistanceElementGo != null) {
				_enemyResistance = resistanceElementGo.GetComponent<EnemyResistance>();
			}

		}

		/// <summary>
		/// Searches descendants by name with FindDeep and returns null when none exists, which
		/// SetData treats as a field to skip.
		/// </summary>
		Text FindTextComponent(string goName) {

			GameObject textElementGo = transform.FindDeep(goName);
			if (textElementGo == null) {
				return null;
			}
			return textElementGo.GetComponent<Text>();
		}

		public void SetData(EnemyUnitMasterVO master) {

			if (_nameText != null) {
				_nameText.text = master.name;
			}
			if (_raceText != null) {
				// The race label is a fixed string and does not come from the master data.
				_raceText.text = "種族:精霊";
			}

			if (_enemyResistance != null) {
				_enemyResistance.Initialize(master);
			}

		}


	}

}
