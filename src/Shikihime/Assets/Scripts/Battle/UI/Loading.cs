/*
 * Shows or hides its own GameObject and sets a black tint of the given alpha on its RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
	public class Loading : MonoBehaviour
	{
		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void SetAlphaColor(float alpha)
		{
			GetComponent<RawImage>().color = new Color(0f,0f,0f,alpha);
		}
	}
}
