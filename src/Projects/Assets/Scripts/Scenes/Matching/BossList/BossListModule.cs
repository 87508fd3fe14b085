/*
 * Drives the boss-selection screen. Initialize builds one BossListItem per EnemyPopVO and selects
 * the first; each later item click runs UpdateEnemyPopVO to refresh the name, tribe, AP cost,
 * barrier icon and five difficulty buttons. A difficulty button is sealed when the boss has no
 * enemy group for that tier, and locked when the player's rank is below the tier's requirement.
 * _selectDifficulty and the highlight frame track the chosen tier. The boss artwork is rebuilt as
 * UI images from a sprite hierarchy loaded from an asset bundle, then recentred and faded in by a
 * coroutine.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching {
	public class BossListModule : MonoBehaviour{
		/// <summary>
		/// Spawned list items, in the same order as _enemyPopVOList; used to clear every cursor
		/// before marking the clicked one.
		/// </summary>
		private List<BossListItem> _createdBossListItem = new List<BossListItem>();
		private List<EnemyPopVO> _enemyPopVOList;
		/// <summary>
		/// Boss shown in the detail panel; null until the first UpdateEnemyPopVO, and read by the
		/// decide, description and rank-hint handlers.
		/// </summary>
		private EnemyPopVO _currentEnemyPopVO;
		[SerializeField] private Text _tribeText = default(Text);
		[SerializeField] private Text _bossNameText = default(Text);
		[SerializeField] private GameObject _bossListItemPrefab = default(GameObject);
		[SerializeField] private Transform _bossListParent = default(Transform);
		[SerializeField] private CutInOut _cutInOut = default(CutInOut);
		[SerializeField] private GameObject _enemyPartsPrefab = default(GameObject);
		[SerializeField] private Transform _enemyChipParent = default(Transform);
		[SerializeField] private RawImage _bossListBg = default(RawImage);
		[SerializeField] private GameObject _raidBossDescriptionWindowPrefab = default(GameObject);
		[SerializeField] private Text _requireAPText = default(Text);
		[SerializeField] private EnemyUnitAssignment _enemyUnitAssignment = default(EnemyUnitAssignment);
		[SerializeField] private Image _easyButtonImage = default(Image);
		[SerializeField] private Button _easyButton = default(Button);
		[SerializeField] private Text _easyButtonText = default(Text);
		[SerializeField] private Image _normalButtonImage = default(Image);
		[SerializeField] private Button _normalButton = default(Button);
		[SerializeField] private Text _normalButtonText = default(Text);
		[SerializeField] private Image _hardButtonImage = default(Image);
		[SerializeField] private Button _hardButton = default(Button);
		[SerializeField] private Text _hardButtonText = default(Text);
		[SerializeField] private Image _veryHardButtonImage = default(Image);
		[SerializeField] private Button _veryHardButton = default(Button);
		[SerializeField] private Text _veryHardButtonText = default(Text);
		[SerializeField] private Image _superHardButtonImage = default(Image);
		[SerializeField] private Button _superHardButton = default(Button);
		[SerializeField] private Text _superHardButtonText = default(Text);
		[SerializeField] private RawImage _barrierIcon = default(RawImage);
		[SerializeField] private GameObject _needSkillGO = default(GameObject);
		[SerializeField] private GameObject _frameGO = default(GameObject);
		[SerializeField] private Button _decideButton = default(Button);

		/// <summary>
		/// Receives the chosen boss and the 1–5 tier number from OnClickDecideButton.
		/// </summary>
		private Action<EnemyPopVO, int> _onClickdifficultyCallBack;

		/// <summary>
		/// Tier passed to the callback, 1 easy through 5 super hard as numbered in UpdateEnemyPopVO
		/// and OnClickDifficultySubButton; 0 means no tier is picked.
		/// </summary>
		private int _selectDifficulty;
		[SerializeField] private Sprite _sealedIconSprite = default(Sprite);
		[SerializeField] private GameObject _eventDescription = default(GameObject);


		/// <summary>
		/// Captured in Awake. Event mode moves the first three buttons to the serialized event
		/// positions, and the normal layout puts them back here.
		/// </summary>
		private Vector2 _easyButtonNeutralPos;
		private Vector2 _normalButtonNeutralPos;
		private Vector2 _hardButtonNeutralPos;
		[SerializeField]
		private Vector2 _easyButtonEventPos;
		[SerializeField]
		private Vector2 _normalButtonEventPos;
		[SerializeField]
		private Vector2 _hardButtonEventPos;

		private bool _isEvent = false;
		/// <summary>
		/// Prefab sprites cached in Awake, so a button sealed for one boss gets its normal look
		/// back for the next.
		/// </summary>
		private Sprite _easyButtonDefaultSprite;
		private Sprite _normalButtonDefaultSprite;
		private Sprite _hardButtonDefaultSprite;
		private Sprite _veryHardButtonDefaultSprite;
		private Sprite _superHardButtonDefaultSprite;

		/// <summary>
		/// Must run before any UpdateEnemyPopVO, which overwrites the positions and sprites cached
		/// here.
		/// </summary>
		private void Awake(){
			_easyButtonNeutralPos = _easyButton.GetRectTransform().anchoredPosition;
			_normalButtonNeutralPos = _normalButton.GetRectTransform().anchoredPosition;
			_hardButtonNeutralPos = _hardButton.GetRectTransform().anchoredPosition;
			_easyButtonDefaultSprite = _easyButtonImage.sprite;
			_normalButtonDefaultSprite = _normalButtonImage.sprite;
			_hardButtonDefaultSprite = _hardButtonImage.sprite;
			_veryHardButtonDefaultSprite = _veryHardButtonImage.sprite;
			_superHardButtonDefaultSprite = _superHardButtonImage.sprite;


		}

		/// <summary>
		/// isEvent is stored before the first boss is shown because UpdateEnemyPopVO reads it to
		/// choose the three-button event layout or the five-button one.
		/// </summary>
		public void Initialize(List<EnemyPopVO> enemyPopVOList, Action<EnemyPopVO, int> onClickdifficultyCallBack, bool isEvent = false){
			_isEvent = isEvent;


			_enemyPopVOList = enemyPopVOList;
			_onClickdifficultyCallBack = onClickdifficultyCallBack;

			CreateBossList();
			// The first boss waits 0.25 s before loading its artwork, longer than the 0.05 s
			// default used for clicks. An empty list leaves the detail panel unfilled.
			if(_enemyPopVOList.Count > 0){
				UpdateEnemyPopVO(_enemyPopVOList[0], 0.25f);
			}
			(_bossListParent as RectTransform).anchoredPosition = new Vector2(0, (_bossListParent as RectTransform).anchoredPosition.y);
		}

		/// <summary>
		/// Scrolls the background texture sideways: uvRect.x grows by 0.1 per second of game time,
		/// e.g. 0.5 after five seconds at any frame rate.
		/// </summary>
		private void Update() {
			var uvRect = _bossListBg.uvRect;
			_bossListBg.uvRect = new Rect(uvRect.x+Time.deltaTime*0.1f, uvRect.y, uvRect.width, uvRect.height);
		}

		private void UpdateEnemyPopVO(EnemyPopVO enemyPopVO, float offset = 0.05f){
			// Clicking the boss already shown does nothing, so its artwork is not reloaded. The
			// match is by code, not by reference.
			if(_currentEnemyPopVO != null && enemyPopVO.code == _currentEnemyPopVO.code){ return;}
			if (_isEvent) {
				_easyButton.GetRectTransform ().anchoredPosition = _easyButtonEventPos;
				_normalButton.GetRectTransform ().anchoredPosition = _normalButtonEventPos;
				_hardButton.GetRectTransform ().anchoredPosition = _hardButtonEventPos;
				_veryHardButton.gameObject.SetActive (false);
				_superHardButton.gameObject.SetActive (false);
				_eventDescription.SetActive (true);
			} else {
				_easyButton.GetRectTransform ().anchoredPosition = _easyButtonNeutralPos;
				_normalButton.GetRectTransform ().anchoredPosition = _normalButtonNeutralPos;
				_hardButton.GetRectTransform ().anchoredPosition = _hardButtonNeutralPos;
				_veryHardButton.gameObject.SetActive (true);
				_superHardButton.gameObject.SetActive (true);
				_eventDescription.SetActive (false);
			}



			_currentEnemyPopVO = enemyPopVO;
			_bossNameText.text = enemyPopVO.enemyUnitMaster.name;
			_tribeText.text = "種族：" + GameInfoVO.TRIBE_KIND_LABEL[enemyPopVO.enemyUnitMaster.tribe_kind];
			_requireAPText.text = enemyPopVO.required_ap.ToString();
			_enemyUnitAssignment.SetData(enemyPopVO.enemyUnitMaster);

			var barrierKindTexture = GetBarrierKindTexture(_currentEnemyPopVO.enemyUnitMaster.attribute_barrier_kind);
			if(barrierKindTexture){
				_needSkillGO.SetActive(true);
				_barrierIcon.texture = barrierKindTexture;
			}
			else{
				_needSkillGO.SetActive(false);
			}

			// Only one artwork coroutine runs at a time. Stopping the previous one during its wait
			// means its load never begins.
			if(_waitIEnumerator != null){
				StopCoroutine(_waitIEnumerator);
				_waitIEnumerator = null;
			}
			_waitIEnumerator = SetEnemyChip(enemyPopVO.enemyUnitMaster, offset);
			StartCoroutine(_waitIEnumerator);
			// The default tier is the first one, counting from easy upward, whose button is both
			// enabled and interactable. A group code of 0 marks a tier the boss lacks: the button
			// is greyed, sealed and disabled. For example, with easy_enemy_group_code 0 and a
			// normal group set, the default becomes 2.
			_selectDifficulty = 0;

			//EASY
			_easyButtonImage.color = enemyPopVO.easy_enemy_group_code > 0 ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
            if (enemyPopVO.easy_enemy_group_code == 0) {
                _easyButton.enabled = false;
                _easyButtonImage.sprite = _sealedIconSprite;
            }
            else {
                _easyButton.enabled = true;
                _easyButtonImage.sprite = _easyButtonDefaultSprite;
            }
			if(_selectDifficulty == 0 && _easyButton.enabled && _easyButton.interactable){_selectDifficulty = 1;}

			//NORMAL
			_normalButtonImage.color = enemyPopVO.normal_enemy_group_code> 0 ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
            if (enemyPopVO.normal_enemy_group_code == 0)
            {
                _normalButton.enabled = false;
                _normalButtonImage.sprite = _sealedIconSprite;
            }
            else
            {
                _normalButton.enabled = true;
                _normalButtonImage.sprite = _normalButtonDefaultSprite;
            }
            if (_selectDifficulty == 0 && _normalButton.enabled && _normalButton.interactable){_selectDifficulty = 2;}

			//HARD
			_hardButtonImage.color = enemyPopVO.hard_enemy_group_code > 0 ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
            if (enemyPopVO.hard_enemy_group_code == 0)
            {
                _hardButton.enabled = false;
                _hardButtonImage.sprite = _sealedIconSprite;
            }
            else
            {
                _hardButton.enabled = true;
                _hardButtonImage.sprite = _hardButtonDefaultSprite;
            }
			if(_selectDifficulty == 0 && _hardButton.enabled && _hardButton.interactable){_selectDifficulty = 3;}

			//VERY_HARD
			_veryHardButtonImage.color = enemyPopVO.very_hard_enemy_group_code > 0 ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
			if (enemyPopVO.very_hard_enemy_group_code == 0)
			{
				_veryHardButton.enabled = false;
				_veryHardButtonImage.sprite = _sealedIconSprite;
			}
			else
			{
				_veryHardButton.enabled = true;
				_veryHardButtonImage.sprite = _veryHardButtonDefaultSprite;
			}
			if(_selectDifficulty == 0 && _veryHardButton.enabled && _veryHardButton.interactable){_selectDifficulty = 4;}

			//SUPER_HARD
			_superHardButtonImage.color = enemyPopVO.super_hard_enemy_group_code > 0 ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
			if (enemyPopVO.super_hard_enemy_group_code == 0)
			{
				_superHardButton.enabled = false;
				_superHardButtonImage.sprite = _sealedIconSprite;
			}
			else
			{
				_superHardButton.enabled = true;
				_superHardButtonImage.sprite = _superHardButtonDefaultSprite;
			}
			if(_selectDifficulty == 0 && _superHardButton.enabled && _superHardButton.interactable){_selectDifficulty = 5;}

			// The frame and decide button start visible and usable. Only an easy tier above the
			// player's rank hides the frame and disables deciding; other tiers lock just their own
			// button.
			_frameGO.SetActive(true);
			_decideButton.interactable = true;

			//EASY
			if(_currentEnemyPopVO.easy_required_rank > App.core.playerVO.rank){
				_easyButtonText.text = "RANK\n" + _currentEnemyPopVO.easy_required_rank.ToString() + "で解放";
				_easyButton.interactable = false;
				_easyButtonText.transform.parent.gameObject.SetActive(true);
				_frameGO.SetActive(false);
				_decideButton.interactable = false;
			}
			else{
				_easyButton.interactable = true;
				_easyButtonText.transform.parent.gameObject.SetActive(false);
			}

			//NORMAL
			if(_currentEnemyPopVO.normal_required_rank > App.core.playerVO.rank){
				_normalButtonText.text = "RANK\n" + _currentEnemyPopVO.normal_required_rank.ToString() + "で解放";
				_normalButton.interactable = false;
				_normalButtonText.transform.parent.gameObject.SetActive(true);
			}
			else{
				_normalButton.interactable = true;
				_normalButtonText.transform.parent.gameObject.SetActive(false);
			}

			//HARD
			if(_currentEnemyPopVO.hard_required_rank > App.core.playerVO.rank){
				_hardButtonText.text = "RANK\n" + _currentEnemyPopVO.hard_required_rank.ToString() + "で解放";
				_hardButton.interactable = false;
				_hardButtonText.transform.parent.gameObject.SetActive(true);
			}
			else{
				_hardButton.interactable = true;
				_hardButtonText.transform.parent.gameObject.SetActive(false);
			}

			//VERY_HARD
			if(_currentEnemyPopVO.very_hard_required_rank > App.core.playerVO.rank){
				_veryHardButtonText.text = "RANK\n" + _currentEnemyPopVO.very_hard_required_rank.ToString() + "で解放";
				_veryHardButton.interactable = false;
				_veryHardButtonText.transform.parent.gameObject.SetActive(true);
			}
			else{
				_veryHardButton.interactable = true;
				_veryHardButtonText.transform.parent.gameObject.SetActive(false);
			}

			//SUPER_HARD
			if(_currentEnemyPopVO.super_hard_required_rank > App.core.playerVO.rank){
				_superHardButtonText.text = "RANK\n" + _currentEnemyPopVO.super_hard_required_rank.ToString() + "で解放";
				_superHardButton.interactable = false;
				_superHardButtonText.transform.parent.gameObject.SetActive(true);
			}
			else{
				_superHardButton.interactable = true;
				_superHardButtonText.transform.parent.gameObject.SetActive(false);
			}

			// The highlight frame starts on the easy button, whatever default tier was picked
			// above.
			_frameGO.transform.position = _easyButton.transform.position;
		}



		/// <summary>
		/// Builds the list from scratch; only the first item gets the cursor, matching Initialize
		/// selecting index 0.
		/// </summary>
		private void CreateBossList(){
			ClearBossList();
			bool isSelected = true;
			foreach(EnemyPopVO enemyPopVO in _enemyPopVOList){
				BossListItem bossListItem = GameObject.Instantiate(_bossListItemPrefab).GetComponent<BossListItem>();
				bossListItem.SetData(enemyPopVO, OnClickBossListItem);
				bossListItem.SelectedCursorActive(isSelected);
				bossListItem.transform.SetParent(_bossListParent, false);
				_createdBossListItem.Add(bossListItem);
				isSelected = false;
			}
		}

		/// <summary>
		/// Refreshes the detail panel first, then moves the cursor so only the clicked item shows
		/// it.
		/// </summary>
		private void OnClickBossListItem(BossListItem clickedBossListItem){
			UpdateEnemyPopVO(clickedBossListItem.enemyPopVO);
			foreach(BossListItem bossListItem in _createdBossListItem){
				bossListItem.SelectedCursorActive(false);
			}
			clickedBossListItem.SelectedCursorActive(true);
		}

		/// <summary>
		/// Destroy takes effect at the end of the frame, so the old children remain under the
		/// parent until then.
		/// </summary>
		private void ClearBossList(){
			_createdBossListItem.Clear();
			foreach(Transform bossListItem in _bossListParent){
				Destroy(bossListItem.gameObject);
			}
		}
		/// <summary>
		/// Load subscription for the current artwork, disposed by ClearEnemyChip before a new
		/// boss's artwork is built.
		/// </summary>
		private IDisposable _loadChipSub;
		/// <summary>
		/// Handle to the running SetEnemyChip coroutine so UpdateEnemyPopVO can stop it.
		/// </summary>
		private IEnumerator _waitIEnumerator;
		/// <summary>
		/// Clears the old parts and snaps the cut-in panel to x -400. It waits offset seconds,
		/// which also lets the deferred Destroy calls finish, then loads chip_path and rebuilds
		/// each part as a UI image.
		/// </summary>
		private IEnumerator SetEnemyChip(EnemyUnitMasterVO enemyUnitMasterVO, float offset = 0.05f){
			ClearEnemyChip();
			_cutInOut.FadeOutNoTime(new Vector2(-400, (_cutInOut.transform as RectTransform).anchoredPosition.y));
			yield return new WaitForSeconds(offset);

			_loadChipSub = SceneLoader.Instance.LoadAssetBundleAsync(enemyUnitMasterVO.chip_path, (UnityEngine.Object asset)=>{
				Transform baseSprite = (asset as GameObject).transform;
				// チップベースの画像をボストランスフォームの直下に來るように再度コピー
				GameObject spr = baseSprite.FindDeep("Base");
				var spriteRenderers = spr.transform.GetComponentsInChildren<SpriteRenderer>();
				// Creating the images in sortingOrder makes parts drawn later become later
				// siblings, so they render on top in the UI as well.
				var spriteRendererOrderBy = spriteRenderers.OrderBy(sr => sr.sortingOrder);

				foreach(SpriteRenderer sr in spriteRendererOrderBy){
					// Parts with no sprite, and the one named Shadow, are not copied.
					if(sr.sprite == null || sr.name == "Shadow"){ continue;}
					Rect rect = sr.sprite.rect;

					RectTransform rt = GameObject.Instantiate(_enemyPartsPrefab).transform as RectTransform;
					rt.SetParent(_enemyChipParent, false);
					rt.localRotation = sr.transform.localRotation;

					rt.GetComponent<Image>().sprite = sr.sprite;
					// Size is the sprite's pixel rect, and pivot is normalised to 0–1. For
					// example, a 200×100 sprite with pixel pivot (100, 20) gets pivot (0.5, 0.2),
					// so the image sits and turns around the same point.
					rt.sizeDelta	= new Vector2(sr.sprite.rect.width, sr.sprite.rect.height);
					rt.pivot 		= new Vector2(sr.sprite.pivot.x/sr.sprite.rect.width, sr.sprite.pivot.y/sr.sprite.rect.height);
					// Local positions are scaled by 100 into anchored UI units. A part nested one
					// level below Base also gets its parent's scaled x and y added.
					rt.anchoredPosition = sr.transform.localPosition*100f;

                    if (sr.transform.parent.gameObject.name != "Base")
                    {
                        Transform t = sr.transform.parent;

                        rt.anchoredPosition += 100f * new Vector2(t.transform.localPosition.x, t.transform.localPosition.y);
                    }

				}
				// Recentres the new parts, then slides the cut-in panel to x -100 over 0.25 s.
				CheckAndFixEnemyChipPos();
				_cutInOut.StartFadeIn(0.25f, new Vector2(-100, (_cutInOut.transform as RectTransform).anchoredPosition.y));
			});
		}

		/// <summary>
		/// Recentres the artwork from each part's anchored position, size and pivot. It computes
		/// right and top edges, and in the lists named lefts and downs the bottom and left edges (y
		/// and x respectively). Each shift is the midpoint of the overall bounds: parts spanning x
		/// -50 to 150 move left by 50, to span -100 to 100. Max and Min need at least one part
		/// under the parent.
		/// </summary>
		private void CheckAndFixEnemyChipPos(){
			List<float> rightsAnchredPositionXList = new List<float>();
			List<float> upsAnchredPositionXList = new List<float>();
			List<float> leftsAnchredPositionXList = new List<float>();
			List<float> downsAnchredPositionXList = new List<float>();
			
			foreach(Transform parts in _enemyChipParent.transform){
				RectTransform rt = parts as RectTransform;
				rightsAnchredPositionXList.Add(rt.anchoredPosition.x + rt.sizeDelta.x*(1-rt.pivot.x));
				upsAnchredPositionXList.Add(rt.anchoredPosition.y + rt.sizeDelta.y*(1-rt.pivot.y));
				leftsAnchredPositionXList.Add(rt.anchoredPosition.y - rt.sizeDelta.y*(rt.pivot.y));
				downsAnchredPositionXList.Add(rt.anchoredPosition.x - rt.sizeDelta.x*(rt.pivot.x));
			}
			float hosei_x = (rightsAnchredPositionXList.Max(a=>a) + downsAnchredPositionXList.Min(a=>a))*0.5f;
			float hosei_y = (upsAnchredPositionXList.Max(a=>a) + leftsAnchredPositionXList.Min (a => a))*0.5f;

			foreach(Transform parts in _enemyChipParent.transform){
				RectTransform rt = parts as RectTransform;
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x - hosei_x, rt.anchoredPosition.y - hosei_y);
			}
		}

		/// <summary>
		/// Disposes any pending load subscription and destroys the current parts; called at the
		/// start of each artwork rebuild.
		/// </summary>
		private void ClearEnemyChip(){
			if(_loadChipSub != null){
				_loadChipSub.Dispose();
				_loadChipSub = null;
			}
			foreach(Transform chipParts in _enemyChipParent){
				Destroy(chipParts.gameObject);
			}
		}

		/// <summary>
		/// Stores the tier as given and moves the highlight frame onto that tier's button. A value
		/// matching no case still changes _selectDifficulty but leaves the frame where it was.
		/// </summary>
		public void OnClickDifficultyButton(int difficulty){
			_selectDifficulty = difficulty;
			switch((EnemyPopVO.Difficulty)difficulty){
				case EnemyPopVO.Difficulty.EASY:
				{
					_frameGO.transform.position = _easyButton.transform.position;
					break;
				}
				case EnemyPopVO.Difficulty.NORMAL:
				{
					_frameGO.transform.position = _normalButton.transform.position;
					break;
				}
				case EnemyPopVO.Difficulty.DIFFICULT:
				{
					_frameGO.transform.position = _hardButton.transform.position;
					break;
				}
				case EnemyPopVO.Difficulty.SUPER_DIFFICULT:
				{
					_frameGO.transform.position = _superHardButton.transform.position;
					break;
				}
				case EnemyPopVO.Difficulty.VERY_DIFFICULT:
				{
					_frameGO.transform.position = _veryHardButton.transform.position;
					break;
				}
			}
		}
		/// <summary>
		/// Checks run in order and stop at the first failure. An unplayable kind 1 boss shows one
		/// notice, and an AP cost above the player's AP shows another. Only when both pass does the
		/// callback receive the boss and the selected tier.
		/// </summary>
		public void OnClickDecideButton(){
			if(_currentEnemyPopVO.playable == false && _currentEnemyPopVO.kind == 1){
				ConfirmWindow window = ConfirmWindow.Build("確認","本日はこれ以上挑戦できません", null);
				WindowManager.OpenWithModal(window);
				return;
			}
			if(_currentEnemyPopVO.required_ap > App.core.playerVO.ap){
				// こちらはフロアの開放条件のため行動力が足りないときのウィンドウを表示
			    ConfirmWindow window = ConfirmWindow.Build("確認","募集に必要な行動力が足りません", null);
			    WindowManager.OpenWithModal(window);
				return;
			}
			_onClickdifficultyCallBack(_currentEnemyPopVO, _selectDifficulty);
		}

		/// <summary>
		/// Maps the boss's barrier kind to an attribute icon. Any other code gives null, which
		/// UpdateEnemyPopVO reads as no required skill and hides the indicator.
		/// </summary>
		private Texture GetBarrierKindTexture(int barrierKind){
			UITextureAssets assets = SceneLoader.Instance.uiAssets;
			switch(barrierKind){
				case 10: return assets.iconAttrFire;
				case 11: return assets.iconAttrWater;
				case 12: return assets.iconAttrWind;
				case 20: return assets.iconAttrLight;
				case 21: return assets.iconAttrDark;
				default: return null;
			}
		}

		/// <summary>
		/// Opens a modal window filled with the current boss's description.
		/// </summary>
		public void OnClickDescriptionButton(){
			RaidBossDescriptionWindow window = GameObject.Instantiate(_raidBossDescriptionWindowPrefab).GetComponent<RaidBossDescriptionWindow>();
			window.Initialize(_currentEnemyPopVO.description);
		    WindowManager.OpenWithModal(window);
		}

		/// <summary>
		/// Explains the rank needed for tier 1–5 of the current boss; any other number shows rank
		/// 0.
		/// </summary>
		public void OnClickDifficultySubButton(int difficulty){
			int requiredRank = 0;
			switch(difficulty){
				case 1:requiredRank = _currentEnemyPopVO.easy_required_rank;break;
				case 2:requiredRank = _currentEnemyPopVO.normal_required_rank;break;
				case 3:requiredRank = _currentEnemyPopVO.hard_required_rank;break;
				case 4:requiredRank = _currentEnemyPopVO.very_hard_required_rank;break;
				case 5:requiredRank = _currentEnemyPopVO.super_hard_required_rank;break;
			}
			ConfirmWindow window = ConfirmWindow.Build("確認","\nこの難度はRANK"+requiredRank.ToString()+"到達で解放されます。", null);
			WindowManager.OpenWithModal(window);
		}
	}
}
