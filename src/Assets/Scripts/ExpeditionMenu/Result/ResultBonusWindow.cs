/*
 * Modal window that shows one bonus item with its icon, name and count. Closing through the button
 * or by tapping the modal runs the caller's callback and then the close animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Shared;

namespace Scenes.ExpeditionMenu.Result
{
    public class ResultBonusWindow : WindowBase
    {
        [SerializeField]
        ItemIcon _itemIcon;
        [SerializeField]
        Text _itemNameText;
        [SerializeField]
        Text _rewardNumtext;

        System.Action _closeAction;

        /// <summary>
        /// Tapping the modal background works exactly like the close button.
        /// </summary>
        public override System.Action onClickModal
        {
            get { return OnClickCloseButton; }
        }

        public void Initialize(ItemVO itemVO, System.Action closeAction)
        {
            _itemIcon.Initialize(itemVO.master);
            _itemNameText.text = itemVO.master.name;
            _rewardNumtext.text = itemVO.num.ToString();

            _closeAction = closeAction;
        }

        /// <summary>
        /// The caller's callback runs before the close animation starts; a null callback is
        /// skipped.
        /// </summary>
        public void OnClickCloseButton()
        {
            if (_closeAction != null)
            {
                _closeAction();
            }
            AnimationClose();
        }

        /// <summary>
        /// After base cleanup the whole window object is destroyed.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }
    }
}
