/*
 * Spins the object about z at _rotationDegreePerSec, scaled by frame time.
 */
using UnityEngine;
namespace Jalriren.UI
{
	public class RotationObject : MonoBehaviour
	{
		[SerializeField]
		private float _rotationDegreePerSec = 90.0f;

		void Update()
		{
			transform.Rotate(new Vector3(0, 0, _rotationDegreePerSec * Time.deltaTime));
		}
	}
}
