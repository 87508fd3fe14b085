/*
 * Shows one mission row. Initialize draws it greyed out with a transparent outline, and
 * AchieveEffect switches it to the achieved look with a spawned effect and a jump. AchieveEffect
 * yields for 0.375 s, so a caller can run several rows one after another.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Jalriren.UI;

namespace Scenes.ExpeditionMenu.Result
{
    public class MissionListItem : MonoBehaviour
    {
        [SerializeField]
        Text _missionText;
        [SerializeField]
        GameObject _achieveEffectPrefab;
        [SerializeField]
        GameObject _achievedIcon;
        [SerializeField]
        GameObject _nonAchievedIcon;

        /// <summary>
        /// Only stored here for callers to read; nothing in this class acts on it.
        /// </summary>
        public bool isFirstAchieved { get; private set; }


		public void Initialize(string missionName, bool a_isFirstAchieved)
		{
			// Half-alpha grey text with a clear outline marks a mission that has not been
			// achieved.
			_missionText.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			SetOutlineColor(Color.clear);
			_missionText.text = missionName;
			isFirstAchieved = a_isFirstAchieved;
		}

		/// <summary>
		/// Places the effect at (-220, 0) inside the row; the 0.375 s wait outlasts the 0.3 s jump,
		/// so the jump ends before the coroutine returns.
		/// </summary>
		public IEnumerator AchieveEffect()
		{

			var effect = Instantiate(_achieveEffectPrefab);
			effect.transform.SetParent(transform, false);
			(effect.transform as RectTransform).anchoredPosition = new Vector2(-220, 0);

			PlayJumpTween();

			_missionText.color = new Color(0f, 0f, 0f, 1f);
			SetOutlineColor(new Color(1f, 1f, 1f, 0.5f));
			_achievedIcon.SetActive(true);
			_nonAchievedIcon.SetActive(false);

			yield return new WaitForSeconds(0.375f);
		}

        /// <summary>
        /// Unlike AchieveEffect, this sets white text with no effect or jump and leaves the
        /// non-achieved icon as it is.
        /// </summary>
        public void SetAchivedIconActive()
        {
            _achievedIcon.SetActive(true);
            _missionText.color = new Color(1f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Moves the text to y 15 over 0.1 s, then back to y 0 over 0.2 s, keeping x at 70; the
        /// chain destroys itself when it finishes.
        /// </summary>
        public void PlayJumpTween()
        {
            GoTweenChain chain = new GoTweenChain();
            GoTweenConfig config = new GoTweenConfig();
            config.easeType = GoEaseType.CubicOut;
            config.anchoredPosition(new Vector2(70f, 15), false);
            chain.append(Go.to(_missionText.transform as RectTransform, 0.1f, config));

            GoTweenConfig config2 = new GoTweenConfig();
            config2.easeType = GoEaseType.CubicIn;
            config2.anchoredPosition(new Vector2(70f, 0), false);
            chain.append(Go.to(_missionText.transform as RectTransform, 0.2f, config2));

			chain.play();
			chain.setOnCompleteHandler((t) => {
				chain.destroy();
			});
        }

        /// <summary>
        /// Changes every Outline on the mission text, so a label with several outlines changes all
        /// of them together.
        /// </summary>
        private void SetOutlineColor(Color color)
        {
            var outlines = _missionText.GetComponents<Outline>();
            foreach (Outline outline in outlines)
            {
                outline.effectColor = color;
            }
        }
    }
}
