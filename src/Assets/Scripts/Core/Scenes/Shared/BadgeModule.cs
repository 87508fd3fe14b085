/*
 * Displays one badge. On Start it registers with BadgeManager under its badge type, which pushes
 * the alpha, icon and count into it; a count of 0 shows no text.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Scenes.Shared;

namespace Scenes.Shared
{
	public class BadgeModule : MonoBehaviour 
	{	
		[SerializeField]
		private Image _badgeImage;
		[SerializeField]
		private Text _badgeText;
		
		private CanvasGroup _canvasGroup;
		public BadgeManager.BadgeType _badgeType;

		void Start ()
		{
			// The CanvasGroup must be fetched before registering, because registering calls
			// SetManagerData right away.
			_canvasGroup = GetComponent<CanvasGroup>();
			BadgeManager.Instance.SetBadgeModule(this);
		}

		public void SetManagerData(BadgeData data)
		{
			_canvasGroup.alpha = data.alpha;
			_badgeImage.sprite = data.icon;
			_badgeText.text = data.num != 0 ? data.num.ToString() : string.Empty;
		}
	}
}
