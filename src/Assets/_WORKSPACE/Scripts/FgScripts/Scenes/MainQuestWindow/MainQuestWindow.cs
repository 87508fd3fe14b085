/*
 * Runs the quest window: it greets with an NPC voice and portrait, then builds one MainQuestItem
 * row per quest of the chosen category from a position-sorted list, with badges on tabs that hold
 * cleared quests. Claims of one row or all rows go through the quest proxy. Each claim reloads the
 * quests via ResetQuest, opens a reward window and, on a rank-up, refreshes the player and plays
 * the rank-up tweens. _sortdQuestMasterVO, _viewCategory and _mainQuestItemList are the state
 * every rebuild reads and replaces.
 */
namespace Jalriren.SceneController
{
	using Jalriren.Core;
	using Jalriren.UI;
	using Jalriren.VO;
	using Scenes.Shared;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	public class MainQuestWindow : WindowBase
	{
		[SerializeField]
		private GameObject _mainQuestItemPrefab;
		[SerializeField]
		private GameObject _content;
		[SerializeField]
		private CutInOut _faceSceneCutInOut;
		[SerializeField]
		private GameObject _allReceiveButtonGO;
		[SerializeField]
		private RankUpModule _rankUpModule;

		public override Action onClickModal
		{
			get
			{
				return () =>
				{
					AnimationClose(_faceSceneCutInOut);
				};
			}
		}

		/// <summary>
		/// Rows currently instantiated under _content; ClearMainQuestItem destroys and empties them
		/// before each rebuild.
		/// </summary>
		List<MainQuestItem> _mainQuestItemList = new List<MainQuestItem>();

		int _viewCategory;
		List<QuestVO> _sortdQuestMasterVO;
        NpcMasterVO _pickedNpc;

		[SerializeField]
		Sprite _buttonImage;
		[SerializeField]
		Sprite _selectedButtonImage;
		[SerializeField]
		QuestCategoryButton _dailyButton;
		[SerializeField]
		QuestCategoryButton _weeklyButton;
		[SerializeField]
		QuestCategoryButton _totalButton;
		[SerializeField]
		QuestCategoryButton _eventButton;

		[SerializeField]
		GameObject _questRewardWindowPrefab;
		[SerializeField]
		GameObject _questRewardsWindowPrefab;
        [SerializeField]
		Jalriren.Sound.SEContainer _rankupSE;

		/// <summary>
		/// The portrait created by the greeting callback, swapped with _npcDifGO during the rank-up
		/// animation.
		/// </summary>
		GameObject _npcObject;

		[SerializeField]
		GameObject _npcDifGO;

		public void Initialize(List<QuestVO> questVOs)
        {
            // The NPC is fixed to npcMasterDic key 2, and its code also picks the claim-all voice.
            _pickedNpc = App.core.npcMasterDic[2];
            VoiceMasterVO.LoadVoiceAndNpcGameObject(
                12,
                1,
                _pickedNpc.code,
                1,
                (VoiceMasterVO voice, GameObject npcPrefab) =>
                {
                    SoundManager.Instance.PlayVoice(voice.voice_path, -1f);
                    GameObject go = Instantiate(npcPrefab) as GameObject;//npc画像
                    _npcObject = go;
                    go.transform.SetParent(_faceSceneCutInOut.transform, false);
                    // Raycasts are turned off so the portrait does not catch clicks meant for the
                    // window.
                    go.GetComponentInChildren<Image>().raycastTarget = false;
                    _faceSceneCutInOut.StartFadeIn(0.4f, new Vector2(-480, -460));
                    return;
                },
                null,
                false
            );

			// The event tab is disabled when no quest has the event category.
			if (questVOs.Find(a => a.master.category == (int)Menu.EVENT_REWARD) == null)
			{
				_eventButton.SetInteractive(false);
			}

			InitSortedQuestVOList(questVOs, (int)Menu.DAILY_REWARD);
		}

		/// <summary>
		/// The category argument is not read. The list is re-sorted by master.position and the
		/// daily tab is built, which also sets _viewCategory to daily, so callers that want another
		/// tab switch afterwards.
		/// </summary>
		void InitSortedQuestVOList(List<QuestVO> questVOs, int category)
		{
			// 初期状態では、デイリータブを表示する
			_sortdQuestMasterVO = questVOs.OrderBy(x => x.master.position).ToList();
			UpdateQuestListItem((int)Menu.DAILY_REWARD);
			SetBadges();
		}

		public void UpdateQuestListItem(int category)
		{
			ClearMainQuestItem();

				// タブにあったクエストを表示する、完了済みのクエストは最後に表示する
			var QuestElements = _sortdQuestMasterVO.Where(v => v.master.category == category).OrderByDescending(x => x.status == 2);
				_viewCategory = category;
				foreach (var questMasterVO in QuestElements)
				{
					MainQuestItem instance = Instantiate(_mainQuestItemPrefab).GetComponent<MainQuestItem>();
					instance.Initialize(questMasterVO, OnClickCompleteButton);

					instance.transform.SetParent(_content.transform, false);
					_mainQuestItemList.Add(instance);
				}
			
			// Claim-all is offered only when this tab has at least one cleared quest.
			_allReceiveButtonGO.SetActive(QuestElements.Count(vo => vo.status == 2) > 0);
		}

		/// <summary>
		/// Returns the row's reward amount when its reward item kind matches, else 0.
		/// </summary>
		int GetRewardItemValue(MainQuestItem item, int itemKind)
		{
			if (item.GetRewardItemKind() == itemKind) {
				return item.GetRewardItemNum();
			}
			return 0;
		}

		public void OnClickCategoryButton(int category)
		{
			// Re-selecting the visible tab does nothing, so the list and scroll position are kept.
			if (_viewCategory == category) { return; }

			// 高さ初期化
			Vector2 pos = _content.GetComponent<RectTransform>().anchoredPosition;
			// Scrolls back to the top so the new list starts at its first row.
			pos.y = 0;
			_content.GetComponent<RectTransform>().anchoredPosition = pos;

			_viewCategory = category;
			// All four tabs get the plain sprite first and the chosen one is then highlighted; an
			// unknown category leaves none highlighted.
			_dailyButton.SetButtonImage(_buttonImage);
			_weeklyButton.SetButtonImage(_buttonImage);
			_totalButton.SetButtonImage(_buttonImage);
			_eventButton.SetButtonImage(_buttonImage);

			switch ((Menu)category)
			{
				case Menu.DAILY_REWARD:
					_dailyButton.SetButtonImage(_selectedButtonImage);
					break;
				case Menu.WEEKLY_REWARD:
					_weeklyButton.SetButtonImage(_selectedButtonImage);
					break;
				case Menu.TOTAL_REWARD:
					_totalButton.SetButtonImage(_selectedButtonImage);
					break;
				case Menu.EVENT_REWARD:
					_eventButton.SetButtonImage(_selectedButtonImage);
					break;
				default:
					break;
			}
			UpdateQuestListItem(category);
		}

		public void ClearMainQuestItem()
		{
			foreach (MainQuestItem item in _mainQuestItemList)
			{
				Destroy(item.gameObject);
			}
			_mainQuestItemList.Clear();
		}

		public void ResetQuest()
		{
			// Captured before loading because InitSortedQuestVOList resets _viewCategory to daily.
			// On the weekly tab, the reload builds daily, then OnClickCategoryButton(1) sees 0 and
			// switches back. On the daily tab, that call returns early because daily is already
			// built.
			int category = _viewCategory;
			App.proxy.questProxy.Load(questVOs =>
			{
				InitSortedQuestVOList(questVOs, category);
				OnClickCategoryButton(category);

			});
		}

		public void OnClickCloseButton()
		{
            AnimationClose(_faceSceneCutInOut);
		}

		void OnClickCompleteButton(MainQuestItem listItem)
		{
			// The reward window opens only after the claim succeeds and the voice has loaded.
			// RankUp runs from the callback handed to that window, and only when a rank-up was
			// reported.
			App.proxy.questProxy.Complete(listItem.questVO, isRankUped =>
			{
                VoiceMasterVO.LoadVoice(13, 0, 2,
                (VoiceMasterVO voice) =>
                {
                    SoundManager.Instance.PlayVoice(voice.voice_path, -1f);
                    ResetQuest();
                    int itemCode = listItem.questVO.master.reward_item_code;
                    ItemMasterVO itemMaster = App.core.itemMasters.Where(item => item.Value.code == itemCode).First().Value;

                    RewardWindow window = Instantiate(_questRewardWindowPrefab).GetComponent<RewardWindow>();
                    window.Initialize(listItem.questVO.master, () =>
                    {
                        if (isRankUped)
                        {
                            RankUp();
                        }
                    });
                    WindowManager.OpenWithModal(window);
                }, true);
			});
		}

		public void OnCompleteAllButton()
		{
			if (_mainQuestItemList.Select(a => a.questVO).ToList().Count == 0)
			{
				return;
			}
			// Claims every quest of the visible tab in one request.
			App.proxy.questProxy.CompleteAll(_viewCategory, OnCompleteAllCallBack);
		}

        void OnCompleteAllCallBack(List<QuestMasterVO> questVOs, bool  isRankUped)
		{
            int voiceType = 13;
            int code = _pickedNpc.code;

            VoiceMasterVO.LoadVoice(voiceType, 0, code, (VoiceMasterVO voice) =>
            {
                ResetQuest();

                // The list is reloaded even when nothing was claimed, but the voice and rewards
                // window appear only for a non-empty result.
                if (questVOs.Count != 0)
                {
                    SoundManager.Instance.PlayVoice(voice.voice_path, -1f);
                    RewardsWindow window = Instantiate(_questRewardsWindowPrefab).GetComponent<RewardsWindow>();
                    window.Initialize(questVOs, () =>
                    {
                        if (isRankUped)
                        {
                            RankUp();
                        }
                    });
                    WindowManager.OpenWithModal(window);
                }
            }, true);
		}

		void RankUp()
		{
			// Rank, max AP and AP are captured before LoadSelf refreshes playerVO, so the before
			// and after values can be compared.
			RankUpVO rankUpVO = new RankUpVO();

			rankUpVO.before_max_job_level = rankUpVO.before_rank = App.core.playerVO.rank;
			rankUpVO.before_max_ap = App.core.playerVO.max_ap;
			int currentAP = App.core.playerVO.ap;

			App.proxy.playerProxy.LoadSelf(() =>
			{
				// Crossing from below rank 10 to rank 10 or above refreshes the button groups;
				// rank 9 to 10 does, 10 to 11 does not.
				if (rankUpVO.before_max_job_level < 10 && App.core.playerVO.rank >= 10)
				{

					ButtonGroupManager.Instance.UpdateButtonGroups();
				}
				// AP gained through the rank-up: 20 before and 50 after gives 30.
				int getAP = App.core.playerVO.ap - currentAP;
				rankUpVO.after_max_job_level = rankUpVO.after_rank = App.core.playerVO.rank;
				rankUpVO.after_max_ap = App.core.playerVO.max_ap;
				_rankUpModule.Initialize(rankUpVO, getAP, () => CloseRankUpAnimation());
				OpenRankUpAnimation();
				AppsFlyerManager.Instance.trackRankUp();
			});
		}

		private void OpenRankUpAnimation()
		{
			// The animation runs in two stages. tankoRotate turns the portrait edge-on at 90
			// degrees on Y. ChangeFaceScene then swaps the portrait and plays the chain, which
			// turns it back, squashes it and restores its scale while lifting it, waits, drops it
			// with the ribbon fade-in, and fades in the main panel.
			var npcRT = _faceSceneCutInOut.transform as RectTransform;

			GoTweenChain chain = new GoTweenChain();

			GoTween scaleNpc = _faceSceneCutInOut.transform.scaleTo(0.5f, new Vector3(1.1f, 0.9f, 1.0f), GoEaseType.Linear);

			GoTweenFlow scaleNpcFlow = new GoTweenFlow();
			scaleNpcFlow.insert(0, _faceSceneCutInOut.transform.scaleTo(0.25f, new Vector3(1f, 1f, 1f), GoEaseType.Linear));
			scaleNpcFlow.insert(0, npcRT.anchoredPositionTo(0.5f, new Vector3(-360f, 50f, 0), GoEaseType.CircOut));

			GoTweenFlow ribonFlow = new GoTweenFlow();
			ribonFlow.insert(0, _rankUpModule.RibonFadeInTween());
			ribonFlow.insert(0, npcRT.anchoredPositionTo(0.5f, new Vector2(-360f, -380f), GoEaseType.ExpoOut));

			GoTween mainFadeIn = _rankUpModule.MainFadeInTween();

			// Reparented under the rank-up module, after which the ribbon is moved to the last
			// sibling so it draws above the portrait.
			_faceSceneCutInOut.transform.SetParent(_rankUpModule.transform);
			_rankUpModule.transform.FindChild("Ribbon").transform.SetAsLastSibling();
			GoTween tankoRotate = npcRT.rotationTo(0.25f, new Vector3(0, 90, 0));

			chain.append(npcRT.rotationTo(0.25f, new Vector3(0, 0, 0)));
			chain.append(scaleNpc);
			chain.append(scaleNpcFlow);
			chain.appendDelay(0.5f);
			chain.append(ribonFlow);
			chain.append(mainFadeIn);
			// When the chain ends, the rank-up sound and a voice play, and then the module shows
			// its info.
			chain.setOnCompleteHandler(
			t =>
            {
                _rankupSE.PlaySE();
                VoiceMasterVO.LoadVoice(10, 0, 2, (VoiceMasterVO voice) =>
                {
                    SoundManager.Instance.PlayVoice(voice.voice_path, -1f);
                    StartCoroutine(_rankUpModule.ShowInfoAsync());
                }, true);
                t.destroy();
            }
			);

			tankoRotate.play();

			StartCoroutine(ChangeFaceScene(tankoRotate, chain));
		}

		private IEnumerator ChangeFaceScene(GoTween tankoRotate, GoTweenChain chain)
		{
			// Waits until the first turn stops running, so the swap happens while the portrait is
			// edge-on.
			yield return new WaitWhile(() => tankoRotate.state == GoTweenState.Running);
			_npcObject.SetActive(false);
			_npcDifGO.SetActive(true);
			chain.play();
		}

		private void CloseRankUpAnimation()
		{
			var npcRT = _faceSceneCutInOut.transform as RectTransform;
			// Returned under the window before it moves back to (-480, -460), the position the
			// greeting fade-in used.
			npcRT.transform.SetParent(transform);

			GoTweenChain chain = new GoTweenChain();

			GoTweenFlow npcFlow = new GoTweenFlow();
			npcFlow.insert(0, _rankUpModule.RibonFadeOutTween());
			npcFlow.insert(0, npcRT.anchoredPositionTo(0.5f, new Vector2(-480f, -460f), GoEaseType.Linear));

			chain.append(npcFlow);
			chain.append(_rankUpModule.MainFadeOutTween());
			chain.append(npcRT.rotationTo(0.25f, new Vector3(0, 90, 0)));
			// The chain leaves the portrait edge-on. Its handler restores the original portrait
			// and turns it back, and the rank-up module is hidden in that turn's completion
			// handler.
			chain.setOnCompleteHandler(
			t =>
			{
				_npcObject.SetActive(true);
				_npcDifGO.SetActive(false);
				GoTween pork = npcRT.rotationTo(0.25f, new Vector3(0, 0, 0));
				pork.setOnCompleteHandler(x =>
				{
					_rankUpModule.gameObject.SetActive(false);
					t.destroy();
				});
			}
			);
			chain.play();
		}

		void SetBadges()
		{
			// A tab gets a badge when at least one of its quests has status 2.
			bool isNotDailyComplete = _sortdQuestMasterVO.Where(v => v.master.category == (int)Menu.DAILY_REWARD && v.status == 2).Count() == 0;
			_dailyButton.SetBadge(!isNotDailyComplete);

			bool isNotWeeklyComplete = _sortdQuestMasterVO.Where(v => v.master.category == (int)Menu.WEEKLY_REWARD && v.status == 2).Count() == 0;
			_weeklyButton.SetBadge(!isNotWeeklyComplete);

			bool isNotTotalComplete = _sortdQuestMasterVO.Where(v => v.master.category == (int)Menu.TOTAL_REWARD && v.status == 2).Count() == 0;
			_totalButton.SetBadge(!isNotTotalComplete);

			bool isNotEventComplete = _sortdQuestMasterVO.Where(v => v.master.category == (int)Menu.EVENT_REWARD && v.status == 2).Count() == 0;
			_eventButton.SetBadge(!isNotEventComplete);
		}


		protected override void Dispose()
		{
			base.Dispose();
			Destroy(gameObject);
		}

		/// <summary>
		/// These values match master.category, which MainQuestItem also uses to choose the
		/// countdown.
		/// </summary>
		private enum Menu
		{
			DAILY_REWARD = 0,
			WEEKLY_REWARD = 1,
			TOTAL_REWARD = 2,
			EVENT_REWARD = 3,
		}
	}
}
