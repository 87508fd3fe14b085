/*
 * Shows one room in the matching list and counts its time down on the device. SetData starts from
 * left_sec minus the seconds since receiveDate. Update subtracts each frame's delta and clamps at
 * 0, and the subscription made in Initialize writes every change to _restTimeText. The dissolved
 * and full markers share one filter object, so the setter that runs last decides whether it shows,
 * and OnClick does nothing while it is shown.
 */
using System;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Scenes.Matching {
	public class RoomListItem : MonoBehaviour {
		[SerializeField]
		private RequirePlayerLamps	_playerLamp;
		[SerializeField]
		private RawImage		_difficulutyImage;
		[SerializeField]
		private EnemyUnitIcon		_enemyUnitIcon;
		[SerializeField]
		private Text			_enemyUnitName;
		[SerializeField]
		private Text			_restTimeText;
		[SerializeField]
		private Text			_ownerNameText;
		[SerializeField]
		private GameObject		_unableFilterGO;
		[SerializeField]
		private Text			_unableText;

		[SerializeField]
		private GameObject		_needSkillGO;
		[SerializeField]
		private RawImage		_barrierIcon;

		private MatchingVO		_matchingVO;
		private ReactiveProperty<float>	_leftTime = new ReactiveProperty<float>(0);
		private Action<MatchingVO>	_onClick;

		public MatchingVO matchingVO { get { return this._matchingVO; } }

		public void Initialize(MatchingVO matchingVO, Action<MatchingVO> onClick)
		{
			this.SetData(matchingVO);
			this._onClick = onClick;

			this._leftTime.Select(a => "残り時間 " + Utils.ConvertSecToTimeString(a, false, true)).SubscribeToText(this._restTimeText);
		}

		void Update() {
			this._leftTime.Value -= Time.deltaTime;
			if (this._leftTime.Value <= 0) {
				this._leftTime.Value = 0;
			}
		}

		public void SetDissolutionActive(bool active) {
			// Passing false also hides a full marker, because both markers use _unableFilterGO.
			this._unableFilterGO.SetActive(active);
			if (active) {
				this._difficulutyImage.color = new Color(0.5f,0.5f,0.5f);
				this._unableText.text = "解散済み";
				// A dissolved room shows 0 time left, and Update keeps it at 0.
				this._leftTime.Value = 0;
			} else {
				this._difficulutyImage.color = Color.white;
			}
		}

		public void SetFullMemverActive(bool active) {
			this._unableFilterGO.SetActive(active);
			if (active) {
				this._difficulutyImage.color = new Color(0.5f, 0.5f, 0.5f);
				this._unableText.text = "満員";
			} else {
				this._difficulutyImage.color = Color.white;
			}
		}

		public void SetData(MatchingVO matchingVO)
		{
			this._matchingVO = matchingVO;
			EnemyPopVO enemyPopVO = this._matchingVO.enemyPopVO;
			// With left_sec 300 and data received 20 s ago, 280 s remain.
			this._leftTime.Value = matchingVO.left_sec - (float)(DateTime.Now - matchingVO.receiveDate).TotalSeconds;

			this._playerLamp.InstantiatePlayerLamps(matchingVO);
			this._difficulutyImage.texture = SceneLoader.Instance.uiAssets._raidDifficultyIcons[matchingVO.difficulty];
			this._enemyUnitIcon.Initialize(enemyPopVO.enemyUnitMaster);
			this._enemyUnitName.text = enemyPopVO.enemyUnitMaster.name;
			this._ownerNameText.text = this._matchingVO.owner_name;

			// Kinds 10, 11, 12, 20 and 21 map to attribute icons; any other kind gets no icon, and
			// the skill notice is hidden.
			var barrierIcon = this.GetBarrierKindTexture(enemyPopVO.enemyUnitMaster.attribute_barrier_kind);
			if (barrierIcon)
			{
				this._needSkillGO.SetActive(true);
				this._barrierIcon.texture = barrierIcon;
			}
			else
			{
				this._needSkillGO.SetActive(false);
			}
		}

		private Texture GetBarrierKindTexture(int barrierKind)
		{
			var ui = SceneLoader.Instance.uiAssets;

			switch (barrierKind)
			{
				case 10:
					return ui.iconAttrFire;
				case 11:
					return ui.iconAttrWater;
				case 12:
					return ui.iconAttrWind;
				case 20:
					return ui.iconAttrLight;
				case 21:
					return ui.iconAttrDark;
				default:
					return null;
			}
		}

		public void OnClick() {
			// Clicks before Initialize has set a callback are also ignored.
			if ( this._onClick != null && !this._unableFilterGO.activeSelf) {
				this._onClick(this._matchingVO);
			}
		}
	}
}
