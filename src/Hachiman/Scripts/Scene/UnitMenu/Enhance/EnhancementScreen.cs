/*
 * Shows what a unit's next enhancement level needs and runs the enhancement. Initialize keeps the
 * unit's master entries and finds the current level. Unless no higher level exists, it then fills
 * up to five material slots through SetMaterialGroup and the grade icons and level numbers through
 * SetEnhancementLevel. The enhance button opens a confirm window. On confirm the proxy update
 * runs, an EnhancementAnimation plays over the material icons, a grade-up voice may play and the
 * result window opens. The screen then re-initializes itself with the new unit, so the same screen
 * serves each next level in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.VO;
using Scenes.Shared;
using Scenes.UnitMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
		public class EnhancementScreen : ScreenBase
		{
				[SerializeField]
				private GameObject _materialGroupGO;
				[SerializeField]
				private GameObject _itemInfoWindowGO;
				[SerializeField]
				private GameObject _itemBaseInfoGO;
				[SerializeField]
				private Button _enhanceButton;
				[SerializeField]
				private GameObject _enhanceEffect;
				[SerializeField]
				private GameObject _enhanceInfoWindowPrefab;
				[SerializeField]
				private GameObject _enhanceResultWindowPrefab;
				[SerializeField]
				private GameObject _enhanceMaterialAreaListItemPrefab;
				[SerializeField]
				private Texture _enhanceButtonOff;
				[SerializeField]
				private Texture _enhanceButtonOn;
				[SerializeField]
				private Text _nowEnhancementLevelText;
				[SerializeField]
				private Text _nextEnhancementLevelText;
				[SerializeField]
				private RawImage _nowEnhancementLevelImage;
				[SerializeField]
				private RawImage _nextEnhancementLevelImage;
				[SerializeField]
				private GameObject _enhanceAnimationPrefab;
				/// <summary>
				/// Holds the animation spawned by the latest enhancement. Its GameObject is
				/// destroyed in the animation's own completion callback.
				/// </summary>
				private EnhancementAnimation _enhanceAnimation;
				[SerializeField]
				private List<GameObject> _materialIconList;
				[SerializeField]
				private Text _noDropAreaText;
				[SerializeField]
				private Material _grayScale;
				[SerializeField]
				private SEContainer _mitamaSE;
				private UnitVO _unitVO;
				/// <summary>
				/// This is how many levels one enhancement raises: 1 while a higher master level
				/// exists, 0 at the maximum. Material, grade and server-update ranges all run from
				/// the current level to the current level plus this count.
				/// </summary>
				private int _enhanceCount;
				private List<EnhancementMasterVO> _enhancementMasterList;
				private int _currentEnhanceLevel = 1;
				private Action _warpToMap;
				private Action<UnitVO> _onClikEnhancementButton;
				/// <summary>
				/// Set by Initialize when no master entry above the current level exists.
				/// OpenEnhanceMentWindow reads it to leave the screen.
				/// </summary>
				private bool _enhancementLevelIsMax;
				private IDisposable _charChipLoadSubscription;
				// KeyRingEquipScreenにあるモーダル表示
				private Transform _enhancementScreenModal;

				public bool enhancementLevelIsMax {
						get {
								return this._enhancementLevelIsMax;
						}
				}
				
				// ----KeyRingEquipScreenのモーダル制御-----
				private void Awake ()
				{
						// The modal is looked up by name each time the screen wakes. When it is
						// found, its Image child is shown for the screen's lifetime and hidden
						// again in OnDestroy.
						GameObject KRobj = GameObject.Find ("KeyRingEquipScreenModal");
						if (KRobj != null) {
								this._enhancementScreenModal = KRobj.transform.Find ("Image");
						}
						if (this._enhancementScreenModal != null) {
								this._enhancementScreenModal.gameObject.SetActive (true);
						}
				}

				
				private void OnDestroy ()
				{
						if (this._enhancementScreenModal != null) {
								this._enhancementScreenModal.gameObject.SetActive (false);
						}
				}
				// ----KeyRingEquipScreenのモーダル制御-----
				
				public void Initialize (UnitVO unitVO, Action warpToMap, Action<UnitVO> onClickEnhancementButton)
				{
						this._enhancementLevelIsMax = false;
						this._unitVO = unitVO;
						// Only master entries for this unit's shikihime_code are kept, and every
						// later level lookup searches this list.
						this._enhancementMasterList = (from vo in App.core.enhancementMasterDic.Values
						where vo.shikihime_code == unitVO.shikihime_code
						select vo).ToList<EnhancementMasterVO> ();
						// The current level is the level of the entry whose code equals the unit's
						// enhancement_code.
						this._currentEnhanceLevel = this._enhancementMasterList.FirstOrDefault ((EnhancementMasterVO vo) => vo.code == this._unitVO.enhancement_code).level;
						// Example: with levels 1 to 10 and the unit at level 10, no entry is
						// higher, so the count is 0 and only the max flag is set. At level 9 the
						// count is 1.
						this._enhanceCount = !this._enhancementMasterList.Exists ((EnhancementMasterVO vo) => vo.level > this._currentEnhanceLevel) ? 0 : 1;
						// enhancementMasterListの中に現在のレベルより大きいレベルの強化マスターが存在するかどうかを判定
						if (this._enhanceCount == 0) {
								this._enhancementLevelIsMax = true;
						} else {
								// The warp action, material slots, button callback and level
								// display are set only when a next level exists.
								this._warpToMap = warpToMap;
								this.SetMaterialGroup ();
								this._onClikEnhancementButton = onClickEnhancementButton;
								this.SetEnhancementLevel ();
						}
				}

				public void SetMaterialGroup ()
				{
						// Masters in the range from just above the current level up to the current
						// level plus count. With a count of 1 this is only the next level.
						List<EnhancementMasterVO> nextEnhancementMasters = (from vo in this._enhancementMasterList
						where vo.level > this._currentEnhanceLevel && vo.level <= this._currentEnhanceLevel + this._enhanceCount
						select vo).ToList<EnhancementMasterVO> ();
						// Requirements are merged by item_code. The first time a code appears, a
						// new EnhanceItemVO filled by copyFrom is stored; later entries add their
						// num to it, so 3 and 2 of the same item become one entry needing 5.
						Dictionary<int, EnhanceItemVO> requireItemDic = new Dictionary<int, EnhanceItemVO> ();
						foreach (EnhancementMasterVO enhancementMaster in nextEnhancementMasters) {
								foreach (EnhanceItemVO requireItem in enhancementMaster.requireItemVOs) {
										ItemVO itemVO = requireItem.itemVO;
										if (!requireItemDic.Keys.Contains (itemVO.item_code)) {
												EnhanceItemVO enhanceItemVO = new EnhanceItemVO ();
												enhanceItemVO.copyFrom (requireItem);
												requireItemDic [itemVO.item_code] = enhanceItemVO;
										} else { 
												requireItemDic [itemVO.item_code].itemVO.num += itemVO.num;
										}
								}
						}
						List<EnhanceItemVO> requireItemVOs = requireItemDic.Values.ToList<EnhanceItemVO> ();
						// Slots are named Material1 to Material5. Requirements past the fifth get
						// no slot but still count in CanEnhance.
						for (int i = 1; i <= 5; i++) {
								if (i > requireItemVOs.Count) {
										break;
								}
								this.SetMaterial (this._materialGroupGO.FindDeep ("Material" + i), requireItemVOs [i - 1]);
						}
						// The button's interactable state, texture and effect all follow this one
						// result.
						bool canEnhance = this.CanEnhance (requireItemVOs);
						this._enhanceButton.interactable = canEnhance;
						if (!canEnhance) {
								this._enhanceButton.gameObject.GetComponent<RawImage> ().texture = this._enhanceButtonOff;
						} else {
								this._enhanceButton.gameObject.GetComponent<RawImage> ().texture = this._enhanceButtonOn;
						}
						this._enhanceEffect.SetActive (canEnhance);
						// Material1 starts selected and the info window shows the first
						// requirement, so at least one required item is expected here.
						this._materialGroupGO.FindDeep ("Material1").FindDeep ("SelectMark", true).SetActive (true);
						this.SetItemInfoWindow (requireItemVOs [0]);
				}

				public void SetMaterial (GameObject go, EnhanceItemVO requireItemVO)
				{
						// The owned count comes from the player's item list, and an item missing
						// from the list counts as 0.
						ItemVO itemVO = App.core.items.FirstOrDefault((ItemVO a) => a.item_code == requireItemVO.itemVO.item_code);
						int haveNum = (itemVO == null) ? 0 : itemVO.num;
						RawImage im = go.FindDeep ("Icon").GetComponent<RawImage> ();
						go.FindDeep ("SelectMark", true).SetActive (false);
						im.texture = null;
						ItemIcon itemIcon = go.GetComponent<ItemIcon>();
						itemIcon.Initialize (requireItemVO.itemVO.master, null);
						bool isEnough = haveNum >= requireItemVO.itemVO.num;
						// Short items get the grayscale material and a red owned count through
						// rich text tags.
						if (!isEnough) {
								im.material = this._grayScale;
						} else {
								im.material = null;
						}
						string value;
						if (haveNum >= requireItemVO.itemVO.num) {
								value = string.Concat (string.Empty, haveNum);
						} else {
								value = string.Concat (new object[]{ "<color=red>", haveNum, "</color>" });
						}
						go.FindDeep ("HaveNum").GetComponent<Text> ().text = value.ToString ();
						go.FindDeep ("NeedNum").GetComponent<Text> ().text = requireItemVO.itemVO.num.ToString ();
						Button button = go.GetComponent<Button> ();
						// Listeners are cleared first because SetMaterialGroup runs again on the
						// same slot objects after each enhancement. Without this, clicks would
						// stack handlers from earlier requirements.
						button.onClick.RemoveAllListeners ();
						button.onClick.AddListener (delegate {
								this.SetItemInfoWindow (requireItemVO);
								// Turns off the first SelectMark found under the slots and stops,
								// relying on only one slot being marked. The clicked slot's mark
								// is turned on afterwards.
								foreach (Transform material in this._materialGroupGO.transform) {
										GameObject selectMark = material.FindDeep ("SelectMark", false);
										if (selectMark) {
												selectMark.SetActive (false);
												break;
										}
								}
								go.FindDeep ("SelectMark", true).SetActive (true);
						});
				}

				public bool CanEnhance (List<EnhanceItemVO> requireItemVOs)
				{
						// An empty requirement list counts as not enhanceable.
						if (requireItemVOs.Count == 0) {
								return false;
						}
						using (List<EnhanceItemVO>.Enumerator enumerator = requireItemVOs.GetEnumerator ()) {
								while (enumerator.MoveNext ()) {
										EnhanceItemVO requireItemVO = enumerator.Current;
										ItemVO itemVO = App.core.items.FirstOrDefault ((ItemVO a) => a.item_code == requireItemVO.itemVO.item_code);
										int haveNum = (itemVO == null) ? 0 : itemVO.num;
										// A single shortfall returns false at once, so every item
										// must be covered.
										if (haveNum < requireItemVO.itemVO.num) {
												return false;
										}
								}
						}
						return true;
				}

				public void SetItemInfoWindow (EnhanceItemVO vo)
				{
						GameObject go = this._itemBaseInfoGO.FindDeep ("Name");
						Text nameText = go.GetComponent<Text> ();
						nameText.text = vo.itemVO.master.name;
						RawImage iconImage = this._itemBaseInfoGO.FindDeep ("Icon").GetComponent<RawImage> ();
						iconImage.texture = null;
						ItemIcon itemIcon = this._itemBaseInfoGO.FindDeep("ItemIcon").GetComponent<ItemIcon>();
						itemIcon.Initialize (vo.itemVO.master, null);
						Transform areaList = this._itemInfoWindowGO.FindDeep ("AreaList").transform;
						// Destroy takes effect at the end of the frame, so old area rows are still
						// children while the new rows are added after them.
						foreach (Transform child in areaList) {
								UnityEngine.Object.Destroy (child.gameObject);
						}
						foreach (int areaCode in vo.area_codes) {
								EnhanceMaterialAreaListItem areaListItem = UnityEngine.Object.Instantiate<GameObject> (this._enhanceMaterialAreaListItemPrefab).GetComponent<EnhanceMaterialAreaListItem> ();
								areaListItem.Initialize (areaCode, this._grayScale, this._warpToMap);
								areaListItem.transform.SetParent (areaList, false);
						}
						// With no area codes the list stays empty and the no-drop text is shown
						// instead.
						if (vo.area_codes.Count == 0) {
								this._noDropAreaText.gameObject.SetActive (true);
						} else {
								this._noDropAreaText.gameObject.SetActive (false);
						}
				}

				public void OnClickEnhancementButton ()
				{
						EnhanceInfoWindow component = UnityEngine.Object.Instantiate<GameObject> (this._enhanceInfoWindowPrefab).GetComponent<EnhanceInfoWindow> ();
						// Example: from level 4 with a count of 1, the target level is 5. The code
						// is taken from the level-5 master, and getEnhanceMasters holds only that
						// entry.
						int afterEnhanceLevel = this._currentEnhanceLevel + this._enhanceCount;
						int afterEnhanceCode = this._enhancementMasterList.FirstOrDefault ((EnhancementMasterVO vo) => vo.level == afterEnhanceLevel).code;
						// Grades before and after are read now, so the completion callback can
						// compare them once the animation ends.
						int afterEnhanceGrade = App.core.enhancemetnGradeMasterDic [afterEnhanceLevel].grade;
						int currentEnhanceGrade = App.core.enhancemetnGradeMasterDic [this._currentEnhanceLevel].grade;
						List<EnhancementMasterVO> getEnhanceMasters = (from vo in this._enhancementMasterList
						where this._currentEnhanceLevel < vo.level && vo.level <= afterEnhanceLevel
						select vo).ToList<EnhancementMasterVO> ();
						// Nothing changes until the info window confirms. Its callback sends the
						// update, and the animation starts only in the update's callback, which
						// receives the new unit.
						component.Initialize (this._unitVO, this._currentEnhanceLevel, this._enhanceCount + this._currentEnhanceLevel, delegate {
								App.proxy.enhancementProxy.Update (this._unitVO, afterEnhanceCode, getEnhanceMasters, delegate(UnitVO newUnitVO) {
										this._mitamaSE.PlaySE();
										this._enhanceAnimation = UnityEngine.Object.Instantiate<GameObject> (this._enhanceAnimationPrefab).GetComponent<EnhancementAnimation> ();
										this._enhanceAnimation.transform.SetParent (this.transform, false);
										// Raycasts are blocked by the modal canvas while the
										// animation plays and released again in its completion
										// callback.
										CanvasModal.Instance.raycast = true;
										// The animation moves from the material icons to the
										// enhance button and calls back after its ring effect
										// stops.
										this._enhanceAnimation.Initialize (this._materialIconList, this._enhanceButton.GetRectTransform (), delegate {
												CanvasModal.Instance.raycast = false;
												UnityEngine.Object.DestroyImmediate (this._enhanceAnimation.gameObject);
												// 御霊の階級チェック
												if (afterEnhanceGrade != currentEnhanceGrade)
												{
														// When the grade changes, the voice is loaded and
														// played first. The result window opens from the
														// voice callback.
														VoiceMasterVO.LoadVoice(8, afterEnhanceGrade, 0, delegate (VoiceMasterVO voice)
																																		{
																																				SoundManager.Instance.PlayVoice(voice.voice_path, -1f);
																																				OpenEnhanceMentWindow(newUnitVO);
																																		}, true);
												}
												else
												{
														OpenEnhanceMentWindow(newUnitVO);
												}
										});
								});
						});
						// The confirm window opens right away; the nested callbacks above run
						// later.
						WindowManager.OpenWithModal (component, true);
				}
				
				private void OpenEnhanceMentWindow(UnitVO newUnitVO)
				{
						// The result window gets the old unit before Initialize replaces _unitVO,
						// so its before values show the unit as it was prior to enhancement.
						EnhanceResultWindow component2 = UnityEngine.Object.Instantiate<GameObject> (this._enhanceResultWindowPrefab).GetComponent<EnhanceResultWindow> ();
						component2.Initialize (this._unitVO, newUnitVO);
						// The caller is told about the new unit before this screen re-initializes
						// with it.
						this._onClikEnhancementButton (newUnitVO);
						// Re-running Initialize refreshes the materials and level numbers for the
						// next level, or sets the max flag when no level is left.
						Initialize (newUnitVO, this._warpToMap, this._onClikEnhancementButton);
						if (enhancementLevelIsMax) {
								// At the maximum the screen is left and a notice is opened. The
								// result window still opens after it.
								ScreenManager.Return ();
								ConfirmWindow confirmWindow = ConfirmWindow.Build ("確認", "御霊強化レベルが上限を達しました", null);
								WindowManager.OpenWithModal (confirmWindow, true);
						}
						WindowManager.OpenWithModal (component2, true);
				}

				private void DisposeSubscriptions ()
				{
						// Nulling the field makes repeated calls do nothing.
						if (this._charChipLoadSubscription != null) {
								this._charChipLoadSubscription.Dispose ();
								this._charChipLoadSubscription = null;
						}
				}

				private void SetEnhancementLevel ()
				{
						// Both grades come from the grade master, keyed by level. The next grade
						// uses the current level plus the count.
						int nowGrade = App.core.enhancemetnGradeMasterDic [this._currentEnhanceLevel].grade;
						int nextGrade = App.core.enhancemetnGradeMasterDic [this._currentEnhanceLevel + this._enhanceCount].grade;
						this._nowEnhancementLevelImage.texture = SceneLoader.Instance.uiAssets.iconSoul [nowGrade];
						this._nextEnhancementLevelImage.texture = SceneLoader.Instance.uiAssets.iconSoul [nextGrade];
						// The first grade-master entry found with the same grade gives that
						// grade's base level. The shown number is the position within the grade.
						int level = (from vo in App.core.enhancemetnGradeMasterDic
						where vo.Value.grade == nowGrade
						select vo).FirstOrDefault().Value.level;
						int nextLevel = (from vo in App.core.enhancemetnGradeMasterDic
						where vo.Value.grade == nextGrade
						select vo).FirstOrDefault().Value.level;
						// Example: if the first entry found for the current grade is level 5 and
						// the current level is 7, the text shows 7 + 1 - 5 = 3.
						this._nowEnhancementLevelText.text = (this._currentEnhanceLevel + 1 - level).ToString ();
						this._nextEnhancementLevelText.text = (this._currentEnhanceLevel + this._enhanceCount + 1 - nextLevel).ToString ();
				}

				protected override void Dispose ()
				{
						// Destroying the GameObject also runs OnDestroy, which hides the key ring
						// modal again.
						UnityEngine.Object.Destroy (base.gameObject);
				}
		}
}
