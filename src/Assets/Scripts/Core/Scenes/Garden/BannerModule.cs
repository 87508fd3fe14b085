/*
 * Auto-scrolling banner strip. Update counts time, and every five seconds Scroll moves the content
 * one banner to the left, wrapping back to the first after the last child. The indicator buttons
 * highlight the current index. Clicking banner 0 or 1 opens the payment shop window as a modal.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine.UI;

namespace Scenes.Garden
{
	public class BannerModule : MonoBehaviour
	{
		[SerializeField]
		private GameObject _content;
		[SerializeField]
		private GameObject[] _buttons;

		[SerializeField]
		private Sprite _buttonUp;
		[SerializeField]
		private Sprite _buttonDown;

		[SerializeField]
		private GameObject _paymentShopBuyWindowPrefab;


		private float _sec;
		private int _currentIndex;

		private GoTween _tween;
		
		private const float SCROLL_TIME = 5f;
		private const float BANNER_WIDTH = 230f;

		public void Awake()
		{
			_currentIndex = 0;
			_sec = 0f;
			SetButtonLighting();
		}

		public void Update()
		{
			if (_sec >= SCROLL_TIME)
			{
				// Passing -1 advances by one instead of jumping to a given index.
				Scroll(-1);
				_sec = 0f;
			}
			_sec += Time.deltaTime;
		}

		private void Scroll(int index = -1)
		{
			int count = _content.transform.childCount;
			if (index >= 0)
      { 
				_currentIndex = index;
      }
			else
      { 
				_currentIndex++;
			}
			
			// With 3 children, index 2 advances to 3 and wraps to 0.
			if (_currentIndex >= count)
			{ 
				_currentIndex = 0;
			}
			
			SetButtonLighting();
			
			GoTweenConfig config = new GoTweenConfig();
			// Each banner is 230 units wide, so index 2 moves the content to x = -460 over one
			// second.
			config.addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(-_currentIndex * BANNER_WIDTH, 0), false))
				.setEaseType(GoEaseType.QuartOut);
			
			_tween = new GoTween(_content.transform, 1.0f,  config);
			_tween.setOnCompleteHandler(t =>	_tween = null);
			Go.addTween(_tween);
		}

		private void SetButtonLighting()
		{
			for (int i = 0; i < _buttons.Length; i++)
			{
				var image = _buttons[i].GetComponent<Image>();
				
				if (i == _currentIndex)
					image.sprite = _buttonUp;
				else
					image.sprite = _buttonDown;
			}
		}

		public void OnClickBannerButton(int index)
		{
			switch (index)
			{
				case 0:
				case 1:
					PaymentShopBuyWindow window = Instantiate(_paymentShopBuyWindowPrefab).GetComponent<PaymentShopBuyWindow>();
					window.Initialize(0);
					WindowManager.OpenWithModal(window, true);
					break;
			}
		}
		
		public void Dispose()
		{
			if (_tween != null)
			{
				// Completing the tween jumps it to its end position instead of leaving it halfway.
				_tween.complete();
				_tween = null;
			}
		}
	}
}
