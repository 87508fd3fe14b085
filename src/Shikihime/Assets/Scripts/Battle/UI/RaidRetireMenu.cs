/*
 * Holds the continue and abort callbacks given to Initialize and invokes them from the menu's
 * button handlers. Each handler logs its callback and does nothing when none is set.
 */
using UnityEngine;

namespace Jalriren.Battle.UI
{
	public class RaidRetireMenu : MonoBehaviour
	{
		private System.Action _onClickAbort;
		private System.Action _onClickContinue;

		public void Initialize(System.Action onClickContinue, System.Action onClickAbort)
		{
			_onClickAbort = onClickAbort;
			_onClickContinue = onClickContinue;
		}

		public void OnClickAbort()
		{
			Debug.Log (_onClickAbort);
			if(_onClickAbort != null)
			{
				_onClickAbort();
			}
		}

		public void OnClickContinue()
		{
			Debug.Log (_onClickContinue);
			if(_onClickContinue != null)
			{
				_onClickContinue();
			}
		}
	}
}
