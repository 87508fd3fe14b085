/*
 * Implements a paged help window. Pages are the children of "Main", named "Page1" up to "PageN". A
 * reactive current-page value drives the "n/total" label and hides the arrow at each end, and the
 * arrow buttons change the value and then show the matching page. An editor-only button can
 * preview any page through _page without touching the current page.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Jalriren.UI;

namespace Jalriren.SceneController
{
    public class SceneHelpWindow : WindowBase
    {
        #region Hierarchy

        /// <summary>
        /// Used only by the editor preview button. It is not linked to the current page shown at
        /// runtime.
        /// </summary>
        [SerializeField] int _page   = 1;

        private GameObject _mainGO;
        private GameObject mainGO
        {
            get
            {
                if (_mainGO == null)
                {
                    _mainGO = transform.FindDeep("Main", true);
                }
                return _mainGO;
            }
        }

        private GameObject _rightArrowGO;
        private GameObject rightArrowGO
        {
            get
            {
                if (_rightArrowGO == null)
                {
                    _rightArrowGO = transform.FindDeep("RightArrow", true);
                }
                return _rightArrowGO;
            }
        }

        private Button _rightArrowButton;
        private Button rightArrowButton
        {
            get
            {
                if (_rightArrowButton == null)
                {
                    _rightArrowButton = rightArrowGO.GetComponent<Button>();
                }
                return _rightArrowButton;
            }
        }

        private GameObject _leftArrowGO;
        private GameObject leftArrowGO
        {
            get
            {
                if (_leftArrowGO == null)
                {
                    _leftArrowGO = transform.FindDeep("LeftArrow", true);
                }
                return _leftArrowGO;
            }
        }

        private Button _leftArrowButton;
        private Button leftArrowButton
        {
            get
            {
                if (_leftArrowButton == null)
                {
                    _leftArrowButton = leftArrowGO.GetComponent<Button>();
                }
                return _leftArrowButton;
            }
        }

        private Text _pagesText;
        private Text pagesText
        {
            get
            {
                if (_pagesText == null)
                {
                    _pagesText = transform.FindDeep("Pages", true).GetComponent<Text>();
                }
                return _pagesText;
            }
        }

        #endregion

        /// <summary>
        /// UniRx pushes the current value to a new subscriber right away, so subscribing in Awake
        /// fills in the label and arrow visibility immediately.
        /// </summary>
        ReactiveProperty<int> _currentPage = new ReactiveProperty<int>(1);
        int _totalPageNum = 1;

        protected override void Awake()
        {
            base.Awake();
            _currentPage.Value = 1;
            // The total is the child count of "Main", so every child should be a page. ChangePage
            // activates only the child named "Page" plus the number, and hides any other child.
            _totalPageNum = mainGO.transform.childCount;

            ChangePage(_currentPage.Value);

            _currentPage.Subscribe((currentPage) =>
            {
                pagesText.text = currentPage + "/" + _totalPageNum;

                rightArrowGO.SetActive(true);
                leftArrowGO.SetActive(true);

                // With 3 pages the label reads "1/3" with only the right arrow shown. At "3/3"
                // only the left arrow is shown. With a single page both arrows are hidden.
                if (currentPage >= _totalPageNum)
                {
                    rightArrowGO.SetActive(false);
                }

                if (currentPage <= 1)
                {
                    leftArrowGO.SetActive(false);
                }


            });

            leftArrowButton.onClick.AddListener(OnClickLeftButton);
            rightArrowButton.onClick.AddListener(OnClickRightButton);
        }

        #region エディタ上でページを切れるようにしとく用

        [Button("ChangePageInEditor", "ページ切り替え")]
        public int changePageButton;

        /// <summary>
        /// Only shows the chosen page. The label and arrows still reflect the current page.
        /// </summary>
        void ChangePageInEditor()
        {
            ChangePage(_page);
        }

        #endregion

        void ChangePage(int page)
        {
            foreach (Transform subPage in mainGO.transform)
            {
                if (subPage.gameObject.name == "Page" + page)
                {
                    subPage.gameObject.SetActive(true);
                }
                else
                {
                    subPage.gameObject.SetActive(false);
                }
            }

            //矢印戻してあげるー
            GameObject rightArrowImageGO = rightArrowGO.FindDeep("Image", true);
            // A reset white color and a freshly initialized blink keep both arrows in the same
            // state after every page change.
            rightArrowImageGO.GetComponent<Image>().color = Color.white;
            rightArrowImageGO.GetComponent<BlinkGraphic>().Initialize();

            GameObject leftArrowImageGO = leftArrowGO.FindDeep("Image", true);
            leftArrowImageGO.GetComponent<Image>().color = Color.white;
            leftArrowImageGO.GetComponent<BlinkGraphic>().Initialize();
        }

        public void OnClickLeftButton()
        {
            // This bound check still guards the value even though the left arrow is hidden on the
            // first page.
            if (_currentPage.Value <= 1) { return; }

            // Setting the value fires the subscriber, updating the label and arrows before the
            // page itself switches.
            _currentPage.Value -= 1;
            ChangePage(_currentPage.Value);
        }

        public void OnClickRightButton()
        {
            if (_currentPage.Value >= _totalPageNum) { return; }

            _currentPage.Value += 1;
            ChangePage(_currentPage.Value);
        }

        public void OnClickCloseButton()
        {
            AnimationClose(null);
        }

        protected override void Dispose()
        {
            base.Dispose();
            // After the base cleanup the whole window object is destroyed, so a closed help window
            // is not reused.
            Destroy(gameObject);
        }
    }
}
