/*
 * Drives the unit menu scene. One side shows a filtered, sorted unit list; the other shows the
 * chosen unit's chip animation, face cut-in, status, skill and profile pages and soul icons, plus
 * sub-screens for level up, evolution, enhancement and key rings. Load starts the scene
 * asynchronously, and Initialize stores the unit to reopen and any tutorial unit before
 * onEnterComplete builds the list and picks the unit to show. _unitVO is the shared current
 * selection. Each sub-screen's completion callback replaces it with the updated unit, then
 * UpdateUnitVO refreshes the list and UpdateNowUnit redraws the detail panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using UniLinq;
using Jalriren.UI;
using Jalriren.SwfMovieClip;
using Jalriren.Sound;
using Scenes.Shared;
using Scenes.UnitMenu;
using Scenes.UnitMenu.UnitsList;
using LitJson;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using UniRx;

namespace Jalriren.SceneController
{
	public class UnitMenuSceneController : SceneControllerBase
	{
		/// <summary>
		/// Unit whose enhancement screen is reopened when the scene is returned to. The enhancement
		/// screen's first callback sets it to the current unit, and onEnterComplete clears it after
		/// use.
		/// </summary>
		private UnitVO _warpToMapUnitVO;
		/// <summary>
		/// Set in Initialize for the tutorial. When present it overrides the other selection rules
		/// on entry.
		/// </summary>
		private UnitVO _tutorialUnitVO;
		/// <summary>
		/// The unit shown in the detail panel. List cells are marked selected by comparing against
		/// it.
		/// </summary>
		private UnitVO _unitVO;

		private EnhancementScreen _enhancementScreen;

		[SerializeField]
		private SEContainer _pageSE;

		[SerializeField]
		private GameObject _sortWindowPrefab;

		[SerializeField]
		private GameObject _levelUpScreenPrefab;

		[SerializeField]
		private GameObject _evolveScreenPrefab;

		[SerializeField]
		private GameObject _levelUpAnimationScreen;

		[SerializeField]
		private GameObject _enhancementScreenPrefab;

		[SerializeField]
		private GameObject _soulIconPrefab;

		[SerializeField]
		private GameObject _keyRingEquipScreenPrefab;

		[SerializeField]
		private UnitsListScrollView _unitsListScrollView;

		[SerializeField]
		private UnitMenuCharChip _charChip;

		[SerializeField]
		private Transform _rightButtonsParent;

		[SerializeField]
		private CutInOut _faceSceneCutin;

		[SerializeField]
		private StatusModule _statusModule;

		[SerializeField]
		private Button _statusButton;

		[SerializeField]
		private GameObject _statusGO;

		[SerializeField]
		private Button _skillButton;

		[SerializeField]
		private SkillModule _SkillModule;

		[SerializeField]
		private Button _profileButton;

		[SerializeField]
		private GameObject _profileGO;

		[SerializeField]
		private ProfileModule _profileModule;

		[SerializeField]
		private GameObject _information;

		[SerializeField]
		private Transform _soulIconParent;

		[SerializeField]
		private UnitFilterList _filterList;

		[SerializeField]
		private Text _nameText;

		[SerializeField]
		private Text _evolveNum;

		[SerializeField]
		private KatagamiIcon _katagamiIcon;

		[SerializeField]
		private Text _sortKindText;

		[SerializeField]
		private Text _sortAcsendingText;

		[SerializeField]
		private GameObject _enhancementBadge;

		[SerializeField]
		private GameObject _evolveBadge;

		[SerializeField]
		private GameObject _currentUnitFrame;

		[SerializeField]
		private CanvasGroup _clearCanvasUntilLoadEnd;

		/// <summary>
		/// _canvasAlpha feeds the CanvasGroup alpha through the subscription made in Awake. It
		/// starts at 0, so the scene stays invisible until FadeIn tweens it to 1.
		/// </summary>
		private GoTween _canvasAlphaTween;
		private ReactiveProperty<float> _canvasAlpha = new ReactiveProperty<float>(0);

		private KeyRingEquipScreen _keyRingEquipScreen;
		private LevelUpScreen _levelUpScreen;

		/// <summary>
		/// Handles for the pending chip and face asset loads, kept so DisposeSubscriptions can
		/// dispose the previous unit's loads before new ones start.
		/// </summary>
		private IDisposable _charChipLoadSubscription;
		private IDisposable _faceSceneLoadSubscription;

		[SerializeField]
		private SEContainer _openEnhanceWindowSE;

		public override string sceneName
		{
			get
			{
				return "UnitMenu";
			}
		}

		/// <summary>
		/// Reloads this scene through Load with onClickReturn set. Passing the remembered unit lets
		/// Initialize keep it, and onEnterComplete then reopens that unit's enhancement screen.
		/// </summary>
		public override Action returnThisScene
		{
			get
			{
				return () =>
				{
					if (_warpToMapUnitVO == null)
					{
						Load(null, true);
					}
					else
					{
						Load(_warpToMapUnitVO, true);
					}
				};
			}
		}

		public override bool ableToReturnButton
		{
			get
			{
				return true;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// The value is set before subscribing, and onQuitComplete resets it to 0, so every
			// entry begins hidden.
			_canvasAlpha.Value = 0;
			_canvasAlpha.Subscribe(a =>
			{
				_clearCanvasUntilLoadEnd.alpha = a;
			});
			onQuitComplete += () =>
			{
				_canvasAlpha.Value = 0;
			};
			// Selection order on entry: the tutorial unit first; otherwise, with no remembered
			// unit, the first list cell; otherwise the remembered unit with its enhancement screen
			// opened. UpdateUnitScrollView is called before this so the list has its data first.
			onEnterComplete += () =>
			{
				FadeIn();
				UpdateUnitScrollView();
				if (_tutorialUnitVO != null)
				{
					OnClickUnitsListItem(_tutorialUnitVO);
				}
				else if (_warpToMapUnitVO == null)
				{
					OnClickUnitsListItem(_unitsListScrollView._unitsItemList[0].unitVO);
				}
				else
				{
					OnClickUnitsListItem(_warpToMapUnitVO);
					OnClickEnhancementButton();
				}
				// The status page is shown after whichever branch ran, and the filter list is
				// given a callback that rebuilds the list.
				OnClickStatusButton();
				_filterList.Initialize(() =>
				{
					UpdateUnitScrollView();
				});

				// Both hand-over units are cleared once used, so they affect only this entry.
				_warpToMapUnitVO = null;
				_tutorialUnitVO = null;
				_information.gameObject.SetActive(true);
			};
		}

		/// <summary>
		/// Any running tween is destroyed first, so two tweens never drive _canvasAlpha at once.
		/// The new tween animates the ReactiveProperty's Value to 1 over 0.2 seconds and destroys
		/// itself on completion.
		/// </summary>
		private void FadeIn()
		{
			if (_canvasAlphaTween != null)
			{
				_canvasAlphaTween.destroy();
				_canvasAlphaTween = null;
			}
			var tweenConfig = new GoTweenConfig();
			tweenConfig.floatProp("Value", 1f);
			_canvasAlphaTween = Go.to(_canvasAlpha, 0.2f, tweenConfig);
			_canvasAlphaTween.play();
			_canvasAlphaTween.setOnCompleteHandler((t) =>
			{
				_canvasAlphaTween.destroy();
				_canvasAlphaTween = null;
			});
		}

		/// <summary>
		/// The loaded controller is cast and initialized in the second callback. For example,
		/// Load() opens on the first listed unit, Load(u, true) reopens u with its enhancement
		/// screen, and Load(u) without onClickReturn ignores u, because Initialize clears it.
		/// </summary>
		public static void Load(UnitVO warpToMapUnitVO = null, bool onClickReturn = false)
		{
			SceneLoader.Instance.LoadSceneAsync("UnitMenu",
				c =>
				{

				},
				(c) =>
				{
					var s = c as UnitMenuSceneController;
					s.Initialize(warpToMapUnitVO, onClickReturn);
				});
		}

		private void Initialize(UnitVO warpToMapUnitVO, bool onClickReturn)
		{
			if (onClickReturn && warpToMapUnitVO != null)
			{
				_warpToMapUnitVO = warpToMapUnitVO;
			}
			else
			{
				_warpToMapUnitVO = null;
			}

			//絆語りチュートリアル
			if (!App.core.playerVO.IsUnlockTutorial(101))
			{
				// While tutorial 101 is not unlocked, a specific unit is preselected and touches
				// are blocked. The tutorial's start callback resets key ring sorting before
				// starting the player, and its end callback lifts the touch block.
				_tutorialUnitVO = App.core.unitVOs.Find(x => x.shikihime_code == 606);
				TutorialPlayer.Instance.SetNotTouchModal(true);
				AppProxy.Instance.tutorialProxy.Show(101, (tutorialVO) =>
					{
						SortStatus.Instance.keyRing_sort_is_ascending = false;
						SortStatus.Instance.keyRing_sort_type = 0;
						TutorialPlayer.Instance.Init(tutorialVO);

					}, () =>
					{
						TutorialPlayer.Instance.SetNotTouchModal(false);
					});
			}
		}

		/// <summary>
		/// Re-fetches the unit by id from App.core.unitVOs and refreshes, in place, the first cell
		/// showing that id. It then rebuilds the list data and pushes the unit into the table.
		/// </summary>
		private void UpdateUnitVO(UnitVO unitVO)
		{
			unitVO = App.core.unitVOs.Find(x => x.id == unitVO.id);
			for (int i = 0; i < _unitsListScrollView._unitsItemList.Count; i++)
			{
				if (_unitsListScrollView._unitsItemList[i].unitVO.id == unitVO.id)
				{
					var target = (_unitsListScrollView._unitsItemList[i]);
					if (target != null)
					{
						target.UpdateUnitVO(unitVO);
					}
					break;
				}
			}
			UpdateUnitScrollView();
			_unitsListScrollView.UpdateTableData(unitVO);
		}

		/// <summary>
		/// Rebuilds cell data from App.core.unitVOs: filter, then sort, then one UnitsListItemVO
		/// per unit, marked selected only when it equals _unitVO. fixPos goes to the scroll view
		/// unchanged.
		/// </summary>
		private void UpdateUnitScrollView(bool fixPos = true)
		{
			UnitSortWindow.SetSortText(_sortKindText, _sortAcsendingText, true);
			var unitVOList = _filterList.GetFilteredList(App.core.unitVOs);
			unitVOList = UnitSortWindow.GetSortedList(unitVOList);
			var unitsListItemVOList = new List<UnitsListItemVO>();
			foreach (var unitVO in unitVOList)
			{
				var cell = new UnitsListItemVO();
				cell.unitVO = unitVO;
				cell.onClick = OnClickUnitsListItem;
				cell.onSelected = SetSelectedUnitFrame;
				if (_unitVO == unitVO)
				{
					cell.isSelected = true;
				}
				else
				{
					cell.isSelected = false;
				}
				unitsListItemVOList.Add(cell);
			}
			_unitsListScrollView.Init(unitsListItemVOList, fixPos);
		}

		public void OnClickSortAcsendingButton()
		{
			UnitSortWindow.SortAcsendingChange();
			UpdateUnitScrollView();
		}

		private void OnClickUnitsListItem(UnitVO unitVO)
		{
			// While the level-up screen is open, a unit already at max_level is refused with a
			// message and nothing else changes. Otherwise the level-up screen and status follow
			// the new unit.
			if (_levelUpScreen != null)
			{
				if(unitVO.job_level>=unitVO.max_level){
					var message = "その式姫のLvは上限に達しています。" +
					                    "\n" +
					                    "\n" +
					                    "プレイヤーRANKをあげると" +
					                    "\n" +
					                    "式姫のLv上限もあげることができます。" +
					                    "\n";
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", message));
					return;
				}

				_statusModule.SetData(unitVO);
				_levelUpScreen.OnClickUnitsListItem(unitVO);
			}

			// The previous unit's pending loads are dropped before new ones start.
			DisposeSubscriptions();

			_unitVO = unitVO;

			// Old cut-in children are destroyed, and the chip stays hidden until its asset
			// arrives.
			foreach(Transform c in _faceSceneCutin.transform){
				Destroy(c.gameObject);
			}

			_charChip.gameObject.SetActive(false);
			_charChipLoadSubscription = SceneLoader.Instance.LoadAssetBundleAsync(unitVO.chip_path, (asset) =>
			                                                                      {
				var chip = ((GameObject)asset).GetComponent<MovieClipAsset>();
				_charChip.gameObject.SetActive(true);
				_charChip.Initialize(chip);
			});

			_faceSceneLoadSubscription = SceneLoader.Instance.LoadAssetBundleAsync(unitVO.face_scene_image_path, obj =>
			{

				var face = Instantiate((GameObject)obj);
				face.transform.SetParent(_faceSceneCutin.transform,false);
				// The cut-in starts at (-700, -30) and fades in toward that point plus 700 on x,
				// which is (0, -30).
				_faceSceneCutin.transform.GetRectTransform().anchoredPosition = (Vector2.up*-30f)+(Vector2.left*700f);
				_faceSceneCutin.StartFadeIn(0.3f, _faceSceneCutin.transform.GetRectTransform().anchoredPosition+(Vector2.right*700f), true);
			});

			//式姫名
			_nameText.text = unitVO.job_name;
			UpdateNowUnit();

			// An already open enhancement screen is re-initialized for the new unit. If that unit
			// is at max enhancement level, the screen is closed with ScreenManager.Return and a
			// message is shown.
			if (_enhancementScreen != null)
			{
				_enhancementScreen.Initialize(_unitVO, () =>
					{
						_warpToMapUnitVO = _unitVO;
					} , newUnitVO =>
					{
						_unitVO = newUnitVO;
						UpdateUnitVO(_unitVO);
						UpdateNowUnit();
						_enhancementBadge.SetActive(_unitVO.CanEnhance());
					});
				if(_enhancementScreen.enhancementLevelIsMax){
					ScreenManager.Return();
					var message = ConfirmWindow.Build("確認","御霊強化レベルが上限を達しました");
					WindowManager.OpenWithModal(message);
				}
			}

			SetUnitIcon();

			if (_keyRingEquipScreen != null)
			{
				_keyRingEquipScreen.OnClickUnitsListItem(unitVO);
			}

			// The shared frame moves to the cell holding this unit if one is in _unitsItemList;
			// otherwise it is hidden.
			var selectedCell = _unitsListScrollView._unitsItemList.FirstOrDefault(a => a.unitVO == this._unitVO);
			if (selectedCell != null)
			{
				SetSelectedUnitFrame(selectedCell.gameObject);
			}
			else if (_currentUnitFrame != null)
			{
				_currentUnitFrame.SetActive(false);
			}
			_unitsListScrollView.UpdateTableDataIsSelected(_unitVO);
			_enhancementBadge.SetActive(_unitVO.CanEnhance());
			_evolveBadge.SetActive(_unitVO.CanEvolve());


		}

		/// <summary>
		/// Reparents the single _currentUnitFrame into the given cell as its first sibling, so it
		/// draws beneath the cell's other children.
		/// </summary>
		private void SetSelectedUnitFrame(GameObject parent)
		{
			if (parent != null && _currentUnitFrame != null)
			{
				_currentUnitFrame.SetActive(true);
				_currentUnitFrame.transform.SetParent(parent.transform, false);
				_currentUnitFrame.transform.SetAsFirstSibling();
			}
		}

		private void SetUnitIcon()
		{
			_katagamiIcon.Initialize(_unitVO);
		}

		/// <summary>
		/// Redraws the detail panel for _unitVO: status, skill, profile, power, one soul icon per
		/// level of the current enhancement grade, and the evolve item count.
		/// </summary>
		private void UpdateNowUnit()
		{
			_statusModule.SetData(_unitVO); 
			_SkillModule.Initialize(_unitVO);
			_profileModule.Initialize(_unitVO);
			var power = _information.FindDeep("PowerValue").GetComponent<Text>();
			power.text = _unitVO.power.ToString();

			foreach(Transform c in _soulIconParent){
				Destroy(c.gameObject);
			}

			// enhancement_code gives a level, and that level gives the current grade entry. Each
			// grade entry sharing that grade becomes one icon.
			EnhancementGradeMasterVO nowEnhancementGrade = App.core.enhancemetnGradeMasterDic[App.core.enhancementMasterDic[_unitVO.enhancement_code].level];
			List<EnhancementGradeMasterVO> enhancementGradeMaster = App.core.enhancemetnGradeMasterDic.Values.Where(vo => vo.grade == nowEnhancementGrade.grade).ToList();

			var loader = SceneLoader.Instance;
			foreach (var gradeMaster in enhancementGradeMaster)
			{
				var obj = Instantiate (_soulIconPrefab);
				// An icon uses the grade's image when its level is at or below the current level,
				// otherwise iconSoul[6]. For example, level 3 in a grade spanning levels 1 to 5
				// gives three grade icons and two iconSoul[6] icons.
				var icon = loader.uiAssets.iconSoul [6];
				if (nowEnhancementGrade.level >= gradeMaster.level)
				{
					icon = loader.uiAssets.iconSoul [nowEnhancementGrade.grade];
				}
				obj.FindDeep ("Image").GetComponent<RawImage> ().texture = icon;
				obj.transform.SetParent (_soulIconParent, false);
			}

			//進化必要魂表示の設定
			if (_unitVO.rarity < 5)
			{
				// Held items whose master kind_code matches shikihime_code are shown against
				// required_soul_num_to_evolve, with 0 when none are held. For example, 3 held and
				// 10 required shows "3/10". Units of rarity 5 or more hide the counter.
				var soul = App.core.items.FirstOrDefault(vo => vo.master.kind_code == _unitVO.shikihime_code);
				int num = 0;
				if (soul != null)
				{
					num = soul.num;
				}
				_evolveNum.transform.parent.gameObject.SetActive(true);
				_evolveNum.text = num + "/" + _unitVO.required_soul_num_to_evolve;
			}
			else
			{
				_evolveNum.transform.parent.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Nulling each handle after Dispose makes a repeated call do nothing.
		/// </summary>
		private void DisposeSubscriptions()
		{
			if (_charChipLoadSubscription != null)
			{
				_charChipLoadSubscription.Dispose();
				_charChipLoadSubscription = null;
			}
			if (_faceSceneLoadSubscription != null)
			{
				_faceSceneLoadSubscription.Dispose();
				_faceSceneLoadSubscription = null;
			}
		}

		public void OnClickLevelUpButton()
		{
			// The level here is capped by player rank. At or above playerVO.rank a message is
			// shown and no screen opens.
			if(_unitVO.job_level >= App.core.playerVO.rank){
				var message = "式姫のLvが上限に達しました。" +
					"\n" +
					"\n" +
					"プレイヤーRANKをあげると" +
					"\n" +
					"式姫のLv上限もあげることができます。" +
					"\n";
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", message));
				return;
			}

			// The status page is shown first because the level-up screen drives its diff preview
			// through _statusModule's show and hide callbacks.
			OnClickStatusButton();
			_levelUpScreen = Instantiate(_levelUpScreenPrefab).GetComponent<LevelUpScreen>();
			_levelUpScreen.Initialize(_unitVO, _statusModule.ShowLevelUpDiff, OnClickLevelUpDecide, _statusModule.HideLevelUpDiff);
			ScreenManager.Open(_levelUpScreen, true, true, true);
		}

		private void OnClickLevelUpDecide(UnitVO unitVO, int useMoney)
		{
			// The level before the request is kept for the animation screen. Only after the voice
			// loads does the animation open and the current unit and panel switch to the returned
			// unit.
			var beforejobLevel = unitVO.job_level;
			App.proxy.unitProxy.LevelUpWithMoney(unitVO, useMoney, (newUnitVO) =>
			{
				VoiceMasterVO.LoadVoice(7, 0, 0, voice =>
					{
						SoundManager.Instance.PlayVoice(voice.voice_path);

						var levelUpAnimationScreen = Instantiate(_levelUpAnimationScreen).GetComponent<LevelUpAnimationScreen>();
						levelUpAnimationScreen.transform.SetParent(transform, false);
						levelUpAnimationScreen.Initialize(newUnitVO, beforejobLevel);
						ScreenManager.Open(levelUpAnimationScreen, true, false, true);

						_statusModule.SetData(newUnitVO);
						_unitVO = newUnitVO;
						UpdateUnitVO(_unitVO);
						UpdateNowUnit();
					}, true);

			});
		}
		
		//転職画面
		private void OnClikEvolveButton()
		{
			// Three outcomes. Rarity 5 or more shows a message. Fewer matching items than required
			// offers a jump to CharMapSceneController for this shikihime_code. Otherwise the
			// evolve screen opens, and its callback replaces the current unit and refreshes the
			// panel and badge.
			var soul = App.core.items.FirstOrDefault (vo => vo.master.kind_code == _unitVO.shikihime_code);
			int num = 0;
			if (soul != null) {
				num = soul.num;
			}
			if (_unitVO.rarity >= 5) {
				var confirmWindow = ConfirmWindow.Build("確認","これ以上進化できません。");
				WindowManager.OpenWithModal(confirmWindow);
			} else if(num < _unitVO.required_soul_num_to_evolve){
				YesNoWindow yesnoWindow = YesNoWindow.Build(
					"確認",
					"進化に必要な枚数の型紙を所持していません。\n型紙は式姫絆語りのバトルで入手出来る事があります。",
					() =>
					{
						CharMapSceneController.Load(_unitVO.shikihime_code);							
					},
					null,
					"絆語りへ",
					"戻る"
				);
				WindowManager.OpenWithModal (yesnoWindow);
			} else {
				var evolveScreen = Instantiate(_evolveScreenPrefab).GetComponent<EvolveScreen>();
				evolveScreen.Initialize(_unitVO, unitVO =>
                   {
					_unitVO = unitVO;
					_statusModule.SetData(unitVO);
					UpdateUnitVO(_unitVO);
					UpdateNowUnit();
					_evolveBadge.SetActive(_unitVO.CanEvolve());
				});
				ScreenManager.Open(evolveScreen);
			}
		}

		public void OnClickEnhancementButton()
		{
			// A new screen is instantiated on each press. Its first callback stores the unit for
			// returnThisScene.
			_enhancementScreen = null;
			_enhancementScreen = Instantiate(_enhancementScreenPrefab).GetComponent<EnhancementScreen>();
			_openEnhanceWindowSE.PlaySE();
			_enhancementScreen.Initialize(_unitVO, () =>
				{
					_warpToMapUnitVO = _unitVO;
				}, newUnitVO =>
				{
					_unitVO = newUnitVO;
					UpdateUnitVO(_unitVO);
					UpdateNowUnit();
					_enhancementBadge.SetActive(_unitVO.CanEnhance());
				});
			// At max enhancement level the instance is destroyed without opening, and a message is
			// shown instead.
			if(!_enhancementScreen.enhancementLevelIsMax){
				ScreenManager.Open(_enhancementScreen);
			}else{
				Destroy(_enhancementScreen.gameObject);
				_enhancementScreen = null;
				var message = ConfirmWindow.Build("確認","御霊強化レベルが上限を達しました");
				WindowManager.OpenWithModal(message, false);
			}
		}

		public void OnClickKeyRingsButton()
		{
			_keyRingEquipScreen = Instantiate(_keyRingEquipScreenPrefab).GetComponent<KeyRingEquipScreen>();
			// The callback looks the unit up again by id in App.core.unitVOs instead of using the
			// passed object, then refreshes the list and panel.
			_keyRingEquipScreen.Initialize(_unitVO, App.core.playerVO.keyRings, -1, unitVO =>
			                                                                       {
				_unitVO = App.core.unitVOs.Find(x => x.id == unitVO.id);
				UpdateUnitVO(_unitVO);
				UpdateNowUnit();
			});
			ScreenManager.Open(_keyRingEquipScreen);
		}

		public void OnClickSortButton()
		{

			var unitSortWindow = Instantiate(_sortWindowPrefab).GetComponent<UnitSortWindow>();
			// Closing the sort window with its callback rebuilds the list under the new order.
			unitSortWindow.Initialize(() =>
			{
				UpdateUnitScrollView();
			});
			WindowManager.OpenWithModal(unitSortWindow);
		}

		public void OnClickStatusButton()
		{
			// Each page button resets all three via SetInactiveAllPage, then gives itself the
			// bright material and moves under its page's parent.
			_pageSE.PlaySE();
			SetInactiveAllPage();
			_statusButton.GetComponent<Image>().material = SceneLoader.Instance.materials.bright;
			_statusButton.transform.SetParent(_statusModule.transform.parent, false);
			_information.SetActive(true);
			_statusGO.SetActive(true);
		}

		public void OnClickSkillButton()
		{
			_pageSE.PlaySE();
			SetInactiveAllPage();
			// The skill page leaves _information inactive, unlike status and profile, and
			// re-initializes its module for the current unit.
			_SkillModule.gameObject.SetActive(true);
			_skillButton.GetComponent<Image>().material = SceneLoader.Instance.materials.bright;
			_skillButton.transform.SetParent(_SkillModule.transform.parent, false);
			_SkillModule.Initialize(_unitVO);
		}

		public void OnClikProfileButton()
		{
			_pageSE.PlaySE();
			SetInactiveAllPage();
			_profileButton.GetComponent<Image>().material = SceneLoader.Instance.materials.bright;
			_profileButton.transform.SetParent(_profileModule.transform.parent, false);
			_information.SetActive(true);
			_profileGO.SetActive(true);
		}

		/// <summary>
		/// Returns all three buttons to _rightButtonsParent with no material and hides every page,
		/// including _information.
		/// </summary>
		private void SetInactiveAllPage()
		{
			_statusButton.GetComponent<Image>().material = null;
			_statusButton.transform.SetParent(_rightButtonsParent, false);
			_skillButton.GetComponent<Image>().material = null;
			_skillButton.transform.SetParent(_rightButtonsParent, false);
			_profileButton.GetComponent<Image>().material = null;
			_profileButton.transform.SetParent(_rightButtonsParent, false);
			_statusGO.SetActive(false);
			_SkillModule.gameObject.SetActive(false);
			_profileGO.SetActive(false);
			_information.SetActive(false);
		}

		protected override void OnQuitCompleteLocal()
		{
			// Leaving the scene ends in Dispose, which here only defers to the base class.
			Dispose();
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
