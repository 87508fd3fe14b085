/*
 * Shows one ability description with a percentage value, and turns the description into an endless
 * marquee when it is wider than its scroll view. SetData sizes the text and, on overflow, clones
 * it into a second copy. Update then moves both copies left each frame, and SetPosition puts
 * whichever copy has scrolled fully past the start back behind the other.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Produce
{
    public class PickableAbility : MonoBehaviour
    {
        [SerializeField]
        private GameObject _descriptionText;

        [SerializeField]
        private Text _pValueText;

        [SerializeField]
        private RectTransform _textScrollView;

        [SerializeField]
        private float _scrollSpeed;

        private Vector2 _basePosition = Vector2.zero;

        private GameObject _secondDescriptionText;

        /// <summary>
        /// The text width is set to its preferred width. _basePosition.x is the start x minus that
        /// width, the point at which a copy has slid its full length left. Example: start x 0 and
        /// width 300 give a base of -300, and the clone is placed at 0 + 300 + 50 = 350.
        /// </summary>
        public void SetData(string description, string pValue)
        {
            _descriptionText.GetComponent<Text>().text = description;
            var rect = _descriptionText.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(_descriptionText.GetComponent<Text>().preferredWidth, rect.sizeDelta.y);
            if (rect.sizeDelta.x > _textScrollView.sizeDelta.x)
            {
                _basePosition = new Vector2(rect.anchoredPosition.x - rect.sizeDelta.x, rect.anchoredPosition.y);
                // Cloned after resizing, so both copies share the same text and width.
                _secondDescriptionText = Instantiate(_descriptionText);
                _secondDescriptionText.transform.SetParent(_textScrollView.transform);
                SetPosition(_secondDescriptionText.GetComponent<RectTransform>(), rect.anchoredPosition.x);
            }
            // pValue is shown as given, with a percent sign appended.
            _pValueText.text = pValue + "%";
        }

        private void Update()
        {
            // Nothing moves unless SetData found an overflow and created the second copy.
            if (_secondDescriptionText != null)
            {
                var rect = _descriptionText.GetComponent<RectTransform>();
                var rect2 = _secondDescriptionText.GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x - (_scrollSpeed * Time.deltaTime), rect.anchoredPosition.y);
                rect2.anchoredPosition = new Vector2(rect2.anchoredPosition.x - (_scrollSpeed * Time.deltaTime), rect2.anchoredPosition.y);
                
                // At most one copy wraps per frame. In the example above, when the first copy
                // passes -300 the second is just under 50, so the first is placed 350 to its
                // right.
                if (rect.anchoredPosition.x < _basePosition.x)
                {
                    SetPosition(rect, rect2.anchoredPosition.x);
                }
                else if (rect2.anchoredPosition.x < _basePosition.x)
                {
                    SetPosition(rect2, rect.anchoredPosition.x);
                }
            }
        }

        private void SetPosition(RectTransform rectTransform, float resetPos)
        {
            // 50 is the gap between the end of one copy and the start of the next; y goes back to
            // the original row.
            var x = resetPos + rectTransform.sizeDelta.x + 50f;
            var vec = new Vector2(x, _basePosition.y);
            rectTransform.anchoredPosition = vec;
        }
    }
}
