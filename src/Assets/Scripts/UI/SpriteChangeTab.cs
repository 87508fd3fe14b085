/*
 * Drives one tab through three states, enabled, selected and disabled, each with its own back
 * texture and icon and label offsets. A pointer click acts only on an enabled tab, running
 * onSelectedFunction and then SetSelected, which raises onUpdateTabGroup so a parent group can
 * reset its siblings. The back graphic is a RawImage when one exists, otherwise an Image fed a
 * sprite built from the texture. Optional exclamation and count-badge children are shown or hidden
 * on request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalriren.UI
{
	public class SpriteChangeTab : MonoBehaviour, IPointerClickHandler {

		// デフォルト(アイコン下にラベルがあるパターン)
		const float DEFAULT_ICON_Y = 0.0f;
		const float DEFAULT_LABEL_Y = -26.0f;
		// 選択中(輪郭を囲うときとか)
		const float SELECTED_ICON_Y = 11.0f;
		const float SELECTED_LABEL_Y = -15.0f;

		public const int STATE_ENABLE = 0;
		public const int STATE_SELECTED = 1;
		public const int STATE_DISABLE = 2;
		/// <summary>
		/// Starts as enabled even before SetEnable runs, so a fresh tab accepts clicks.
		/// </summary>
		int _currentState = STATE_ENABLE;
		public int currentState {
			get { return _currentState; }
		}

		/// <summary>
		/// A null texture leaves the current back graphic unchanged, see UpdateTexture.
		/// </summary>
		public Texture2D _enableTexture;
		public Texture2D _selectedTexture;
		public Texture2D _disableTexture;
		private RawImage _backRawImage;
		private Image _backImage;

		private GameObject _icon;
		private GameObject _label;
		private GameObject _exclamationIcon;
        private GameObject _badge;

		public System.Action onUpdateTabGroup;
		public System.Action onSelectedFunction;

		void Awake()
		{
            _backRawImage = this.transform.FindDeep("Back").GetComponent<RawImage>();
            _backImage = this.gameObject.FindDeep("Back").GetComponent<Image>();
			_icon = this.transform.FindDeep("Icon");
			_label = this.transform.FindDeep("Label");
            // The exclamation icon and badge are optional; their setters do nothing when these are
            // null.
            _exclamationIcon = this.transform.FindDeep("ExclamationIcon", true);
            _badge = this.transform.FindDeep("Badge", true);
		}

		public void SetEnable()
		{
			_currentState = STATE_ENABLE;
            ((RectTransform)_icon.transform).anchoredPosition = new Vector3(DEFAULT_ICON_Y, DEFAULT_ICON_Y, 0.0f);
            if(_label != null) {
                _label.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, DEFAULT_LABEL_Y, 0.0f);
            }
			UpdateTexture(_enableTexture);
		}

		private void UpdateTexture(Texture2D tex)
		{
			if (tex == null) {
				return;
			}
            if (_backRawImage != null) {
                _backRawImage.texture = tex;
            } else if (_backImage != null) {
                // The sprite covers the whole texture with its pivot at the bottom-left corner,
                // and a new sprite is created on every call.
                _backImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }
		}

		public void SetSelected()
		{
			_currentState = STATE_SELECTED;
            ((RectTransform)_icon.transform).anchoredPosition = new Vector3(0.0f, SELECTED_ICON_Y, 0.0f);
            if(_label != null) {
                _label.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, SELECTED_LABEL_Y, 0.0f);
            }
			UpdateTexture(_selectedTexture);

			// Raised only here, so both a click and TabGroup.SetOptionalTabSelected update the
			// group.
			if(onUpdateTabGroup != null) {
				onUpdateTabGroup();
			}
		}

		public void SetDisabled()
		{
			_currentState = STATE_DISABLE;
			((RectTransform)_icon.transform).anchoredPosition = new Vector3(0.0f, DEFAULT_ICON_Y, 0.0f);
			if(_label != null) {
				((RectTransform)_label.transform).anchoredPosition = new Vector3(0.0f, DEFAULT_LABEL_Y, 0.0f);
			}
			UpdateTexture(_disableTexture);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Clicks on a selected or disabled tab are ignored, so clicking the current tab does
			// not fire onSelectedFunction again.
			if (_currentState == STATE_ENABLE) {

				if(onSelectedFunction != null) {
					onSelectedFunction();
				}
				SetSelected();
			}
		}

        public void SetExclamationIcon(bool isActive)
        {
            if (_exclamationIcon != null) {
                _exclamationIcon.SetActive(isActive);
            }
        }

	    public void SetCountBadge(int num)
	    {
	        if (_badge != null) {
                // Zero or negative counts hide the badge; for 3 it is shown and its Value text
                // reads 3.
                if (num > 0) {
                    _badge.SetActive(true);
                    _badge.FindDeep("Value").GetComponent<Text>().text = num.ToString();
                } else {
                    _badge.SetActive(false);
                }
            }
	    }
	}
}
