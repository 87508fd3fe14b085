/*
 * A popup for a single reward that shows one item's icon, name and count. It is set up from either
 * an achievement quest or a present, and closes itself on a button or modal click.
 */
using UnityEngine;
using UnityEngine.UI;

using VO = Jalriren.VO;
using Scenes.Shared;
using Jalriren.Core;

namespace Jalriren.SceneController {
    public class RewardWindow : WindowBase {
        [SerializeField]
        private Text _rewardTitleText;

        [SerializeField]
        private ItemIcon _itemIcon;

        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private Text _getNumText;

        private System.Action _callback;

        /// <summary>
        /// A click on the modal background behaves exactly like the close button, so the callback
        /// still runs.
        /// </summary>
        public override System.Action onClickModal {
            get {
                return () => OnClickCloseButton ();
            }
        }

        public void Initialize (VO.QuestMasterVO vo, System.Action callback = null) {
            _callback = callback;
            _rewardTitleText.text = "実績報酬";
            // The quest's reward_item_code must exist in App.core.itemMasters, because both the
            // icon and the name read that entry.
            _itemIcon.SetItemIcon (App.core.itemMasters[vo.reward_item_code]);

            _nameText.text = App.core.itemMasters[vo.reward_item_code].name;
            _getNumText.text = vo.reward_item_amount.ToString ();
        }

        public void Initialize (VO.PresentVO vo, System.Action callback = null) {
            _callback = callback;
            _rewardTitleText.text = "贈り物";
            _itemIcon.SetItemIcon (vo.itemVO.master);

            _nameText.text = vo.itemVO.master.name;
            _getNumText.text = vo.attach_num.ToString ();
        }

        /// <summary>
        /// The callback runs before the close animation starts.
        /// </summary>
        public void OnClickCloseButton () {
            if (_callback != null) {
                _callback.Invoke ();
            }

            AnimationClose (null);
        }

        /// <summary>
        /// After the WindowBase teardown, the whole window object is destroyed, so one instance
        /// serves a single display.
        /// </summary>
        protected override void Dispose () {
            base.Dispose ();
            Destroy (gameObject);
        }
    }
}
