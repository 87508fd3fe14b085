/*
 * A popup listing several rewards received at once, with one icon per distinct item and its summed
 * count. It is set up from either achievement quests or presents. Each overload merges entries by
 * item code, keeping the order in which each code first appears. It then instantiates a copy of
 * the row prefab for each merged entry under the content container. Closing by button or modal
 * click runs the callback and then plays the close animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using VO = Jalriren.VO;
using Scenes.Shared;
using Jalriren.Core;

namespace Jalriren.SceneController {
    public class RewardsWindow : WindowBase {
        [SerializeField]
        private Text _rewardTitleText;

        [SerializeField]
        private Text _confirmText;

        [SerializeField]
        private GameObject _rewardImagePrefab;

        [SerializeField]
        private Transform _content;

        private System.Action _callback;

        public override System.Action onClickModal {
            get {
                return () => OnClickCloseButton ();
            }
        }

        public void Initialize (List<VO.QuestMasterVO> questMasterVOList, System.Action callback = null) {
            _rewardTitleText.text = "実績確認";
            _confirmText.text = "下記の報酬を一括で受け取りました";
            _callback = callback;

            // The first pass keeps only the first quest for each reward_item_code, and the second
            // pass sums amounts over the full list. For example, codes 5, 7, 5 with amounts 10, 1,
            // 3 give two rows: item 5 showing 13 and item 7 showing 1.
            List<VO.QuestMasterVO> bundledRewards = new List<VO.QuestMasterVO> ();
            foreach (var vo in questMasterVOList) {
                var tmp = bundledRewards.Find ((a) => a.reward_item_code == vo.reward_item_code);
                if (tmp == null) {
                    bundledRewards.Add (vo);
                }
            }

            foreach (var vo in bundledRewards) {
                var amount = 0;
                foreach (var other in questMasterVOList) {
                    if (other.reward_item_code == vo.reward_item_code) {
                        amount += other.reward_item_amount;
                    }
                }
                GameObject rewardsImage = Instantiate (_rewardImagePrefab);
                rewardsImage.SetActive (true);
                rewardsImage.GetComponent<ItemIcon> ().Initialize (App.core.itemMasters[vo.reward_item_code]);
                // The prefab must contain a descendant named NumText with a Text component for the
                // count.
                rewardsImage.transform.FindDeep ("NumText", false).GetComponent<Text> ().text = amount.ToString ();
                // Passing false keeps the row's local layout values instead of preserving its
                // world position.
                rewardsImage.transform.SetParent (_content, false);
            }
        }

        public void Initialize (List<VO.PresentVO> presentVOList, System.Action callback = null) {
            _rewardTitleText.text = "贈り物確認";
            _confirmText.text = "下記の贈り物を一括で受け取りました";
            _callback = callback;

            // Duplicates are summed into the first PresentVO with that item code, so that object's
            // attach_num in the caller's list changes too.
            List<VO.PresentVO> bundledRewards = new List<VO.PresentVO> ();
            foreach (var vo in presentVOList) {
                var tmp = bundledRewards.Find ((a) => a.itemVO.item_code == vo.itemVO.item_code);
                if (tmp == null) {
                    bundledRewards.Add (vo);
                } else {
                    tmp.attach_num += vo.attach_num;
                }
            }

            foreach (var vo in bundledRewards) {
                GameObject rewardsImage = Instantiate (_rewardImagePrefab);
                rewardsImage.SetActive (true);
                rewardsImage.GetComponent<ItemIcon> ().Initialize (vo.itemVO.master);
                rewardsImage.transform.FindDeep ("NumText", false).GetComponent<Text> ().text = vo.attach_num.ToString ();
                rewardsImage.transform.SetParent (_content, false);
            }
        }

        public void OnClickCloseButton () {
            if (_callback != null) {
                _callback.Invoke ();
            }

            AnimationClose (null);
        }

        protected override void Dispose () {
            base.Dispose ();
            Destroy (gameObject);
        }
    }
}
