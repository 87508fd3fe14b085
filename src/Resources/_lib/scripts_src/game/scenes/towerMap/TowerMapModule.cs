/*
 * Drives the tower floor map. Initialize stores the region list, tower master and background, then
 * UpdateData reloads the player's tower state and rebuilds the area points, connecting lines and
 * character marker, and SetChestGroup fills the chest bar. While both tower records are set,
 * Update refreshes the remaining-time label and the revive button every frame. Area clicks open
 * the area or wall info screen and the revive button opens the revive selection screen; each hides
 * the map info panel and restores it through a close callback, and the wall and revive callbacks
 * also rebuild the map.
 */
using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using Jalriren.UI;

namespace Scenes.WorldMap
{
	/// <summary>
	/// 塔マップモジュール
	/// </summary>
	public class TowerMapModule : MonoBehaviour
	{
		private List<RegionMasterVO> _allRegionMasterList;
		private RegionMasterVO _regionMasterVO;
		private TowerMasterVO _towerMasterVO;
		private TowerVO _towerVO;

		/// <summary>
		/// 残り時間が0になったフラグ
		/// </summary>
		private bool _timeUpFlg = false;

		#region Inspector
		[SerializeField]
		private GameObject _charMapSelectScreenPrefab = null;
		[SerializeField]
		private GameObject _areaInfoScreenPrefab = null;
		[SerializeField]
		private GameObject _wallInfoScreenPrefab = null;
		[SerializeField]
		private GameObject _selectReviveUnitScreenPrefab = null;
		[SerializeField]
		private List<AreaMasterVO> _areaMasterVOList = null;
		[SerializeField]
		private GameObject _areaPointPrefab = null;
		[SerializeField]
		private GameObject _areaPointLinePrefab = null;
		[SerializeField]
		private Transform _areaPointParent = null;
		[SerializeField]
		private Text _regionNameText = null;
		[SerializeField]
		private GameObject _mapInfo = null;
		[SerializeField]
		private Text _time = null;
		[SerializeField]
		private RawImage _mapBG = null;
		[SerializeField]
		private GameObject _reviveButtonGO = null;
		[SerializeField]
		private Transform _chestGroup = null;
		[SerializeField]
		private GameObject _chestItemPrefab = null;
		[SerializeField]
		private GameObject _charaIconPrefab = null;
		[SerializeField]
		private Transform _rewardIconParent = null;
		[SerializeField]
		private Text _currentFloor = null;
		[SerializeField]
		private GameObject _chestResultWindowPrefab = null;
		[SerializeField]
		private GameObject _chestDropWindowPrefab = null;
		#endregion

		/// <summary>
		/// This is the full height of the revive button's fill bar; UpdateReviveButton scales it by
		/// the fraction of the wait that has passed.
		/// </summary>
		public const int BG_ENABLE_HEIGHT = 130;

		public RegionMasterVO regionMaster
		{
			get { return _regionMasterVO; }
		}

		public void Update()
		{
			// This check runs every frame, so the chest bar hides as soon as its last child is
			// gone.
			if (_chestGroup.childCount == 0)
			{
				_chestGroup.gameObject.SetActive(false);
			}

			if (_towerMasterVO != null &&  _towerVO != null)
			{
				UpdateTowerInfo();
				UpdateReviveButton();
			}
		}

		public void Initialize(List<RegionMasterVO> allRegionMasterList, RegionMasterVO currentRegionMasterVO, Texture2D mapBg, TowerMasterVO towerMasterVO, bool mapInfoActive = true, TowerChestVO towerChestVO = null)
		{
			if (mapInfoActive)
			{
				_mapInfo.SetActive(true);
			}

			// Only areas of the current region are kept, in the dictionary's enumeration order,
			// and that order sets the sequence of lines and points drawn below.
			var areaMasterVOList = App.core.areaMasterDic.Values.Where(vo => vo.region_code == currentRegionMasterVO.code).ToList();

			_allRegionMasterList = allRegionMasterList;
			_towerMasterVO = towerMasterVO;
			_areaMasterVOList = areaMasterVOList;
			_regionMasterVO = currentRegionMasterVO;
			_mapBG.texture = mapBg;

			UpdateData();
			// This runs after UpdateData because it reads the chest list of the freshly loaded
			// _towerVO.
			SetChestGroup(towerChestVO);
		}

