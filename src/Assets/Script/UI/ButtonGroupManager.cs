/*
 * Registry that ButtonManager instances join under their group code, so that every registered
 * group can be refreshed in one call. It is reached through a singleton that is found lazily.
 */
using System.Collections.Generic;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI{
	public class ButtonGroupManager : MonoBehaviour {

		public enum ButtonGroupCode {
			Garden,
			WorldMap,
			CharMap,
		}

		static ButtonGroupManager _instance;
		/// <summary>
		/// On first access, searches under App.Instance for the object named ButtonGroupManager and
		/// caches its component.
		/// </summary>
		public static ButtonGroupManager Instance {
			get {
				if (_instance == null) {
					_instance = Core.App.Instance.FindDeep("ButtonGroupManager").GetComponent<ButtonGroupManager>();
				}
				return _instance;
			}
		}
	
		Dictionary<ButtonGroupCode, ButtonManager> _buttonManagerDic = new Dictionary<ButtonGroupCode, ButtonManager>();

		/// <summary>
		/// The first manager for a code is kept; a later one replaces it only when the stored one
		/// compares equal to null, as a destroyed Unity object does.
		/// </summary>
		public void AddButtonManager(ButtonManager buttonManager)
		{
			if (!_buttonManagerDic.ContainsKey(buttonManager.buttonGroupCode)) {
				_buttonManagerDic.Add(buttonManager.buttonGroupCode, buttonManager);
			} else if(_buttonManagerDic[buttonManager.buttonGroupCode] == null) {
				_buttonManagerDic[buttonManager.buttonGroupCode] = buttonManager;
			}
		}

		public void UpdateButtonGroups() {
			foreach (var item in _buttonManagerDic.Values)
 			{
				// Skips entries whose manager has been destroyed since it registered.
				if (item != null) {
					item.UpdateButtons();
				}
 			}
		}
	}
}
