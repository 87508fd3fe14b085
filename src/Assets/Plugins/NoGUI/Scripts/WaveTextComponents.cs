/*
 * Applies the configured sorting layer name and sorting order to this object's Renderer once at
 * Start, in edit mode as well. It does nothing when there is no Renderer, and leaves the layer
 * unchanged when layerName is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Util
{
	[ExecuteInEditMode]
	public class SortingLayer : MonoBehaviour
	{
		[SortingLayerNameAttribute(true)]
		public string layerName = "Default";
		public int sortingOrder;

		private void Start ()
		{
			var mr = GetComponent<Renderer> ();
			if (mr == null) {
				return;
			}
			if (layerName != null) {
				mr.sortingLayerName = layerName;
			}

			mr.sortingOrder = sortingOrder;
		}
	}
}
