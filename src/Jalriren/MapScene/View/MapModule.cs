/*
 * Shows the map of one region at a time. Initialize stores the region list and background, selects
 * the areas whose region_code matches the current region, and then UpdateData rebuilds the map. A
 * rebuild destroys the previously spawned children. It then draws a line between each consecutive
 * pair of areas, places one point per area with optional reward, before-battle and required-job
 * icons, and puts a character icon on the latest reached area. Clicking a point either plays a
 * story scene, possibly followed by a reward confirmation, or opens an area info screen. The
 * buttons and swipes step through the stored region list, rebuilding only after the new background
 * has loaded.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.SwfMovieClip;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Scenes.WorldMap
{
	public class MapModule : MonoBehaviour
	{
		/// <summary>
		/// The ordered list that left/right navigation walks; the current position is found with
		/// IndexOf on _regionMasterVO.
		/// </summary>
		private List<RegionMasterVO> _allRegionMasterList;
		private RegionMasterVO _regionMasterVO;
		
		[SerializeField]
		private GameObject _regionClearScreen;
		[SerializeField]
		private GameObject _charMapSelectScreenPrefab;
		[SerializeField]
		private GameObject _areaInfoScreenPrefab;
		[SerializeField]
		private List<AreaMasterVO> _areaMasterVOList;
		[SerializeField]
		private GameObject _areaPointPrefab;
		[SerializeField]
		private GameObject _areaPointLinePrefab;
		[SerializeField]
		private Transform _areaPointParent;
		[SerializeField]
		private GameObject _rewardIconPrefab;
		[SerializeField]
		private Transform _rewardIconParent;
		[SerializeField]
		private Text _regionNameText;
		[SerializeField]
		private GameObject _rightButtonGO;
		[SerializeField]
		private GameObject _leftButtonGO;
		[SerializeField]
		private GameObject _mapInfo;
		[SerializeField]
		private GameObject _charaIconPrefab;
		[SerializeField]
		private GameObject _cleareRewardKatagamiPrefab;
		[SerializeField]
		private RawImage _mapBG;
		[SerializeField]
		private CharMapUnit _charMapUnit;
		[SerializeField]
		private ShikihimeMovieClip _mc;
		[SerializeField]
		private GameObject _areaSelectMark;
		[SerializeField]
		private GameObject _requiredIconPrefab;
		[SerializeField]
		private Transform _requiredIconParent;
		[SerializeField]
		private GameObject _beforeBattleMarkPrefab;
		[SerializeField]
		private Transform _beforeBattleMarkParent;
		[SerializeField]
		private Swipe _swipe;

		public RegionMasterVO regionMaster
		{
			get { return _regionMasterVO; }
		}

		/// <summary>
		/// Set by Initialize; on character maps before-battle marks are skipped, required-job icons
		/// may appear, and the character icon follows enterable areas instead of the player's
		/// current area.
		/// </summary>
		private bool _isCharMap = false;
		public bool _charMapScreenOn = false;
		/// <summary>
		/// Kept so UseSpeedTicketCallBack can destroy the clear-reward object once the required
		/// unit can evolve.
		/// </summary>
		private GameObject _creareRewardKatagami;

		/// <summary>
		/// Must run before any other member, since they all read _regionMasterVO. A false
		/// mapInfoActive does not hide _mapInfo; it only leaves its state unchanged. The select
		/// mark is moved under the button for the region's category, and other kinds leave it where
		/// it was.
		/// </summary>
		public void Initialize(List<RegionMasterVO> allRegionMasterList, RegionMasterVO currentRegionMasterVO, Texture2D mapBG, bool mapInfoActive = true, bool isCharMap = false)
		{
			if (mapInfoActive == true)
			{
				_mapInfo.SetActive(true);
			}
			_isCharMap = isCharMap;

			switch (currentRegionMasterVO.kind)
			{				
				case RegionMasterVO.CATEGORY_MAIN:
					_areaSelectMark.transform.SetParent(gameObject.FindDeep("NomalAreaButton", true).transform, false);
					break;
				case RegionMasterVO.CATEGORY_CHARACTER:
					_areaSelectMark.transform.SetParent(gameObject.FindDeep("CharAreaButton", true).transform, false);
					break;
			}

			if (currentRegionMasterVO.kind == RegionMasterVO.CATEGORY_CHARACTER)
			{
				// The walking clip is filled asynchronously from the required unit's chip bundle,
				// so it may start playing after the map has already been built.
				_mc.Clear();

				var requiredUnitVO = currentRegionMasterVO.requiredUnitVO;
				SceneLoader.Instance.LoadAssetBundleAsync(requiredUnitVO.chip_path, delegate(UnityEngine.Object asset) {
					
					var ma = (asset as GameObject).GetComponent<MovieClipAsset>();
					_mc.Initialize(ma);
					_mc.GotoAndPlay("walk_f");
				});
			}
 
			if (_swipe)
			{
				// Directions are crossed on purpose: a right swipe goes to the previous region and
				// a left swipe to the next one.
				_swipe.onSwipeRight = OnClickLeftButton;
				_swipe.onSwipeLeft = OnClickRightButton;
			}

			List<AreaMasterVO> areaMasterVOList = App.core.areaMasterDic.Values.Where(vo => vo.region_code == currentRegionMasterVO.code).ToList();
			_allRegionMasterList = allRegionMasterList;
			
			_mapBG.texture = mapBG;
		
			// SetVO has to come before UpdateData because the rebuild reads both fields it sets.
			SetVO(areaMasterVOList, currentRegionMasterVO);

			UpdateData();
		}

		private void SetVO(List<AreaMasterVO> areaMasterVOList, RegionMasterVO regionMasterVO)
		{
			_areaMasterVOList = areaMasterVOList;
			_regionMasterVO= regionMasterVO;
		}

		/// <summary>
		/// Rebuilds the map and header and sets button visibility from the Enable methods. On
		/// character regions it also shows the unit panel for the player's RegionVO with the same
		/// region code, which is null when the player has none.
		/// </summary>
		public void UpdateData()
		{
			CreateAreaMap();
			
			_regionNameText.text = _regionMasterVO.name;

			if(_regionMasterVO.kind == RegionMasterVO.CATEGORY_CHARACTER)
			{
				_charMapUnit.gameObject.SetActive(true);
				RegionVO regionVO = App.core.playerVO.charRegions.FirstOrDefault(vo => vo.region_code == _regionMasterVO.code);
				_charMapUnit.Initialize(regionVO);
				_regionNameText.text += "の巻";
			}

			_rightButtonGO.SetActive(EnableRightButton());
			_leftButtonGO.SetActive(EnableLeftButton());
		}

		/// <summary>
		/// Passed to AreaInfoScreen as its speed-ticket callback; it refreshes only the unit panel
		/// and the clear-reward object, not the area map itself.
		/// </summary>
		private void UseSpeedTicketCallBack()
		{
				if (_regionMasterVO.kind == RegionMasterVO.CATEGORY_CHARACTER )
				{
					if (_creareRewardKatagami != null && _regionMasterVO.requiredUnitVO.CanEvolve())
					{
						Destroy(_creareRewardKatagami);
					}

					_charMapUnit.gameObject.SetActive(true);
					RegionVO regionVO = App.core.playerVO.charRegions.FirstOrDefault(vo => vo.region_code == _regionMasterVO.code);
					_charMapUnit.Initialize(regionVO);
				}
		}

		/// <summary>
		/// Everything is cleared first, and lines are created before points so that points, which
		/// share _areaPointParent, become later siblings and draw above the lines.
		/// </summary>
		private void CreateAreaMap()
		{
			ClearAreaPoints();
			ClearRewardIcons();
			ClearRequiredIcons();
			ClearBeforeBattleMark();
			CreateAreaPath();
			CreateAreaPoint();
			SetOtherIcons();
		}
					
		private void CreateAreaPath()
		{
			// Count-1 segments, so a region with zero or one area gets no lines.
			for (int i = 0; i < _areaMasterVOList.Count-1; i++)
			{	
				Vector2 p = _areaMasterVOList[i  ].pos;
				Vector2 q = _areaMasterVOList[i+1].pos;
								
				RectTransform rt = Instantiate(_areaPointLinePrefab).transform as RectTransform;
				rt.SetParent(_areaPointParent, false);
				rt.anchoredPosition = (p + q) * 0.5f;
				// Atan2 gives the direction of p→q in radians, which is turned into a Z rotation
				// in degrees.
				rt.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(q.y - p.y, q.x - p.x)));
				// The line is 20 units shorter than the gap. Example: points (0,0) and (30,40) are
				// 50 apart, so the line is centred at (15,20), rotated about 53.13° and 30 long.
				rt.sizeDelta = new Vector2(Vector2.Distance(q, p)-20f, rt.sizeDelta.y);
			}
		}
		
		private void CreateAreaPoint()
		{
			// Ensures that at most one required-job icon is placed, on the first qualifying area.
			bool isSetedRequiredUnit = false;
			
			for (int i = 0; i < _areaMasterVOList.Count; i++)
			{
				RectTransform rt = Instantiate(_areaPointPrefab).transform as RectTransform;
				rt.SetParent(_areaPointParent, false);
				rt.anchoredPosition = _areaMasterVOList[i].pos;
				
				rt.GetComponent<AreaPoint>().SetData(_areaMasterVOList[i], OnClickAreaPoint);
				
				if (_areaMasterVOList[i].reward_power > 0)
				{
					AreaVO areaVO = App.core.playerVO.areas.Find(vo => vo.area_code == _areaMasterVOList[i].code);
					
					// An area the player has no AreaVO for counts as not yet rewarded, so its
					// reward icon is shown.
					bool isReceivedReward = (areaVO != null && areaVO.is_received_reward);
					
					if (isReceivedReward == false)
					{
						RectTransform rt2 = Instantiate(_rewardIconPrefab).transform as RectTransform;
						rt2.SetParent(_rewardIconParent, false);
						rt2.anchoredPosition = _areaMasterVOList[i].pos;
						
						var Tweener = rt2.gameObject.AddComponent<HarmonicMove>();
						Tweener.SetFrequency(0.5f);
					}
				}

				// Marks the area of the pending battle, but only on non-character maps and only
				// when that area is not the player's current area.
				if (_isCharMap == false && App.core.currentBattleVO != null && App.core.currentBattleVO.area_code == _areaMasterVOList[i].code && App.core.currentBattleVO.area_code != App.core.playerVO.current_area_code)
				{
					RectTransform rt2 = Instantiate(_beforeBattleMarkPrefab).transform as RectTransform;
					rt2.SetParent(_beforeBattleMarkParent, false);
					rt2.anchoredPosition = _areaMasterVOList[i].pos;
					rt2.gameObject.AddComponent<HarmonicMove>();
				}
				
				// Everything below applies to character regions only.
				if(_regionMasterVO.kind != RegionMasterVO.CATEGORY_CHARACTER)
				{
					continue;
				}

				if(_areaMasterVOList[i].ableToEnter == true)
				{
					// The clip's parent is moved under each enterable point in turn while keeping
					// its local offset, so after the loop it sits on the last enterable area in
					// list order.
					Vector3 pos = _mc.transform.parent.localPosition;
					_mc.transform.parent.SetParent(rt, false);
					_mc.transform.parent.GetComponent<RectTransform>().localPosition = pos;
				}
				else if (_isCharMap == true && isSetedRequiredUnit == false)
				{
					// -1 means the area needs no particular job; otherwise the code itself is
					// shown as the icon's label.
					int jobCode = _areaMasterVOList[i].CheckRequiredJobCode;
					if (jobCode != -1)
					{
						isSetedRequiredUnit = true;
						
						RectTransform rt2 = Instantiate(_requiredIconPrefab).transform as RectTransform;
						rt2.gameObject.FindDeep<Text>("Text", false).text = jobCode.ToString();
						rt2.SetParent(_requiredIconParent, false);
						rt2.anchoredPosition = _areaMasterVOList[i].pos;
						
						var Tweener = rt2.gameObject.AddComponent<HarmonicMove>();
						Tweener.SetFrequency(0.5f);
					}
				}

				if (_isCharMap == true)
				{
					// Runs once for every area of a character map, re-initialising the unit panel
					// each time.
					RegionVO regionVO = App.core.playerVO.charRegions.FirstOrDefault(vo => vo.region_code == _regionMasterVO.code);
					_charMapUnit.Initialize(regionVO);
				}
			}
		}
		
		/// <summary>
		/// Places a single character icon. On character maps it scans from the end for the last
		/// enterable area and steps back one if that area is a SCENE. Example: [battle A, battle B,
		/// scene C] with C enterable puts the icon on B. A SCENE at index 0 gets no icon. On other
		/// maps it uses the last area matching the player's current area, stepping back from a
		/// SCENE only when the index is above 0.
		/// </summary>
		private void SetOtherIcons()
		{
			if (_isCharMap == true)
			{
				for (var i = _areaMasterVOList.Count - 1; 0 <= i; i--)
				{
					if (_areaMasterVOList[i].ableToEnter == true)
					{
						if (_areaMasterVOList[i].kind == AreaMasterVO.SCENE)
						{
							if (i == 0)
							{
								break;
							}
							i--;
						}
						
						AreaMasterVO areaMasterVO = _areaMasterVOList[i];
						
						RectTransform charaTra = Instantiate(_charaIconPrefab).transform as RectTransform;
						charaTra.SetParent(_rewardIconParent, false);
						charaTra.anchoredPosition = areaMasterVO.pos;
						
						//整合性があるキャラのFaceSceneを表示させる
						ShikihimeMasterVO shikihimeMasterVO = MasterVO.Instance.ShikihimeMasterDic[_regionMasterVO.required_shikihime_code];
						var faceScene2dImagePath = shikihimeMasterVO.face_scene_2d_image_path;
						// The face prefab arrives asynchronously and is parented under the icon's
						// CharacterParent. The clear-reward object is spawned only while the
						// required unit cannot evolve.
						SceneLoader.Instance.LoadAssetBundlesAsync(new List<string>{faceScene2dImagePath}, faceSceneDic => {
							
							GameObject face = (GameObject)Instantiate(faceSceneDic[faceScene2dImagePath] as GameObject);
							face.transform.SetParent(charaTra.FindChild("CharacterParent").transform, false);

							if(_cleareRewardKatagamiPrefab != null && _regionMasterVO.requiredUnitVO.CanEvolve() == false){
								GameObject clearReward = (GameObject)Instantiate(_cleareRewardKatagamiPrefab);
								_creareRewardKatagami = clearReward;
								_creareRewardKatagami.transform.SetParent(charaTra, false);
							}

							// Clears the material of every direct child Image and moves the last
							// child to the front so it draws behind its siblings.
							for (var j = 0; j < face.transform.childCount; j++)
							{
								var realImage = face.transform.GetChild(j).GetComponent<Image>();
								if (realImage != null)
									realImage.material = null;

        						if (j == face.transform.childCount - 1){
          							face.transform.GetChild(j).transform.SetAsFirstSibling();
								}
							}

													
						});

						// The floating motion is attached right away, before the face has loaded.
						GameObject charaGo = charaTra.FindChild("CharacterParent").gameObject;
						charaGo.AddComponent<HarmonicMove>();				
						// Stops after the first icon, so only the latest enterable area gets one.
						break;
					}
				}
			}
			else
			{
				// The last matching index is used; with no match no character icon is placed.
				int index = _areaMasterVOList.FindLastIndex(areaVO => areaVO.code == App.core.playerVO.current_area_code);
				if (index != -1)
				{
					if (_areaMasterVOList[index].kind == AreaMasterVO.SCENE && index > 0)
					{
						index--;
					}

				    AreaMasterVO areaMasterVO = _areaMasterVOList[index];
					
					RectTransform charaTra = Instantiate(_charaIconPrefab).transform as RectTransform;
					charaTra.SetParent(_rewardIconParent, false);
					charaTra.anchoredPosition = areaMasterVO.pos;
					
					string faceScene2dImagePath = App.core.playerVO.favoriteShikihimeMasterVO.face_scene_2d_image_path;
					SceneLoader.Instance.LoadAssetBundlesAsync(new List<string>{faceScene2dImagePath}, faceSceneDic => {
						GameObject face = (GameObject)Instantiate(faceSceneDic[faceScene2dImagePath] as GameObject);
						face.transform.SetParent(charaTra.FindChild("CharacterParent").transform, false);

						for (var j = 0; j < face.transform.childCount; j++)
						{
							var realImage = face.transform.GetChild(j).GetComponent<Image>();
							if (realImage != null)
								realImage.material = null;

							if (j == face.transform.childCount - 1){
								face.transform.GetChild(j).transform.SetAsFirstSibling();
							}
						}
							
					});

					GameObject charaGo = charaTra.FindChild("CharacterParent").gameObject;
					charaGo.AddComponent<HarmonicMove>();				
				}
			}
		}
		
		
		private void OnClickAreaPoint(AreaMasterVO vo)
		{
			GotoArea(vo);
		}
		
		/// <summary>
		/// SCENE areas fetch their StoryVO and play it; the reward window is chained as the
		/// completion callback only when is_achieve_reward is true. Other kinds hide _mapInfo, and
		/// the info screen's close callback shows it again.
		/// </summary>
		public void GotoArea(AreaMasterVO vo)
		{
			Debug.Log("AreaCode:+ " + vo.code);
			if (vo.kind == AreaMasterVO.SCENE)
			{
				App.proxy.storyProxy.StoryScenes(vo.story_code, delegate(StoryVO storyVO)
				{
					if (!storyVO.is_achieve_reward)
						StoryManager.Instance.storyPlay(storyVO, null, null, _isCharMap);
					else
						StoryManager.Instance.storyPlay(
							storyVO,
							() =>
						{
							OpenRewardPowerWindow(vo, storyVO);
						},
						null,
							_isCharMap);
				});
			}
			else
			{
				_mapInfo.SetActive(false);
				OpenAreaInfoScreen(_regionMasterVO, vo);
			}
		}
		
		private void OpenRewardPowerWindow(AreaMasterVO areaMasterVO, StoryVO storyVO)
		{
			System.Action okCallBack = delegate()
			{
				// After OK the player data is reloaded and the map rebuilt so that reward icons
				// reflect the new state. A first-time player who has not unlocked the event
				// tutorial then sees it, with touches blocked until it finishes.
				App.proxy.playerProxy.LoadSelf(delegate()
				{
					CreateAreaMap();

					if (App.core.playerVO.isFirst == false)
					{
						return;
					}
					
					if (App.core.playerVO.IsUnlockTutorial(TutorialManager.TutorialKind_First_EVENT_EXP) == true)
					{
						return;
					}					
					TutorialPlayer.Instance.SetNotTouchModal(true);
					AppProxy.Instance.tutorialProxy.Show(TutorialManager.TutorialKind_First_EVENT_EXP, tutorialVO =>{
						TutorialPlayer.Instance.Init(tutorialVO);
						}, () => {
						TutorialPlayer.Instance.SetNotTouchModal(false);
					});					
				});
			};
			
			// The message embeds the story's reward_power count.
			ConfirmWindow window = ConfirmWindow.Build("確認", "神霊石×" + storyVO.reward_power + "を受け取りました", okCallBack);

			// The region-clear screen appears only for the last area of a main region whose code
			// plus one exists. Example: the last area of region 5 with region 6 present shows the
			// clear screen, then the confirm window, then a right step.
			int lastAreaMasterCode = _areaMasterVOList[_areaMasterVOList.Count - 1].code;

			bool isLastAreaMasterEvent = lastAreaMasterCode == areaMasterVO.code;
			int nextRegionMasterCode = _regionMasterVO.code + 1;
			bool existNextRegionMaster = App.core.regionMasterDic.ContainsKey(nextRegionMasterCode);

            if (isLastAreaMasterEvent && existNextRegionMaster && _regionMasterVO.kind == RegionMasterVO.CATEGORY_MAIN)
			{
				RegionClearScreen regionClearScreen = Instantiate(_regionClearScreen).GetComponent<RegionClearScreen>();
				regionClearScreen.Initialize(_regionMasterVO.code, nextRegionMasterCode, delegate()
				                                                                          {
					WindowManager.OpenWithModal(window);
					
					// The right step moves by list index, not to nextRegionMasterCode directly.
					OnClickRightButton();
				});
				
				ScreenManager.Open(regionClearScreen);
			}
			else
			{
				WindowManager.OpenWithModal(window);
			}
		}
		
		public void OpenAreaInfoScreen(RegionMasterVO regionMaster, AreaMasterVO areaMaster)
		{
			AreaInfoScreen areaInfoScreen = Instantiate(_areaInfoScreenPrefab).GetComponent<AreaInfoScreen>();
			areaInfoScreen.Initialize(regionMaster, areaMaster, null, delegate
			                          {
				if (_mapInfo != null)
				{
					_mapInfo.SetActive(true);
				}
				
				
			}, UseSpeedTicketCallBack);
			
			ScreenManager.Open(areaInfoScreen, false);
		}
		
		public void OnClickRightButton()
		{
			if (EnableRightButton())
			{
				UpdateRegionMasterVO(true);
			}
		}

		/// <summary>
		/// Only main regions can move right, and not when the current region is the player's latest
		/// main region; character and other kinds always return false.
		/// </summary>
		public bool EnableRightButton()
		{
			switch (_regionMasterVO.kind)
			{
				case RegionMasterVO.CATEGORY_MAIN :
					int index = GetCurrentRegionIndex();
				
					if (_allRegionMasterList.Count < (index - 1))
					{
						return false;
					}
				
					if (App.core.playerVO.LatestMainRegionMaster().code == _regionMasterVO.code)
					{
						return false;
					}
				
					return true;

				case RegionMasterVO.CATEGORY_CHARACTER :
					return false;

				default :
					return false;
			}
		}

		public void OnClickLeftButton()
		{
			if (EnableLeftButton())
			{
				UpdateRegionMasterVO(false);
			}
		}

		public bool EnableLeftButton()
		{	
			int index = GetCurrentRegionIndex();

			if (index == 0)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// The neighbouring region is picked by index and its areas are gathered at once, but SetVO
		/// and the rebuild wait for its background bundle, so the old map stays visible until then.
		/// </summary>
		private void UpdateRegionMasterVO(bool isRight)
		{
			int currentIndex = GetCurrentRegionIndex();
			RegionMasterVO vo = null;
			
			if (isRight)
			{
				vo = _allRegionMasterList[currentIndex + 1];
			}
			else
			{
				vo = _allRegionMasterList[currentIndex - 1];
			}
			List<AreaMasterVO> areaMasterVOs = App.core.areaMasterDic.Values.Where(areaVO => areaVO.region_code == vo.code).ToList();
			
			SceneLoader.Instance.LoadAssetBundleAsync(vo.bg_image_path, delegate(UnityEngine.Object asset)
			{
				SetVO(areaMasterVOs, vo);
				UpdateData();
				
				_mapBG.texture = asset as Texture2D;
			});
		}

		public void OnClickCharAreaButton()
		{
			CharMapSelectScreen charMapSelectScreen = Instantiate(_charMapSelectScreenPrefab).GetComponent<CharMapSelectScreen>();
			// The selection screen calls back into OnClickCharMapListItem with the chosen region.
			charMapSelectScreen.Initialize(OnClickCharMapListItem, this);
			
			ScreenManager.Open(charMapSelectScreen);
		}

		/// <summary>
		/// Does nothing on a main region; otherwise reloads the world map scene.
		/// </summary>
		public void OnClickMainAreaButton()
		{
			if(_regionMasterVO.kind == RegionMasterVO.CATEGORY_MAIN)
			{
				return;
			}

			WorldMapSceneController.Load(-1, null,null ,null ,false);
		}

		/// <summary>
		/// Does nothing on a tower region; otherwise loads the tower map scene.
		/// </summary>
		public void OnClickTowerAreaButton()
		{
			if(_regionMasterVO.kind == RegionMasterVO.CATEGORY_TOWER)
			{
				return;
			}

			TowerMapSceneController.Load();
		}

		/// <summary>
		/// On a character map, picking the same shikihime does nothing. Picking another
		/// re-initialises this module with a one-element region list, so index 0 disables left and
		/// the character kind disables right. From other maps it loads the character map scene
		/// instead.
		/// </summary>
		public void OnClickCharMapListItem(RegionVO regionVO)
		{
			if (_regionMasterVO.kind == RegionMasterVO.CATEGORY_CHARACTER)
			{
				if (regionVO.master.required_shikihime_code == _regionMasterVO.required_shikihime_code)
				{
					return;
				}

				RegionMasterVO vo = App.core.regionMasterDic.Values.FirstOrDefault(vo2 => vo2.required_shikihime_code == regionVO.master.required_shikihime_code);
				SceneLoader.Instance.LoadAssetBundleAsync(vo.bg_image_path, delegate(UnityEngine.Object asset)
				{
					List<RegionMasterVO> list = new List<RegionMasterVO>();
					list.Add(vo);
					Initialize(list , vo , asset as Texture2D ,true , true);
				});
			}
			else
			{
				CharMapSceneController.Load(regionVO.master.required_shikihime_code);
			}
		}
		
		private int GetCurrentRegionIndex()
		{
			// Returns -1 when the current region is not in the stored list.
			return _allRegionMasterList.IndexOf(_regionMasterVO);
		}
		
		private void ClearAreaPoints()
		{
			// The clip's holder is moved back under this object first, because it may be parented
			// to a point that is about to be destroyed.
			_mc.transform.parent.SetParent(transform, false);

			foreach (Transform item in _areaPointParent)
			{
				// Destroy is deferred to the end of the frame, so enumerating the children while
				// destroying them does not skip any.
				Destroy(item.gameObject);
			}
		}
		
		private void ClearRewardIcons()
		{
			foreach (Transform item in _rewardIconParent)
			{
				Destroy(item.gameObject);
			}
		}

		private void ClearBeforeBattleMark()
		{
			// The before-battle parent is optional, so it is null-checked before its children are
			// cleared.
			if (_beforeBattleMarkParent != null)
			{
				foreach (Transform item in _beforeBattleMarkParent)
				{
					Destroy(item.gameObject);
				}
			}
		}
		
		private void ClearRequiredIcons()
		{
			if (_requiredIconParent != null)
			{
				foreach (Transform item in _requiredIconParent)
				{
					Destroy(item.gameObject);
				}
			}
		}
		
		public void Dispose()
		{
			// Hides the info panel, empties the area list and destroys spawned points, reward
			// icons and before-battle marks.
			_mapInfo.SetActive(false);
			_areaMasterVOList.Clear();
			ClearAreaPoints();
			ClearRewardIcons();
			ClearBeforeBattleMark();
		}
	}
}
