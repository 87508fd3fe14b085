/*
 * Drives the rank-up panel by filling in the before and after values for rank, max stamina and max
 * job level, then revealing them one by one before the close button works. Initialize must run
 * before ShowInfoAsync, which expects the collapsed scales set there. The four tween methods slide
 * the ribbon and main content in or out, and return GoTweens for the caller to play. OnClick
 * forwards only the first click to the supplied action, and Dispose hides the panel.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Jalriren.Core;
using Jalriren.Util;
using Scenes.Shared;

using VO = Jalriren.VO;

namespace Jalriren.SceneController {
    public class RankUpModule : MonoBehaviour {
        private VO.RankUpVO _rankUpVO;

        [SerializeField]
        private RectTransform _ribonRt;

        [SerializeField]
        private RectTransform _mainContentRt;

        [SerializeField]
        private ImageNum _beforeRankNum;

        [SerializeField]
        private ImageNum _afterRankNum;

        [SerializeField]
        private Text _beforeApText;

        [SerializeField]
        private Text _afterApText;

        [SerializeField]
        private Text _beforeMaxJobLevelText;

        [SerializeField]
        private Text _afterMaxJobLevelText;

        [SerializeField]
        private RectTransform _apHealedRt;

        [SerializeField]
        private Text _apHealedText;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private ParticleSystem _effect;

        /// <summary>
        /// Set on the first OnClick after Initialize, so the action runs once even if the button is
        /// pressed again while closing.
        /// </summary>
        private bool _closing;

        private System.Action _onClick;

        public void Initialize (VO.RankUpVO rankUpVO, int healAP, System.Action onClick) {
            _closing = false;

            // Stays disabled until ShowInfoAsync finishes its reveal, so the panel can't be
            // dismissed mid-animation.
            _button.interactable = false;

            // After activation, each value label and the stamina-healed row are collapsed to zero
            // height at double width. ShowInfoAsync scales them back to (1,1,1), which is what
            // makes them appear.
            gameObject.SetActive (true);

            (_beforeApText.transform as RectTransform).localScale = new Vector3 (2, 0, 1);
            (_afterApText.transform as RectTransform).localScale = new Vector3 (2, 0, 1);

            (_beforeMaxJobLevelText.transform as RectTransform).localScale = new Vector3 (2, 0, 1);
            (_afterMaxJobLevelText.transform as RectTransform).localScale = new Vector3 (2, 0, 1);

            (_apHealedRt).localScale = new Vector3 (2, 0, 1);

            _onClick = onClick;
            _rankUpVO = rankUpVO;

            _afterRankNum.CreateNum (rankUpVO.after_rank, true, true);
            _beforeRankNum.CreateNum (rankUpVO.before_rank, false, false);

            _beforeApText.text = Utils.ConvertIntegerToCommaString (rankUpVO.before_max_ap);
            _beforeMaxJobLevelText.text = Utils.ConvertIntegerToCommaString (rankUpVO.before_max_job_level);

            _afterApText.text = Utils.ConvertIntegerToCommaString (_rankUpVO.after_max_ap);
            _afterMaxJobLevelText.text = Utils.ConvertIntegerToCommaString (_rankUpVO.after_max_job_level);

            _apHealedText.text = "スタミナが" + healAP + "回復しました";
        }

        /// <summary>
        /// Plays the effect, then every 0.2 s starts a 0.2 s linear scale-up of the next element in
        /// this order: old stamina, new stamina, old job level, new job level, then the healed row.
        /// The button becomes clickable about 1.2 s after the start.
        /// </summary>
        public IEnumerator ShowInfoAsync () {
            _effect.Play ();
            yield return new WaitForSeconds (0.2f);

            (_beforeApText.transform as RectTransform).scaleTo (0.2f, new Vector3 (1, 1, 1), GoEaseType.Linear);
            yield return new WaitForSeconds (0.2f);

            (_afterApText.transform as RectTransform).scaleTo (0.2f, new Vector3 (1, 1, 1), GoEaseType.Linear);
            yield return new WaitForSeconds (0.2f);

            (_beforeMaxJobLevelText.transform as RectTransform).scaleTo (0.2f, new Vector3 (1, 1, 1), GoEaseType.Linear);
            yield return new WaitForSeconds (0.2f);

            (_afterMaxJobLevelText.transform as RectTransform).scaleTo (0.2f, new Vector3 (1, 1, 1), GoEaseType.Linear);
            yield return new WaitForSeconds (0.2f);

            (_apHealedRt).scaleTo (0.2f, new Vector3 (1, 1, 1), GoEaseType.Linear);
            yield return new WaitForSeconds (0.2f);

            _button.interactable = true;
            yield break;
        }

        public void OnClick () {
            if (!_closing) {
                _closing = true;
                _onClick.Invoke ();
            }
        }

        /// <summary>
        /// Only hides and locks the panel; Initialize must run again before the next show, since it
        /// is what resets _closing and the scales.
        /// </summary>
        public void Dispose () {
            _button.interactable = false;
            gameObject.SetActive (false);
        }

        /// <summary>
        /// The fade-in pair move to anchored y = 0 and the fade-out pair to y = 640, each over 0.5
        /// s with x unchanged. The main content uses back easing, which overshoots slightly.
        /// </summary>
        public GoTween RibonFadeInTween () {
            return _ribonRt.anchoredPositionTo (0.5f, new Vector2 (_ribonRt.anchoredPosition.x, 0f), GoEaseType.ExpoOut);
        }

        public GoTween MainFadeInTween () {
            return _mainContentRt.anchoredPositionTo (0.5f, new Vector2 (_mainContentRt.anchoredPosition.x, 0f), GoEaseType.BackOut);
        }

        public GoTween RibonFadeOutTween () {
            return _ribonRt.anchoredPositionTo (0.5f, new Vector2 (_ribonRt.anchoredPosition.x, 640f), GoEaseType.ExpoIn);
        }

        public GoTween MainFadeOutTween () {
            return _mainContentRt.anchoredPositionTo (0.5f, new Vector2 (_mainContentRt.anchoredPosition.x, 640f), GoEaseType.BackIn);
        }
    }
}
