/*
 * Returns the sprite at index type; type must be a valid index.
 */
using UnityEngine;
namespace Jalriren.UI
{
	public class SerifPanelImages : MonoBehaviour {
		public Sprite[] serif_panel_list;

		public Sprite GetSerifPanelImage(int type) {
			return serif_panel_list[type];
		}
	}
}
