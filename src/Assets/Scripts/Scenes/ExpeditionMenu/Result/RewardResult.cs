/*
 * Builds and plays the reward part of a battle result. Initialize creates unit rows, reward item
 * rows with duplicates merged and, when showMission is false, three mission rows. StartAnimation
 * then runs a chain of callbacks: mission achievement effects, an optional success stamp and bonus
 * window, experience gauges, a katagami animation, then staggered item pops or a fading "nothing"
 * text. The chain ends with the callback given to Initialize. With no result VO, only a reward VO,
 * the mission and success steps are skipped. Initialize appends rows without clearing the lists,
 * and only Reset destroys them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using System.Linq;
using Jalriren.Sound;
using Jalriren.SceneController;

namespace Scenes.ExpeditionMenu.Result
{
	public class RewardResult : MonoBehaviour
	{
		[SerializeField]
		private GameObject _battleResultUnitListItemPrefab;
		[SerializeField]
		private GameObject _battleResultItemListItemPrefab;
		[SerializeField]
		private GameObject _missionListItemPrefab;
		[SerializeField]
		private GameObject _resultBonusWindowPrefab;
		[SerializeField]
		private GameObject _successMarkGo;
		[SerializeField]
		private Transform _unitsListParent;
		[SerializeField]
		private Transform _rewardItemsParent;
		[SerializeField]
		private Transform _missionListParent;
		[SerializeField]
		private Text _rewardMoneyNum;
		[SerializeField]
		private SEContainer _missionClearSE;
		[SerializeField]
		private SEContainer _gaugeIncreseSE;
		[SerializeField]
		private SEContainer _levelUpSE;
		[SerializeField]
		private SEContainer _popItemSE;
		[SerializeField]
		private SEContainer _stampSE;
		[SerializeField]
		private GameObject _rewardKatagamiAnimation;
		[SerializeField]
		private CanvasGroup _itemNothingTextGroup;
		/// <summary>
		/// Alpha gained per second while the "nothing" text fades in; at 1.0 it reaches full
		/// opacity in about one second.
		/// </summary>
		private const float NOTHING_TEXT_DISP_SPEED = 1.0f;
		/// <summary>
		/// These lists own the instantiated rows; Reset destroys them, and the animation steps
		/// iterate over them.
		/// </summary>
		private List<BattleResultUnitListItem> _createdUnitListItems = new List<BattleResultUnitListItem>();
		private List<BattleResultItemListItem> _createdItemListItems = new List<BattleResultItemListItem>();
		private List<MissionListItem> _createdMissionListItems = new List<MissionListItem>();
		private BattleResultVO _battleResultVO;
		/// <summary>
		/// True if at least one unit can still gain experience and the reward's exp is above zero;
		/// otherwise the gauge step is skipped.
		/// </summary>
		private bool _expAnimation;
		/// <summary>
		/// Final callback of the animation chain, called after the item pops or the "nothing" text.
		/// </summary>
		private Action _completeItemPopTweenFlow;

		/// <summary>
		/// Start this instance.
		/// </summary>
		public IEnumerator StartAnimation()
		{
			return StartAnimations();
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset()
		{
			// Destroys every created row and then empties the lists, so the next Initialize starts
			// from nothing.
			foreach (var item in _createdUnitListItems)
			{
				Destroy(item.gameObject);
			}
			foreach (var item in _createdItemListItems)
			{
				Destroy(item.gameObject);
			}
			foreach (var item in _createdMissionListItems)
			{
				Destroy(item.gameObject);
			}

			_createdUnitListItems.Clear();
			_createdItemListItems.Clear();
			_createdMissionListItems.Clear();
		}

		/// <summary>
		/// Initialize the specified battleResultVO, battleRewardVO, UnitVOs and onCompleteItemPopTweenFlow.
		/// </summary>
		/// <param name="battleResultVO">Battle result VO.</param>
		/// <param name="a_battleRewardVO">Battle reward VO.</param>
		/// <param name="UnitVOs">Unit V os.</param>
		/// <param name="onCompleteItemPopTweenFlow">On complete item pop tween flow.</param>
		public void Initialize(BattleResultVO battleResultVO, BattleRewardVO a_battleRewardVO, List<UnitVO> UnitVOs, Action onCompleteItemPopTweenFlow, bool showMission = false)
		{
			_battleResultVO = battleResultVO;
			// The result's own reward takes precedence; a_battleRewardVO is used only when
			// battleResultVO is null.
			var battleRewardVO = battleResultVO != null ? battleResultVO.reward : a_battleRewardVO;
			if (!showMission && battleResultVO != null)
			{
				CreateMissionListItems();
			}
			if (battleResultVO != null)
			{
				if (battleResultVO.areaVO != null)
				{
					// All missions finished before this battle: the mark is shown at once. If the
					// last one finished in this battle, it is stamped with an animation later in
					// OnCompleteMissionTween.
					if (_battleResultVO.areaVO.IsFinishedAllMission() && !_battleResultVO.areaVO.HasMissionFinishedNow())
					{
						_successMarkGo.SetActive(true);
					}
				}
			}
			_completeItemPopTweenFlow = onCompleteItemPopTweenFlow;
			_rewardMoneyNum.text = battleRewardVO.money.ToString();
			_expAnimation = false;
			foreach (var unitVO in UnitVOs)
			{
				// A unit can grow if it is below max level, or at max level with exp under that
				// level's entry in the next-exp table. Example: level 10 of 10, exp 450 and a
				// table entry of 500 gives true if the reward exp is above zero.
				var tmpExpAnimation = (unitVO.job_level < unitVO.max_level || (unitVO.job_level == unitVO.max_level && unitVO.exp < App.core.nextJobExpMasters[unitVO.exp_code][unitVO.job_level])) && battleRewardVO.exp > 0;
				CreateUnitListItems(unitVO, battleRewardVO.exp);
				// A row is created for every unit; the flag only ORs in whether any of them can
				// grow.
				_expAnimation = _expAnimation || tmpExpAnimation;
			}

			#region aggregate the battleRewardVO.itemVOs according itemcode	
			List<ItemVO> aggregatedItemVOs = new List<ItemVO>();
			foreach (var itemVO in battleRewardVO.itemVOs)
			{
				// Merges by item code. The first VO for a code is copied, and later ones add their
				// num to the copy: A×2, B×1, A×3 becomes A×5, B×1.
				ItemVO find = aggregatedItemVOs.Find(a => a.item_code == itemVO.item_code);
				if (find == null)
				{
					// to avoid unwanted aggregation if two different VOs pointing to the same instance
					ItemVO newItemVO = new ItemVO();
					newItemVO.copyFrom(itemVO);
					aggregatedItemVOs.Add(newItemVO);
				}
				else
				{
					find.num += itemVO.num;
				}
			}
			// Sorting descending on a bool puts katagami items first; LINQ's OrderBy is stable, so
			// the original order holds within each group.
			aggregatedItemVOs = aggregatedItemVOs.OrderByDescending(a => a.master.kind == (int)ItemMasterVO.ITEM_KIND.KATAGAMI).ToList();
			// Replaces the reward's item list with the merged one, changing the reward object the
			// caller passed in.
			battleRewardVO.itemVOs = aggregatedItemVOs;

			#endregion
			aggregatedItemVOs.ForEach((itemVO) =>
			{
				CreateItemListItems(itemVO);
			});
		}
		IEnumerator StartAnimations()
		{
			yield return new WaitForSeconds(0.25f);
			if (_battleResultVO == null)
			{
				OnCompleteMissionTween();
				yield break;
			}

			if (_battleResultVO.areaVO != null)
			{
				foreach (var item in _createdMissionListItems)
				{
					// Only missions first achieved in this battle play the clear sound and effect,
					// one after another, each waited to completion.
					if (item.isFirstAchieved)
					{
						_missionClearSE.PlaySE();
						yield return StartCoroutine(item.AchieveEffect());
					}
				}
				OnCompleteMissionTween();
			}
			else
			{
				OnCompleteMissionTween();
			}
		}

		/// <summary>
		/// Ons the complete mission tween.
		/// </summary>
		private void OnCompleteMissionTween()
		{
			if (_battleResultVO == null)
			{
				ExpTween();
				return;
			}

			if (_battleResultVO.areaVO != null)
			{
                // The stamp animation plays only when a mission finished in this battle completed
                // the full set; otherwise the chain goes straight to experience.
                if (_battleResultVO.areaVO.HasMissionFinishedNow() && _battleResultVO.areaVO.IsFinishedAllMission() && _successMarkGo != null)
				{
					_successMarkGo.SetActive(true);

					StartSuccessAnimation(_successMarkGo,OnCompleteSuccessTween);
				}
				else
				{
					ExpTween();
				}
			}
			else
			{
				ExpTween();
			}
		}

		private void OnCompleteSuccessTween()
		{
			// The bonus window needs both the prefab and a mission reward item. The item is added
			// to the local inventory first, and closing the window continues to ExpTween.
			if (_resultBonusWindowPrefab&&_battleResultVO.mission_reward_item != null)
			{
				var window = Instantiate(_resultBonusWindowPrefab).GetComponent<ResultBonusWindow>();				
				var list = new List<ItemVO>();
				list.Add(_battleResultVO.mission_reward_item);
				App.proxy.inventoryProxy.AddItemVOs(list);
				window.Initialize(_battleResultVO.mission_reward_item,ExpTween);
				WindowManager.OpenWithModal(window, true);
			}
			else
			{
				ExpTween();
			}
		}
		/// <summary>
		/// Experiences the tween.
		/// </summary>
		private void ExpTween()
		{
			if (_expAnimation)
			{
				var flow = new GoTweenFlow();
				_gaugeIncreseSE.PlaySE();
				foreach (var item in _createdUnitListItems)
				{
					// Every unit's tween is inserted at time 0, so all gauges fill together, and
					// the flow's completion moves on to the katagami step.
					flow.insert(0, item.GetExpTween(_levelUpSE));
				}

				flow.setOnCompleteHandler((t) =>
				{ PlayKatagamiAnimation(); });
				flow.play();
			}
			else
			{
				PlayKatagamiAnimation();
			}
		}

		private void PlayKatagamiAnimation()
		{
			if (_rewardKatagamiAnimation != null)
			{
				// The katagami animation plays only when a katagami item row exists and its prefab
				// is assigned. It calls the next step itself, so the method returns early to avoid
				// calling it twice.
				if (_createdItemListItems.Find(a => a._itemVO.master.kind == (int)ItemMasterVO.ITEM_KIND.KATAGAMI) != null)
				{
					var animator = Instantiate(_rewardKatagamiAnimation).GetComponent<RewardKatagamiAnimation>();
					animator.transform.SetParent(Jalriren.SceneController.MovieManager.instance.transform, false);
					animator.Initialize(OnCompleteExpTweenFlow);
					return;
				}				
			}
			OnCompleteExpTweenFlow();
		}

		/// <summary>
		/// Ons the complete exp tween flow.
		/// </summary>
		private void OnCompleteExpTweenFlow()
		{
			if (_createdItemListItems.Count > 0)
			{
				var index = 0;
				var flow = new GoTweenFlow();
				foreach (var item in _createdItemListItems)
				{
					var tween = item.ItemPop();
					tween.setOnInitHandler((t) => {
						_popItemSE.PlaySE();
					});
					// Pops start 0.25 seconds apart: the fourth item, index 3, starts at 0.75
					// seconds. Each pop plays its sound when its tween initializes.
					flow.insert(index * 0.25f, tween);
					index++;
				}
				flow.setOnCompleteHandler((t) =>
				{ OnCompleteItemPopTweenFlow(); });
				flow.play();
			}
			else if (_itemNothingTextGroup != null)
			{
				// With no reward items, the "nothing" text fades in before the final callback,
				// when that text is assigned.
				StartCoroutine(DispItemNothingText(() =>
				{
					OnCompleteItemPopTweenFlow();
				}));
			}
			else
			{
				OnCompleteItemPopTweenFlow();
			}
		}

		/// <summary>
		/// Ons the complete item pop tween flow.
		/// </summary>
		private void OnCompleteItemPopTweenFlow()
		{
			_completeItemPopTweenFlow();
		}

		/// <summary>
		/// Creates the unit list items.
		/// </summary>
		/// <param name="unitVO">Unit V.</param>
		/// <param name="exp">Exp.</param>
		private void CreateUnitListItems(UnitVO unitVO, int exp)
		{
			// Parenting with worldPositionStays false keeps the prefab's local layout inside the
			// list.
			var unitListItem = Instantiate(_battleResultUnitListItemPrefab).GetComponent<BattleResultUnitListItem>();
			unitListItem.Initialize(unitVO, exp);
			unitListItem.transform.SetParent(_unitsListParent, false);
			_createdUnitListItems.Add(unitListItem);
		}

		/// <summary>
		/// Creates the item list items.
		/// </summary>
		/// <param name="itemVO">Item V.</param>
		private void CreateItemListItems(ItemVO itemVO)
		{
			var itemListItem = Instantiate(_battleResultItemListItemPrefab).GetComponent<BattleResultItemListItem>();
			itemListItem.Initialize(itemVO);
			itemListItem.transform.SetParent(_rewardItemsParent, false);
			_createdItemListItems.Add(itemListItem);
		}

		/// <summary>
		/// Creates the mission list items.
		/// </summary>
		private void CreateMissionListItems()
		{
			var area = _battleResultVO.areaVO;
			if (area == null)
			{
				return;
			}
			// Without a mission master for the area's mission code, no rows are made. Otherwise
			// exactly three rows are created, which the index lookups below rely on.
			if (!App.core.missionMasters.Keys.Contains(_battleResultVO.areaVO.master.mission_code))
			{
				return;
			}

			for (int i = 0; i < 3; i++)
			{
				var missionListItem = Instantiate(_missionListItemPrefab).GetComponent<MissionListItem>();
				var mission = App.core.missionMasters[_battleResultVO.areaVO.master.mission_code];

				if (i == 0)
				{
					missionListItem.Initialize(mission.first_text, area.first_mission_finished_now);
				}
				else if (i == 1)
				{
					missionListItem.Initialize(mission.second_text, area.second_mission_finished_now);
				}
				else if (i == 2)
				{
					missionListItem.Initialize(mission.last_text, area.last_mission_finished_now);
				}
				missionListItem.transform.SetParent(_missionListParent, false);
				_createdMissionListItems.Add(missionListItem);
			}

			// The achieved icon marks missions finished in earlier battles; missions finished now
			// get the animated effect instead.
			if (!area.first_mission_finished_now && area.is_finished_first_mission)
			{
				_createdMissionListItems[0].SetAchivedIconActive();
			}
			if (!area.second_mission_finished_now && area.is_finished_second_mission)
			{
				_createdMissionListItems[1].SetAchivedIconActive();
			}
			if (!area.last_mission_finished_now && area.is_finished_last_mission)
			{
				_createdMissionListItems[2].SetAchivedIconActive();
			}
		}

		/// <summary>
		/// Dispes the item nothing text.
		/// </summary>
		/// <returns>The item nothing text.</returns>
		private IEnumerator DispItemNothingText(Action callback)
		{
			_itemNothingTextGroup.alpha = 0;
			// WaitWhile checks its predicate once per frame, so each check also raises the alpha
			// by speed × deltaTime until it reaches 1.
			yield return new WaitWhile(() =>
			{
				_itemNothingTextGroup.alpha += NOTHING_TEXT_DISP_SPEED * Time.deltaTime;
				return _itemNothingTextGroup.alpha < 1;
			});
			callback();
		}

		void StartSuccessAnimation(GameObject go, Action callBack)
		{
			// The mark starts transparent at triple scale. Over 1.5 seconds it scales to 1 with
			// QuintIn and fades to opaque white at the same time, then shakes for 0.25 seconds
			// with the stamp sound.
			Image image = go.GetComponent<Image>();
			image.color = new Color(1f, 1f, 1f, 0); // 透明に
			go.transform.localScale = new Vector3(3f, 3f, 1); // スケール３倍

			GoTween tweena = go.transform.scaleTo(1.5f, 1f, GoEaseType.QuintIn);
			GoTween tweenb = image.colorTo(1.5f, Color.white);
			GoTween tweenc = Go.to(go.transform, 0.25f, new GoTweenConfig().shake(new Vector3(0.5f, 0.5f), GoShakeType.Position));
			tweenc.setOnInitHandler((t) =>
			{
				if(_stampSE!=null)
					_stampSE.PlaySE();
			
			});
			GoTweenChain chain = new GoTweenChain();
			GoTweenFlow flow = new GoTweenFlow();
			flow.insert(0, tweena);
			flow.insert(0, tweenb);

			chain.append(flow);
			chain.append(tweenc);
			// A one-second hold after the shake. On completion the chain is destroyed before the
			// callback continues the result flow.
			chain.appendDelay(1f);

			chain.setOnCompleteHandler((t) =>
			{
				t.destroy();
				callBack();
			});

			chain.play();

			go.SetActive(true);
		}
	}
}
