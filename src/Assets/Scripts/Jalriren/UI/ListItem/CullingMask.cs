/*
 * Hides and shows list rows by scroll position. On each frame, for every child of "Content" that
 * has a ListItemBase, it measures the row's vertical position as Content's offset plus the row's,
 * and toggles the row's children only when its visible state must change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI.ListItem
{
	[RequireComponent(typeof(Mask),typeof(Image))]
	public class CullingMask : MonoBehaviour 
	{
		Transform _listContent;
		const float BUFFER_Y = 10f;

		void Awake()
		{
			_listContent = transform.FindChild ("Content");
		}

		void Update () 
		{	
			foreach (Transform itemTransform in _listContent) {
				var item = itemTransform.GetComponent<ListItemBase> ();
				if (item == null)
					continue;

				if (item.isChildrenActive) {
					if (OutScrollRect (itemTransform)) {
						item.SetChildrenActive (false);
					}
				} else {
					if (!OutScrollRect (itemTransform)) {
						item.SetChildrenActive (true);
					}
				}
			}
		}

		bool OutScrollRect(Transform itemTransform)
		{
			// A row counts as outside above the mask once y is at least its own height plus 10,
			// and below it once y is at most minus the mask height minus 10. With a row 100 high
			// and a mask 400 high, it hides at y ≥ 110 or y ≤ −410.
			if (GetPosYRelativeMask (itemTransform) >=
				(itemTransform as  RectTransform).sizeDelta.y + BUFFER_Y) {
				return true;
			}

			if (GetPosYRelativeMask (itemTransform) <=
				-(transform as  RectTransform).sizeDelta.y - BUFFER_Y) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// ContentのlocalPositionと指定したノードのlocalPositionを足して、
		/// Mask領域がスクロールして表示したとしたらどの位置に来るか算出
		/// </summary>
		float GetPosYRelativeMask(Transform itemTransform)
		{
			// Adds the two local positions, so rotation and scale of Content are not taken into
			// account.
			Vector3 headerPos = (_listContent as RectTransform).localPosition;
			Vector3 imagePos = (itemTransform as RectTransform).localPosition;

			Vector3 worldPos = headerPos + imagePos;

			return worldPos.y;
		}

	}
}
