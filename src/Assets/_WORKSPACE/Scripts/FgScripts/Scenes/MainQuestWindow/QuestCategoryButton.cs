/*
 * Wraps a tab button: toggles its interactivity, sets its plain or selected sprite, and shows or
 * hides its badge object.
 */
namespace Jalriren.SceneController
{
	using UnityEngine;
	using UnityEngine.UI;

	public class QuestCategoryButton : MonoBehaviour
	{
		[SerializeField]
		Image _buttonImage;
		[SerializeField]
		GameObject _badgeObject;

		public void SetInteractive (bool flug)
		{
			GetComponent<Button>().interactable = flug;
		}

		public void SetButtonImage(Sprite sprite)
		{
			_buttonImage.sprite = sprite;
		}

		public void SetBadge(bool isActive)
		{
			_badgeObject.SetActive(isActive);
		}

	}
}
