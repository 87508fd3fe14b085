using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Jalriren.VO;
using Jalriren.Core;

namespace Scenes.Shared {
	/// <summary>
	/// Keeps a row of selection icons cloned from a template, keyed by an index the caller
	/// supplies. Only the selected icon shows its Enable child. Initialize resets the state and
	/// should run before icons are added; an index of -1 means nothing is selected.
	/// </summary>
	public class SelectIcons : MonoBehaviour {
		[SerializeField]
		private GameObject _select;

		private int _currentSelect;
		private Dictionary<int, GameObject> _icons = new Dictionary<int, GameObject>();

		public void Initialize() {
			Clear();

			_icons.Clear();
			_currentSelect = -1;
		}
		
		public void AddSelectIcon(int index) {
			var icon = Instantiate(_select, transform, false);
			icon.SetActive(true);

			// Dictionary.Add throws on a duplicate key, so each index can be added only once per
			// Initialize.
			_icons.Add(index, icon);
		}

		public void SetSelect(int index) {
			if (_currentSelect == index)
				return;

			ToggleSelect(_currentSelect, false);
			ToggleSelect(index, true);

			_currentSelect = index;
		}

		private void ToggleSelect(int index, bool enable) {
			if (index == -1)
				return;

			var select = _icons[index].FindDeep("Enable");
			select.SetActive(enable);
		}

		private void Clear() {
			foreach (Transform t in transform) {
				// The template is kept because it is the source for every clone.
				if (t == _select.transform)
					continue;

				Destroy(t.gameObject);
			}
		}

	}
}