		/// <summary>
		/// 表示するマップのデータを更新
		/// </summary>
		public void UpdateData()
		{
			_towerVO = App.core.playerVO.towers[_towerMasterVO.code];

			CreateAreaPoints();
			_regionNameText.text = _regionMasterVO.name;

			// The floor number is the 1-based position in the full region list, so index 2 shows
			// "3" and a region missing from the list shows "0".
			_currentFloor.text = (_allRegionMasterList.IndexOf(_regionMasterVO) + 1).ToString();
		}
		#region AreaPoint

		/// <summary>
		/// 経由マス生成
		/// </summary>
		private void CreateAreaPoints()
		{
			// Old points, lines and markers are destroyed first, so every call starts from an
			// empty map: at initialization, after the wall screen's update and after the revive
			// screen closes.
			ClearRewardIcons();
			ClearAreaPoints();

			//ポイント間にラインを生成
			for (var i = 0; i < _areaMasterVOList.Count - 1; i++)
			{
				var pos1 = _areaMasterVOList[i].pos;
				var pos2 = _areaMasterVOList[i + 1].pos;

				var line = Object.Instantiate<GameObject>(_areaPointLinePrefab).transform as RectTransform;
				line.SetParent(_areaPointParent, false);
				// Each line is centred between consecutive points, rotated to their angle and
				// stretched to their distance; for example, (0,0) to (100,100) gives centre
				// (50,50), 45 degrees and a width of about 141.4.
				line.anchoredPosition = (pos1 + pos2) * 0.5f;
				line.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Rad2Deg * Mathf.Atan2(pos2.y - pos1.y, pos2.x - pos1.x)));
				line.sizeDelta = new Vector2(Vector2.Distance(pos2, pos1), line.sizeDelta.y);
			}

			for (var i = 0; i < _areaMasterVOList.Count; i++)
			{
				var point = Object.Instantiate<GameObject>(_areaPointPrefab).transform as RectTransform;
				point.SetParent(_areaPointParent, false);
				point.anchoredPosition = _areaMasterVOList[i].pos;
				// Only the last area in the list receives the boss icon.
				point.GetComponent<TowerAreaPoint>().SetData(_areaMasterVOList[i], OnClickAreaPoint, i == (_areaMasterVOList.Count - 1));
			}

