/*
 * Links the SpriteChangeTab children found at Awake: when any of them becomes selected, it records
 * that index and returns every other tab that is not disabled to enabled. The index setters
 * forward to a tab after an upper-bound check.
 */
using UnityEngine;

namespace Jalriren.UI
{
	public class TabGroup : MonoBehaviour {

		SpriteChangeTab[] _tabs;
		int _currentSelectedIndex = -1;

		void Awake()
		{
			_tabs = this.transform.GetComponentsInChildren<SpriteChangeTab>();
			for(int i = 0; i < _tabs.Length; ++i) {
                // A copy of i, so each lambda keeps its own index rather than sharing the loop
                // variable.
                int tmp_i = i;
				_tabs[i].onUpdateTabGroup += () =>
				{
                    _currentSelectedIndex = tmp_i;
                    UpdateTabsState();
				};
			}
		}

		private void UpdateTabsState()
		{
            for(int i = 0; i < _tabs.Length; ++i) {
                SpriteChangeTab tab = _tabs[i];
                if (tab.currentState == SpriteChangeTab.STATE_DISABLE) continue;
                if (_currentSelectedIndex != i) {
                    tab.SetEnable();
                }
            }
		}

		public void SetOptionalTabSelected(int index)
		{
			if(index > _tabs.Length -1) {
				return;
			}
			_tabs[index].SetSelected();
		}

		public void SetOptionalTabDisabled(int index)
		{
			if(index > _tabs.Length -1) {
				return;
			}
			_tabs[index].SetDisabled();
		}

        public void SetExclamationIcon(int index, bool isActive)
        {
            if(index > _tabs.Length -1) {
                return;
            }
            _tabs[index].SetExclamationIcon(isActive);
        }
	}
}
