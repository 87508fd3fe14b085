/*
 * Fills stat labels from a unit, a stat bonus or a key ring. Awake looks up the Text on each named
 * descendant once; a label missing from the hierarchy stays null and every overload skips it, so
 * one component serves layouts that show only some of the stats. Units show plain totals. Status
 * bonuses can hide non-positive entries together with the Image behind them. Key rings show signed
 * values and leave zero blank. In all three, the double ratio is divided by 10 and shown with a
 * percent sign.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using System.Collections.Generic;

namespace Scenes.Shared {
    /// <summary>
    /// ステータス配置コンポーネント
    /// </summary>
    public class StatusAssignment : MonoBehaviour {
        private Text _hpText;
        private Text _mpText;
        private Text _atkText;
        private Text _magicAtkText;
        private Text _defText;
        private Text _magicDefText;
        private Text _mindText;
        private Text _agilityText;
        private Text _doubleRatioText;

        private void Awake() {
            _hpText = FindTextComponent("HP");
            _mpText = FindTextComponent("MP");
            _atkText = FindTextComponent("Atk");
            _magicAtkText = FindTextComponent("MagicAtk");
            _defText = FindTextComponent("Def");
            _magicDefText = FindTextComponent("MagicDef");
            _mindText = FindTextComponent("Mind");
            _agilityText = FindTextComponent("Agility");
            _doubleRatioText = FindTextComponent("DoubleRatio");
        }

		private Text FindTextComponent(string goName) {
			var go = transform.FindDeep(goName);
			// A missing object yields a null label rather than an error.
			if (go == null)
				return null;

			return go.GetComponent<Text>();
		}

		// ユニットのステータスを設定
        public void SetData(UnitVO unitVO) {
            // Values are written without a sign, and the double ratio gets a % suffix.
            if (_hpText != null) { _hpText.text = unitVO.max_hp.ToString(); }
            if (_mpText != null) { _mpText.text = unitVO.max_mp.ToString(); }
            if (_atkText != null) { _atkText.text = unitVO.physical_offence.ToString(); }
            if (_magicAtkText != null) { _magicAtkText.text = unitVO.magical_offence.ToString(); }
            if (_defText != null) { _defText.text = unitVO.physical_defence.ToString(); }
            if (_magicDefText != null) { _magicDefText.text = unitVO.magical_defence.ToString(); }
            if (_mindText != null) { _mindText.text = unitVO.total_mind.ToString(); }
            if (_agilityText != null) { _agilityText.text = unitVO.total_agility.ToString(); }
            if (_doubleRatioText != null) { _doubleRatioText.text = (unitVO.total_double_ratio / 10).ToString() + "%"; }
        }

		// ステータスのステータスを設定
		public void SetData(StatusVO statusVO, bool isPlusSign = true) {
			string plus = isPlusSign ? "+" : string.Empty;

			// Pairing each label with its value lets one loop apply the same show, hide and sign
			// rules. double_ratio 155 becomes 15 by integer division and is shown as "+15%".
			var texts = new (Text Key, int Value)[] {
				(_hpText, statusVO.hp),
				(_mpText, statusVO.mp),
				(_atkText, statusVO.physical_offence),
				(_magicAtkText, statusVO.magical_offence),
				(_defText, statusVO.physical_defence),
				(_magicDefText, statusVO.magical_defence),
				(_mindText, statusVO.mind),
				(_agilityText, statusVO.agility),
				(_doubleRatioText, statusVO.double_ratio / 10),
			};

			foreach (var keyValue in texts) {
				var text = keyValue.Key;
				if (text == null)
					continue;

				// The label's parent acts as its backing row, and the Image on that row is
				// switched together with the text.
				var parent = text.transform.parent.gameObject;

				// With the sign on, an entry of zero or less is hidden completely; mp 0 hides the
				// whole MP row. With the sign off, every value is shown, and negatives show only
				// their minus sign.
				if (isPlusSign && keyValue.Value <= 0) {
					var hiddenImage = parent.GetComponent<Image>();
					if (hiddenImage != null) {
						hiddenImage.enabled = false;
					}
					text.enabled = false;
					continue;
				} else {
					// Re-enabling the row matters on reuse, where a previous call may have hidden
					// it.
					var image = parent.GetComponent<Image>();
					if (image != null) {
						image.enabled = true;
					}

					text.enabled = true;
				}

				text.text = plus + keyValue.Value;

				if (text == _doubleRatioText) {
					text.text += "%";
				}
			}
		}

		// キーリングのステータスを設定
		public void SetData(KeyRingVO keyRingVO) {
			// The format gives "+12" for 12 and "-3" for -3. A result of "0" is replaced with an
			// empty string, so zero leaves the label blank.
			if (_hpText != null) { _hpText.text = keyRingVO.hp.ToString("+#;-#;"); if (_hpText.text.Equals("0")) _hpText.text = string.Empty; }
			if (_mpText != null) { _mpText.text = keyRingVO.mp.ToString("+#;-#;"); if(_mpText.text.Equals("0")) _mpText.text = string.Empty; }
			if (_atkText != null) { _atkText.text = keyRingVO.physical_offence.ToString("+#;-#;"); if (_atkText.text.Equals("0")) _atkText.text = string.Empty; }
			if (_magicAtkText != null) { _magicAtkText.text = keyRingVO.magical_offence.ToString("+#;-#;"); if(_magicAtkText.text.Equals("0")) _magicAtkText.text = string.Empty; }
			if (_defText != null) { _defText.text = keyRingVO.physical_defence.ToString("+#;-#;"); if(_defText.text.Equals("0")) _defText.text = string.Empty; }
			if (_magicDefText != null) { _magicDefText.text = keyRingVO.magical_defence.ToString("+#;-#;"); if(_magicDefText.text.Equals("0")) _magicDefText.text = string.Empty; }
			if (_mindText != null) { _mindText.text = keyRingVO.mind.ToString("+#;-#;"); if(_mindText.text.Equals("0")) _mindText.text = string.Empty; }
			if (_agilityText != null) { _agilityText.text = keyRingVO.agility.ToString("+#;-#;"); if(_agilityText.text.Equals("0")) _agilityText.text = string.Empty; }
			// Here the blank check tests the raw value, and only an exact zero blanks the label.
			// The % is added after the divided value is formatted.
			if (_doubleRatioText != null) { _doubleRatioText.text = (keyRingVO.double_ratio / 10).ToString("+#;-#;") + "%"; if(keyRingVO.double_ratio == 0) _doubleRatioText.text = string.Empty; }
		}
	}
}