			// If the code appears more than once, the last match is used; -1 means no character
			// marker is drawn.
			var charaAreaIndex = _areaMasterVOList.FindLastIndex(areaVO => areaVO.code == _towerVO.current_area_code);
			//城壁 正しい位置を求めるために前マスを取ってくる
            if (charaAreaIndex != -1)
            {
                if (_areaMasterVOList[charaAreaIndex].kind == 3)
                {
                    // A wall square moves the marker back to the preceding point, so the character
                    // stands before the wall rather than on it.
                    charaAreaIndex--;
                }
                var areaVOOfCharaArea = _areaMasterVOList[charaAreaIndex];

                var charaTra = Object.Instantiate<GameObject>(_charaIconPrefab).transform as RectTransform;
                charaTra.SetParent(_rewardIconParent, false);
                charaTra.anchoredPosition = areaVOOfCharaArea.pos;

                // 顔画像をダウンロード表示
                var faceScene2dImagePath = App.core.playerVO.favoriteShikihimeMasterVO.face_scene_2d_image_path;
                List<string> faceImagePathList = new List<string>();
                faceImagePathList.Add(faceScene2dImagePath);

                // The face asset loads asynchronously, so the marker is placed now and the face is
                // attached under CharacterParent when loading completes.
                SceneLoader.Instance.LoadAssetBundlesAsync(faceImagePathList, faceSceneDic =>
                {
                    GameObject characterGo = Object.Instantiate(faceSceneDic[faceScene2dImagePath] as GameObject);
                    characterGo.transform.SetParent(charaTra.FindChild("CharacterParent").transform, false);
                    for (int i = 0; i < characterGo.transform.childCount; i++)
                    {
                        var image = characterGo.transform.GetChild(i).GetComponent<Image>();
                        if (image != null)
                        {
                            // Clearing the material makes each direct child image render with the
                            // default UI material.
                            image.material = null;
                        }
                        if (i == characterGo.transform.childCount - 1)
                        {
                            // When the loop reaches the last child, that child is moved to the
                            // first sibling position so it draws behind the others; the loop ends
                            // there, so the moved child is not visited again.
                            characterGo.transform.GetChild(i).transform.SetAsFirstSibling();
                        }
                    }
                });

                GameObject chara = charaTra.FindChild("CharacterParent").gameObject;
                // HarmonicMove is added to the parent right away, whether or not the face has
                // finished loading.
                chara.AddComponent<HarmonicMove>();
            }
        }

		/// <summary>
		/// 経由ポイントクリック時の挙動
		/// </summary>
		private void OnClickAreaPoint(AreaMasterVO vo)
		{
			// 探索ポイント情報を隠す
			_mapInfo.SetActive(false);

			// Wall areas (kind 3) open the wall screen; every other kind opens the area info
			// screen.
			if (vo.kind == 3)
			{
				OpenWallInfoScreen(vo);
			}
			else
			{
				OpenAreaInfoScreen(_regionMasterVO, vo);
			}
		}

		/// <summary>
		/// 探索ポイント情報画面を開く
		/// </summary>
		public void OpenAreaInfoScreen(RegionMasterVO regionMaster, AreaMasterVO areaMaster)
		{
			var areaInfoScreen = Object.Instantiate<GameObject>(_areaInfoScreenPrefab).GetComponent<AreaInfoScreen>();
			areaInfoScreen.Initialize(regionMaster, areaMaster, _towerVO, () =>
			{
				// The null check lets the callback run without effect if the panel object has
				// already been destroyed by then.
				if (_mapInfo != null)
				{
					_mapInfo.SetActive(true);
				}
			});
			ScreenManager.Open(areaInfoScreen, false);
		}

		/// <summary>
		/// バトルポイント情報画面を開く
		/// </summary>
		public void OpenWallInfoScreen(AreaMasterVO areaMaster)
		{
			var wallInfoScreen = Object.Instantiate<GameObject>(_wallInfoScreenPrefab).GetComponent<WallInfoScreen>();
			var areaVO = App.core.playerVO.areas.FirstOrDefault(a => a.area_code == areaMaster.code);
			// The first callback rebuilds the map from the latest player tower data through
			// UpdateData; the second restores the info panel.
			wallInfoScreen.Initialize(areaMaster, areaVO, _towerVO, () => UpdateData(), () =>
			{
				if (_mapInfo != null)
				{
					_mapInfo.SetActive(true);
				}
			});
			ScreenManager.Open(wallInfoScreen, false);
		}

		#endregion

		#region Buttons
		public void OnClickCharAreaButton()
		{
			var charMapSelectScreen = Object.Instantiate<GameObject>(_charMapSelectScreenPrefab).GetComponent<CharMapSelectScreen>();
			charMapSelectScreen.Initialize(OnClickCharMapListItem);
			ScreenManager.Open(charMapSelectScreen);
		}
		public void OnClickMainAreaButton()
		{
			WorldMapSceneController.Load(-1);
		}
		public void OnClickTowerAreaButton()
		{
		}

		private void OnClickCharMapListItem(RegionVO regionVO)
		{
			CharMapSceneController.Load(regionVO.master.required_shikihime_code);
		}
		#endregion
		#region ReviveUnit

		public void OnClickReviveButton()
		{
			OpenSelectReviveUnitScreen();
		}


		private void OpenSelectReviveUnitScreen()
		{
			_mapInfo.SetActive(false);

            var selectReviveUnitScreen = Object.Instantiate<GameObject>(_selectReviveUnitScreenPrefab).GetComponent<SelectReviveUnitScreen>();
			// The close callback restores the info panel and rebuilds the map from the reloaded
			// tower data.
			selectReviveUnitScreen.Initialize(_towerVO, () =>
			{
				_mapInfo.SetActive(true);
				UpdateData();
			});

			ScreenManager.Open(selectReviveUnitScreen);

		}
		private int GetCurrentRegionIndex()
		{
			return _allRegionMasterList.IndexOf(_regionMasterVO);
		}
		#endregion

		#region Chest
		private void SetChestGroup(TowerChestVO towerChestVO)
		{
			ClearChestGroup();

			if (_towerVO.chests.Count > 0)
			{
				_chestGroup.gameObject.SetActive(true);
				foreach (var chestVO in _towerVO.chests)
				{
					// The newly dropped chest is skipped here and added separately by AddDropChest
					// once the drop window's callback runs.
					if (towerChestVO != null && chestVO.id == towerChestVO.id)
					{
						continue;
					}
					var chestItem = Object.Instantiate<GameObject>(_chestItemPrefab, _chestGroup, false).GetComponent<ChestItem>();
					chestItem.Initialize(chestVO, (vo) =>
					{
						App.proxy.towerProxy.OpenChest(vo.id, (items) =>
						{
							OpenChestResultWindow(items);
							// After the server returns the items, the opened chest is removed from
							// the player's cached tower data; the chest item object is not
							// destroyed here.
							App.core.playerVO.towers[_towerMasterVO.code].chests.Remove(vo);
						});
					}, false);
				}
			}
			if (towerChestVO != null)
			{
				// The drop window opens first, and its callback adds the new chest to the bar.
				OpenGetChestWindow(()=> AddDropChest(towerChestVO));
			}
		}
		public void AddDropChest(TowerChestVO towerChestVO)
		{
			_chestGroup.gameObject.SetActive(true);
			var chestItem = Object.Instantiate<GameObject>(_chestItemPrefab, _chestGroup, false).GetComponent<ChestItem>();
			// This matches the items built in SetChestGroup, except that the final Initialize
			// argument is true.
			chestItem.Initialize(towerChestVO, (vo) =>
			{
				App.proxy.towerProxy.OpenChest(vo.id, (items) =>
				{
					OpenChestResultWindow(items);
					App.core.playerVO.towers[_towerMasterVO.code].chests.Remove(vo);
				});
			}, true);
		}
		private void OpenChestResultWindow(List<ItemVO> itemVOs)
		{
			var chestResultWindow = Object.Instantiate<GameObject>(_chestResultWindowPrefab).GetComponent<ChestResultWindow>();
			chestResultWindow.Initialize(itemVOs);
			WindowManager.OpenWithModal(chestResultWindow);
		}
		#endregion
		#region Clear
		private void ClearChestGroup()
		{
			// Each ChestItem is disposed before its object is destroyed, and the group stays
			// hidden until SetChestGroup finds chests.
			foreach (Transform ob in _chestGroup)
			{
				ob.GetComponent<ChestItem>().Dispose();
				Object.Destroy(ob.gameObject);
			}
			_chestGroup.gameObject.SetActive(false);
		}
		#endregion	

		#region TowerTimeUp

		/// <summary>
		/// 残り時間の表示と、残り時間が無くなった場合のアラート処理
		/// </summary>
		private void UpdateTowerInfo()
		{
			var now = System.DateTime.Now;
			// The remaining time is rounded up to whole minutes and negative values clamp to zero;
			// for example, 90.5 minutes left becomes 91 and shows "01:31".
			var towerResetTime = _towerMasterVO.end_at - now;

			var towerRestTotalTime = System.TimeSpan.FromMinutes(System.Math.Ceiling(towerResetTime.TotalMinutes));
			if (towerRestTotalTime.TotalSeconds <= 0)
			{
				towerRestTotalTime = System.TimeSpan.Zero;
			}

			var time = "残り時間　あと";

			// Above one whole day only the day count is shown; for example, 2 days and 5 hours
			// gives "2日".
			if (towerRestTotalTime.TotalDays > 1)
			{
				time += towerRestTotalTime.Days + "日";
			}
			else
			{
				time += string.Format("{0:D2}:{1:D2}", towerRestTotalTime.Hours, towerRestTotalTime.Minutes);
			}

			_time.text = time;

			// 残り時間が0になった場合の処理
			if (towerRestTotalTime.TotalSeconds <= 0 && _timeUpFlg == false) 
			{
				// The flag keeps the time-up dialog from opening again on later frames. Confirming
				// closes every window and screen and then loads the garden scene.
				_timeUpFlg = true;
				Jalriren.SceneController.WindowManager.OpenWithModal(Jalriren.SceneController.ConfirmWindow.Build(
				title: "確認",
				message: "残り時間が尽きたため、ホーム画面に戻ります。",
				onConfirm: () =>
				{
					WindowManager.CloseAllWindow();
					ScreenManager.CloseAllScreen();
					Jalriren.SceneController.GardenSceneController.Load(false);
				}));

			}

		}
		#endregion

		/// <summary>
		/// 出撃ユニット復活時間表示処理
		/// </summary>
		private void UpdateReviveButton()
		{
			var now = System.DateTime.Now;
			var restTime = now - _towerVO.last_revived_at;
			// The time since the last revive is floored to whole minutes and subtracted from the
			// revive interval, which is read as seconds. For example, an interval of 3600 with
			// 20.7 minutes elapsed leaves 40 minutes and shows "0:40".
			var t = System.TimeSpan.FromSeconds(App.core.gameInfoVO.need_hours_to_revive_tower_unit) - System.TimeSpan.FromMinutes(System.Math.Floor(restTime.TotalMinutes));
			if (t.TotalMinutes <= 0)
			{
				t = System.TimeSpan.Zero;
				// Once the wait reaches zero, the button is enabled and the label shows "0:00".
				SetReviveButtonEnable(true);
			}
			else
			{
				SetReviveButtonEnable(false);
			}

			_reviveButtonGO.FindDeep("Time").FindDeep("Text").GetComponent<Text>().text = string.Format("{0:D1}:{1:D2}", t.Hours, t.Minutes);

			var bgEnableTra = _reviveButtonGO.FindDeep("Bg").FindDeep("Enable").GetRectTransform();
			// The fill fraction is the part of the interval already passed; for example, 2400 of
			// 3600 seconds left gives 1 - 0.667 = 0.333, a bar height of about 43.3.
			var barRate = 1f-(float)t.TotalSeconds / App.core.gameInfoVO.need_hours_to_revive_tower_unit;
			bgEnableTra.sizeDelta = new Vector2(bgEnableTra.sizeDelta.x, BG_ENABLE_HEIGHT * barRate);
		}

		private void SetReviveButtonEnable(bool enable)
		{
			var icon = _reviveButtonGO.FindDeep("Icon");
			var button = _reviveButtonGO.GetComponent<Button>();
			icon.FindDeep("Enable",true).SetActive(enable);
			button.enabled = enable;
		}

		/// <summary>
		/// 宝箱獲得ウィンドウ表示
		/// </summary>
		public void OpenGetChestWindow(System.Action callback)
		{
			var chestDropWindow = Object.Instantiate<GameObject>(_chestDropWindowPrefab).GetComponent<ChestDropWindow>();
			chestDropWindow.Initialize(callback);
			WindowManager.OpenWithModal(chestDropWindow);
		}

		/// <summary>
		/// 次の階へ進む時の経由マップのクリア
		/// </summary>
		private void ClearAreaPoints()
		{
			// Unity defers Destroy to the end of the frame, so children can be removed while
			// iterating over the parent transform.
			foreach (Transform point in _areaPointParent)
			{
				Object.Destroy(point.gameObject);
			}
		}

		/// <summary>
		/// 次の階へ進む時の報酬アイコンのクリア
		/// </summary>
		private void ClearRewardIcons()
		{
			foreach (Transform rewardIcon in _rewardIconParent)
			{
				Object.Destroy(rewardIcon.gameObject);
			}
		}

		/// <summary>
		/// Hides the panel, empties the area list and destroys all points, lines and markers. After
		/// this, UpdateData draws nothing until Initialize supplies a new list.
		/// </summary>
		public void Dispose()
		{
			_mapInfo.SetActive(false);
			_areaMasterVOList.Clear();
			ClearAreaPoints();
			ClearRewardIcons();
		}
	}
}
