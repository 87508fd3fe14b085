/*
 * Marks a garden spot with the direction a unit faces there.
 */
using UnityEngine;
namespace Scenes.Garden
{
	public class GardenPlaceSpot : MonoBehaviour
	{
		public GardenUnit3d.Direction direction;
	}
}
