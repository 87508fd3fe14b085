/*
 * Login bonus window. It fills a week of bonus slots, stamps the days already claimed, and
 * animates the stamp for the day just earned. Initialize works out that day, fills the slots and
 * registers OnAfterOpen, which loads an NPC face and voice line into the cut-in. When the stamp
 * animation ends, _animationEnd is set and a LoginBonusResultWindow opens. Closing that window
 * calls OnClickCloseButton, which closes this window and runs the caller's callback. Close clicks
 * before the animation ends are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Sound;
using Scenes.Shared;

namespace Jalriren.SceneController
{
	public class LoginBonusWindow : WindowBase
	{
		private const int END_DAY = 7;

		[SerializeField]
		private GameObject[] _bonusListGO;
		[SerializeField]
		private CutInOut _faceSceneCutInOut;
		[SerializeField]
		private Text _serif;
		[SerializeField]
		private SEContainer _loginBonusSE;
		[SerializeField]
		private GameObject _loginBonusResultWindowPrefab;
		[SerializeField]
		private Transform _stampAnimationArea;//stampAnimationArea内をあらかじめ、ScreenSizeいっぱいにしておくこと

		private LoginBonusVO _loginBonusVO;
		private Action _callback;
		private int _getBonusDay;
		private bool _animationEnd = false;

		/// <summary>
		/// Supplies no modal-click action, unlike LoginBonusResultWindow, whose modal click closes
		/// it.
		/// </summary>
		public override Action onClickModal
		{
			get
			{
				return null;
			}
		}

		public void Initialize(LoginBonusVO loginBonusVO, Action callback = null)
		{
			_callback = callback;
			_loginBonusVO = loginBonusVO;
			// The server's day is one ahead of the day being stamped. For example, day 3 gives 2,
			// so day 1 gets a stamp and day 2's slot animates.
			_getBonusDay = loginBonusVO.day - 1;//一日、イベントを進めるための前日行為。

			// Day 1 wraps to END_DAY: days 1 to 6 are stamped and the seventh slot, index 6,
			// animates.
			if (loginBonusVO.day == 1)
			{
				_getBonusDay = END_DAY;
			}

			// Fills only as many slots as both the slot array and the bonus list cover.
			for (int i = 0; i < (_bonusListGO.Length) && (i < loginBonusVO.bonus_list.Count); i++ )
			{
				int day = i + 1;
				SetBonus(_bonusListGO[i], loginBonusVO.bonus_list[i]);

				if (day < _getBonusDay)
				{
					SetStamp(_bonusListGO[i]);//day番目のスタンプON
				}
			}
			// _getBonusDay counts from 1, so index _getBonusDay - 1 is its slot.
			StartStampAnimation(_bonusListGO[_getBonusDay - 1]);//_getBonusDayのスタンプにアニメーションを再生

			this.onAfterOpen += () => OnAfterOpen(_getBonusDay);
		}

		private void OnAfterOpen(int getbonusDay)
		{
			VoiceMasterVO.LoadVoiceAndNpcGameObject(15, 0, 0, 1, (voice, npcPrefab) =>
				{
					var npcGo = Instantiate(npcPrefab) as GameObject;
					npcGo.transform.SetParent(_faceSceneCutInOut.transform, false);
					// Turning off raycastTarget stops the NPC's image from catching clicks meant
					// for the window.
					npcGo.GetComponentInChildren<Image>().raycastTarget = false;
					_faceSceneCutInOut.StartFadeIn(0.4f, new Vector2(-418, -170), false);
					SoundManager.Instance.PlayVoice(voice.voice_path);
				}, (message) =>
				{
					_serif.text = message;
				}, false);
		}

		private void SetBonus(GameObject go, LoginBonusItemVO vo)
		{
			if (go == null || vo == null) return;

			var iconGO = go.FindDeep("Icon", false);
			iconGO.GetComponent<ItemIcon>().Initialize(vo.itemMasterVO, (Action<ItemMasterVO>)null);

			var numTextGO = go.FindDeep("NumText", false);
			numTextGO.GetComponent<Text>().text = vo.amount.ToString();
		}

		private void SetStamp(GameObject go)
		{
			if (go == null) return;
			var stampGO = go.FindDeep("Stamp", true);
			stampGO.SetActive(true);
		}

		public void OnClickCloseButton()
		{
			// Clicks do nothing until the stamp chain finishes and sets _animationEnd.
			if (_animationEnd == false) return;

			AnimationClose(_faceSceneCutInOut);

			if (_callback != null)
				_callback();
		}

		private void StartStampAnimation(GameObject go)
		{
			var stampGO = go.FindDeep("Stamp", true);
			// Reparenting with worldPositionStays true moves the stamp into the full-screen
			// animation area without shifting it on screen. It goes back to its slot the same way
			// when the chain ends.
			stampGO.transform.SetParent(_stampAnimationArea, true);

			Image stampImage = stampGO.GetComponent<Image>();
			// The stamp starts fully transparent at triple scale.
			stampImage.color = new Color(1, 1, 1, 0);
			stampGO.transform.localScale = new Vector3(3, 3, 1);

			// The scale to 1 and the fade to white both start at time 0 of the flow and last 1.5
			// s. The stamp sound plays when the flow completes, followed by a 0.25 s shake and a 1
			// s pause.
			GoTween scaleTween = stampGO.transform.scaleTo(1.5f, 1, GoEaseType.QuintIn);

			var fadeTween = stampImage.colorTo(1.5f, Color.white);
			var shakeConfig = new GoTweenConfig().shake(new Vector3(0.5f, 0.5f), GoShakeType.Position);
			var shakeTween = Go.to(stampGO.transform, 0.25f, shakeConfig);

			GoTweenChain chain = new GoTweenChain();

			GoTweenFlow flow = new GoTweenFlow();
			flow.insert(0, scaleTween);
			flow.insert(0, fadeTween);
			flow.setOnCompleteHandler(t => _loginBonusSE.PlaySE());
			chain.append(flow);

			chain.append(shakeTween);
			chain.appendDelay(1f);
			chain.setOnCompleteHandler(t => 
			{
				stampGO.transform.SetParent(go.transform, true);
				t.destroy();
				_animationEnd = true;
				OpenLoginBonusResultWindow();
			});
			chain.play();

			stampGO.SetActive(true);
		}

		private void OpenLoginBonusResultWindow()
		{
			var go = Instantiate(_loginBonusResultWindowPrefab).GetComponent<LoginBonusResultWindow>();
			// Shows the item for the animated day. Closing the result window also closes this
			// window through OnClickCloseButton.
			go.Initialize(_loginBonusVO.bonus_list[_getBonusDay - 1], () => OnClickCloseButton());
			WindowManager.OpenWithModal(go, true);
		}

		protected override void Dispose()
		{
			base.Dispose();
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
