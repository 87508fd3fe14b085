// Stand-in for the "Alpha Mask" asset (ToJ.Mask): a component that would mask its children's renderers; draws nothing.
using UnityEngine;

namespace ToJ
{
	public class Mask : MonoBehaviour
	{
		public void ApplyMaskToChildren()
		{
		}
	}
}
