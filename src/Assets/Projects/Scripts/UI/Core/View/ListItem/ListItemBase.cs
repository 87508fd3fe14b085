/*
 * Base for list items that hide their contents while staying in the hierarchy. SetChildrenActive
 * toggles each direct child and this object's Image, records the state, and calls
 * OnChildrenActiveTrue for subclasses on activation.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI.ListItem
{
	public class ListItemBase : MonoBehaviour
	{
		private bool _isChildrenActive = true;
		public bool isChildrenActive { get { return _isChildrenActive; } }

		public void SetChildrenActive(bool active)
		{
			foreach(Transform child in gameObject.transform)
			{
				child.gameObject.SetActive(active);
			}
			// Needs an Image on this object.
			transform.GetComponent<Image> ().enabled = active;
			_isChildrenActive = active;
			if (_isChildrenActive) {
				OnChildrenActiveTrue ();
			}
		}

		protected virtual void OnChildrenActiveTrue() {}
	}
}
