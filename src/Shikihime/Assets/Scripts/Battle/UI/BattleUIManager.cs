/*
 * Coordinates the battle screen's UI parts. Initialize, called after the units exist, sets up the
 * background, skill info, panels, party info, timer and boss gauge, and starts the optional parts.
 * Update then waits until every own unit has its info before building the face icons, and each
 * frame refreshes the boss gauge and the in/out buttons. The other methods pass battle events such
 * as actions, target masks, stamps, drops and enemy counts to the matching component. Clear stops
 * Update and disposes the parts.
 */
using Jalriren.Battle.BattleInfo;
using Jalriren.Battle.Unit;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.UI.Com;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;
using Scenes.Matching;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.Battle.UI
{
	/// <summary>
	/// バトル画面のUIをまとめて初期化・更新する
	/// </summary>
	public class BattleUIManager : MonoBehaviour
	{
		public TargetManager targetManager;
		public PanelManager panelManager;
		public SkillInfo skillInfo;
		public FaceIconAsset faceIcons;
		public BattleTimer battleTimer;
		public GameObject canvasGO;
		public GameObject lostEffectPrefab;
		public GameObject timeupEffectPrefab;

		[SerializeField] private BattleUnitManager _unitManager;
		[SerializeField] private BackgroundField _backgroundField;
		[SerializeField] private FaceManager _faceManager;
		[SerializeField] private PartyInfoManager _partyInfoManager;
		[SerializeField] private OtherPartyHpMpManager _otherPartyHpMpManager;
		[SerializeField] private RewardManager _rewardManager;
		[SerializeField] private BossHPGauge _bossHPGauge;
		[SerializeField] private BattleSkillWord _skillWord;
		[SerializeField] private BattleStartEffect _battleStartEffect;
		[SerializeField] private SetAI _setAI;
		[SerializeField] private SurrenderButton _surrenderButton;
		[SerializeField] private BattleInOut _battleInOut;
		[SerializeField] private StampModule _stampModule;
		[SerializeField] private SEContainer _skillSelectSE;
		[SerializeField] private GameObject[] _tabMenus;

		/// <summary>
		/// Gates Update; it is set at the end of Initialize and cleared by Clear.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Reset by Initialize, so the face icons are built once per battle.
		/// </summary>
		private bool _facesInitialized;

		/// <summary>自分のパーティが出陣中か</summary>
		public bool inBattle
		{
			get { return App.core.currentBattleVO != null && BattlePartyVO.BattleIn(); }
		}

		/// <summary>自分のパーティが全滅しているか</summary>
		public bool isDestruction
		{
			get
			{
				// With no current battle there is no party, so the result is false.
				BattlePartyVO myParty = App.core.currentBattleVO == null ? null : BattlePartyVO.FindMyParty();
				return myParty != null && myParty.IsDestruction();
			}
		}

		/// <summary>
		/// ユニット生成後に呼ぶ
		/// </summary>
		public void Initialize(string a_battleFieldName)
		{
			BattleVO battleVO = App.core.currentBattleVO;
			_backgroundField.Init(a_battleFieldName);
			skillInfo.Init(faceIcons);
			panelManager.Init(_unitManager.ownBattleUnitList, this);
			_partyInfoManager.Initialize(battleVO.battle_partyVOs);
			battleTimer.StartTimer(battleVO.limit_time);
			SyncBoss();
			if (_setAI != null) _setAI.Init();
			if (_surrenderButton != null) _surrenderButton.Init();
			// Optional parts are skipped when they are not assigned.
			if (_battleInOut != null) _battleInOut.Init(GetComponent<SmokeText>());
			if (_battleStartEffect != null) _battleStartEffect.PlayEffect();
			_facesInitialized = false;
			_initialized = true;
		}

		public void Clear()
		{
			_initialized = false;
			targetManager.ClearOnClickBattleUnit();
			targetManager.ClearOnLongTapBattleUnit();
			panelManager.Dispose();
			_faceManager.Dispose();
			skillInfo.Dispose();
			_backgroundField.Dispose();
			if (_otherPartyHpMpManager != null) _otherPartyHpMpManager.Dispose();
		}

		private void Update()
		{
			if (!_initialized) return;
			// 顔アイコンはユニットの絵が読み込まれて情報ができてから
			List<OwnBattleUnit> ownUnits = _unitManager.ownBattleUnitList;
			// All() is true for an empty list, so with no own units the faces are initialized on
			// the first frame.
			if (!_facesInitialized && ownUnits.All(unit => unit.info != null))
			{
				_faceManager.Initialize(this, ownUnits);
				_facesInitialized = true;
			}
			if (_bossHPGauge != null && _bossHPGauge.IsShow()) _bossHPGauge.UpdateBossHPGauge();
			if (_battleInOut != null) _battleInOut.UpdateInOutButtons();
		}

		/// <summary>
		/// ボスが変わった時(変身・増援)にゲージを合わせる
		/// </summary>
		public void SyncBoss()
		{
			// Hides the gauge when there is no boss. Otherwise it rebinds the gauge to the current
			// boss VO and unit, so calling it again after a change follows the new boss.
			if (_bossHPGauge == null) return;
			EnemyUnitVO boss = _unitManager.GetBossUnitVO();
			if (boss == null)
			{
				_bossHPGauge.SetHide();
				return;
			}
			_bossHPGauge.Init(boss, _unitManager.GetBossBattleUnit());
		}

		/// <summary>
		/// 他のプレイヤーのパーティのHP・MPを更新する(レイド)
		/// </summary>
		public void OnSyncUnit(List<PlayerBattleUnit> a_playerBattleUnitList)
		{
			if (_otherPartyHpMpManager == null) return;
			// Keeps units with both info and a VO that belong to other players, grouped by player
			// in first-seen order, at most two groups. For example, units from players A, B and C
			// yield A and B.
			var otherParties = a_playerBattleUnitList
				.Where(unit => unit.info != null && unit.unitVO != null && unit.unitVO.player_id != App.core.playerVO.id)
				.GroupBy(unit => unit.unitVO.player_id)
				.Take(2)
				.ToList();
			// The first group fills the first slot (i == 0 passes true). A group whose party is
			// not found by id leaves its slot unchanged.
			for (int i = 0; i < otherParties.Count; i++)
			{
				BattlePartyVO party = BattlePartyVO.FindByPlayerId(otherParties[i].Key);
				if (party == null) continue;
				_otherPartyHpMpManager.InitOtherPartyInfo(i == 0, otherParties[i].Select(unit => unit.info).ToList(),
					party.player_id, party.player_name, party.player_rank, party.favorite_appearance_code);
			}
		}

		public void Action(UnitVO a_unitVO)
		{
			// The same acting unit is sent to both the face icons and the panels.
			_faceManager.Action(a_unitVO);
			panelManager.Action(a_unitVO);
		}

		public void CastAction(BattleTargetLow a_targetLow, UnitVO a_unitVO)
		{
			_faceManager.CastAction(a_unitVO, a_targetLow);
		}

		public void ShowTargetMask(BattleTarget a_battleTarget)
		{
			_unitManager.ShowTargetMask(a_battleTarget);
			if (_bossHPGauge != null) _bossHPGauge.MaskSetting(a_battleTarget);
			_backgroundField.ShowTargetMask();
		}

		public void HideTargetMask()
		{
			_unitManager.HideTargetMask();
			if (_bossHPGauge != null) _bossHPGauge.StopMask_Boss();
			_backgroundField.HideTargetMask();
		}

		public void ShowTabMenus()
		{
			foreach (var menu in _tabMenus) menu.SetActive(true);
		}

		public void HideTabMenus()
		{
			foreach (var menu in _tabMenus) menu.SetActive(false);
		}

		public void PlaySkillSelectSE()
		{
			_skillSelectSE.PlaySE();
		}

		/// <summary>
		/// UIキャンバスにスキル名を出す(大きい敵)
		/// </summary>
		public void ShowSkillWord(string a_skillName, int a_abilityKind)
		{
			// Passes a null effect object and true, so the word uses the UI canvas rather than
			// following a stance effect.
			_skillWord.ShowAndFadeOut(a_skillName, a_abilityKind, null, true);
		}

		public void NotifyStamp(Stamp a_stamp)
		{
			if (_stampModule == null) return;
			// The sender's index in battle_partyVOs; when the sender is not found (-1), slot 0 is
			// used.
			int partyOrder = App.core.currentBattleVO.battle_partyVOs.FindIndex(party => party.player_id == a_stamp.player_id);
			_stampModule.ShowStampBalloon(a_stamp.player_id, a_stamp.stamp_name, partyOrder < 0 ? 0 : partyOrder);
		}

		public void InitRestEnemyNum(int a_totalEnemyNum)
		{
			_rewardManager.InitRestEnemyNum(a_totalEnemyNum);
		}

		public void DecrimentEnemyNum()
		{
			_rewardManager.DecrimentEnemyText();
		}

		public void OnDropItem(EnemyDropItem a_dropItem)
		{
			// Each drop moves as a single item.
			_rewardManager.MoveDropItem(a_dropItem, 1);
		}

		public void OnDropMoney(EnemyBattleUnit a_enemyBattleUnit)
		{
			_rewardManager.MoveDropMoney(a_enemyBattleUnit);
		}
	}
}
