/*
 * Base behaviour for a battle unit that plays server-decided actions one at a time. Action queues
 * each ActionInfo, and onEnterFrame, called every frame by the battle loop, dequeues one only
 * while the unit is idle (LOOP or STONE_LOOP). PlayAction switches to ACTION and picks a magic,
 * walk, ability or attack animation; FinishAction restores the earlier mode and hands the targets
 * to BattleUnitManager.AttackTargets. HP and buffs arrive through SyncUnit, BuffNotify and the
 * damage methods: zero HP schedules a death fade, and buff visuals wait until the unit is idle.
 * The virtual animation hooks here finish at once or do nothing, and subclasses override them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Battle.BattleInfo;
using Jalriren.Core;
using Jalriren.SwfMovieClip;
using Jalriren.VO;

namespace Jalriren.Battle.Unit {
	/// <summary>
	/// バトルユニット(味方・敵)の基底クラス。
	/// ダメージはサーバーが決め、ユニットは受け取った行動を順番に演出する。
	/// </summary>
	public class BattleUnitBase : MonoBehaviour {
		/// <summary>
		/// onEnterFrame starts queued actions, deaths and buff visuals only in LOOP and STONE_LOOP.
		/// ACTION, DEAD and WIN end after MODE_TIME_OUT, and BATTLE_DEAD_END only flushes queued
		/// hits.
		/// </summary>
		public enum MODE {
			LOOP,				// 待機
			STONE_LOOP,			// 行動停止中の待機
			ACTION,				// 行動演出中
			DEAD,				// 倒れる演出中
			BATTLE_DEAD_END,	// 戦闘不能
			WIN,				// 勝利モーション中
		}

		/// <summary>
		/// _modeTime restarts at 0 on each SetMode. For example, an ACTION begun at 10.0 s is
		/// force-finished on the first frame after 13.0 s.
		/// </summary>
		private const float MODE_TIME_OUT = 3.0f;		// 演出の完了通知が来ない時に打ち切るまでの秒数

		public UnitVOBase unitVOBase { get; protected set; }

		protected BattleUnitManager _battleUnitManager;
		protected UnitMovieClip _unitMovieClip;
		protected DamageColorEffect _damageColorEffect;
		protected PopNumEmitter _popNumEmitter;
		protected BattleSkillWord _battleSkillWord;
		protected GameObject _parentGO;
		protected Image _hpGauge;
		protected Image _mpGauge;
		protected Image _highHateIcon;
		protected string _abilityName = string.Empty;	// 行動中のアビリティ名
		protected bool _useUICanvasSkillWord;			// スキルワードをUIキャンバスに出すか
		protected bool _self;							// 自分のユニットか

		private MODE _mode = MODE.LOOP;
		/// <summary>
		/// PlayAction saves LOOP or STONE_LOOP here, so a stunned unit returns to stone after
		/// acting.
		/// </summary>
		private MODE _modeBeforeAction;
		private float _modeTime;
		/// <summary>
		/// Pending actions paired with their after-battle-recover flag, played in arrival order,
		/// one per idle frame.
		/// </summary>
		private readonly Queue<KeyValuePair<ActionInfo, bool>> _actionQueue = new Queue<KeyValuePair<ActionInfo, bool>>();
		/// <summary>
		/// Non-null only while an action is in flight; FinishAction clears it, so a second finish
		/// call does nothing.
		/// </summary>
		private Action _onActionHit;
		private readonly List<Buff> _buffs = new List<Buff>();
		/// <summary>
		/// Set when ReflectBuffs ran outside an idle mode, so the default branch of onEnterFrame
		/// applies the buff visuals once the unit is idle again.
		/// </summary>
		private bool _buffsDirty;
		/// <summary>
		/// Stone state as currently shown; it is compared with unitVOBase.hasStun so StartStone and
		/// StopStone run only on a change.
		/// </summary>
		private bool _stone;
		private bool _jumping;
		/// <summary>
		/// Set by ReflectHp when HP is zero or below; the death fade begins only once the queue is
		/// empty and the unit is idle.
		/// </summary>
		private bool _deadRequested;
		private bool _targetDisabled;
		private GameObject _stanceEffectGO;

		/// <summary>
		/// Searches for HpGauge below this transform and then for GaugeImage under it; if either is
		/// missing, _hpGauge stays null.
		/// </summary>
		protected virtual void Awake() {
			GameObject hpGaugeGO = transform.FindDeep("HpGauge", true);
			GameObject gaugeImageGO = hpGaugeGO == null ? null : hpGaugeGO.FindDeep("GaugeImage", false);
			if (gaugeImageGO != null) {
				_hpGauge = gaugeImageGO.GetComponent<Image>();
			}
		}

		protected virtual void Start() {
		}

		/// <summary>
		/// Near-death tinting runs on Unity's Update, apart from the battle loop's onEnterFrame.
		/// </summary>
		protected virtual void Update() {
			UpdateNearDeath();
		}

		/// <summary>ダメージ数値を出すエミッターを作る(Initialize前に呼ぶ)</summary>
		public void InitPopNumEmmiter() {
			GameObject go = new GameObject("PopNumEmitter");
			go.transform.SetParent(transform, false);
			_popNumEmitter = go.AddComponent<PopNumEmitter>();
		}

		/// <summary>
		/// False until _unitMovieClip is assigned and the clip itself reports ready.
		/// </summary>
		public bool ReadyCheck() {
			return _unitMovieClip != null && _unitMovieClip.IsReadyCheck();
		}

		/// <summary>
		/// Each mode change resets _modeTime, which the MODE_TIME_OUT checks measure from.
		/// </summary>
		protected void SetMode(MODE a_mode) {
			_mode = a_mode;
			_modeTime = 0;
		}

		public string GetModeName() {
			return _mode.ToString();
		}

		public string GetUnitName() {
			return unitVOBase != null ? unitVOBase.name : name;
		}

		/// <summary>演出がすべて終わっているか</summary>
		public bool IsFinish() {
			return _actionQueue.Count == 0 && !_deadRequested
				&& _mode != MODE.ACTION && _mode != MODE.DEAD && _mode != MODE.WIN;
		}

		/// <summary>毎フレーム(バトルループから)呼ばれ、行動の順番待ちと生死の演出を進める</summary>
		public void onEnterFrame() {
			_modeTime += Time.deltaTime;
			switch (_mode) {
			case MODE.ACTION:
				// Forcing FinishAction makes the targets still receive the hit when the animation
				// never calls back.
				if (_modeTime > MODE_TIME_OUT) FinishAction();
				break;
			case MODE.DEAD:
				if (_modeTime > MODE_TIME_OUT) SetMode(MODE.BATTLE_DEAD_END);
				break;
			case MODE.WIN:
				if (_modeTime > MODE_TIME_OUT) SetMode(MODE.LOOP);
				break;
			case MODE.BATTLE_DEAD_END:
				// A dead unit no longer animates, so every queued action is resolved at once and
				// its hits still reach the targets.
				while (_actionQueue.Count > 0) {
					var action = _actionQueue.Dequeue();
					HitTargets(action.Key, action.Value);
				}
				break;
			default:
				// Reached in LOOP and STONE_LOOP. Deferred buff visuals are applied first, then
				// one queued action starts. A pending death begins only on a frame with an empty
				// queue, so a unit at 0 HP still plays the actions it had queued.
				if (_buffsDirty) ReflectBuffs();
				if (_actionQueue.Count > 0) {
					var action = _actionQueue.Dequeue();
					PlayAction(action.Key, action.Value);
				} else if (_deadRequested) {
					_deadRequested = false;
					SetMode(MODE.DEAD);
					DeadFadeOut(() => {
						// The mode check keeps a Reraise or other change made during the fade from
						// being overwritten.
						if (_mode == MODE.DEAD) SetMode(MODE.BATTLE_DEAD_END);
					});
				}
				break;
			}
		}

		//================================================================
		// 同期
		//================================================================
		public void SyncUnit(BattleInfo.Unit a_unit) {
			// A plain sync updates buffs and the alive flag but neither reflects HP nor requests
			// death.
			SyncUnit(a_unit, false);
		}

		/// <summary>サーバーのユニット情報を反映する(VOの値は派生クラスが入れる)</summary>
		public virtual void SyncUnit(BattleInfo.Unit a_unit, bool a_fromSync) {
			// A null buff list leaves the current buffs as they are; an empty list clears them.
			if (a_unit.buffs != null) {
				_buffs.Clear();
				_buffs.AddRange(a_unit.buffs);
				UpdateBuffFlags();
			}
			// alive follows battle_real_hp as it stands when this runs.
			unitVOBase.alive = unitVOBase.battle_real_hp > 0;
			if (a_fromSync) ReflectHp();
		}

		protected virtual void SyncRealHpWithBattleRealHp() {
		}

		// 表示HPをサーバーのHPに合わせ、0なら倒れる演出を予約する
		private void ReflectHp() {
			SyncRealHpWithBattleRealHp();
			// Skipped once dying or dead, so repeated zero-HP hits schedule a single death.
			if (unitVOBase.battle_real_hp <= 0 && _mode != MODE.DEAD && _mode != MODE.BATTLE_DEAD_END) {
				_deadRequested = true;
			}
		}

		public virtual bool IsNearDeath() {
			return false;
		}

		/// <summary>
		/// Does nothing while the colour effect is missing or disabled, or before unitVOBase is
		/// set. The base IsNearDeath always returns false, so only subclasses turn the tint on.
		/// </summary>
		private void UpdateNearDeath() {
			if (_damageColorEffect == null || !_damageColorEffect.enabled || unitVOBase == null) return;
			if (unitVOBase.alive && IsNearDeath()) {
				_damageColorEffect.StartNearDeath();
			} else {
				_damageColorEffect.StopNearDeath();
			}
		}

		/// <summary>
		/// Cancels a pending death and the stone flag, marks the unit alive, re-enables the colour
		/// effect and returns to LOOP.
		/// </summary>
		public virtual void Reraise(int real_hp) {
			_deadRequested = false;
			_stone = false;
			unitVOBase.alive = true;
			if (_damageColorEffect != null) _damageColorEffect.enabled = true;
			SetMode(MODE.LOOP);
		}

		public void SetInBattle() {
			SetMode(MODE.LOOP);
		}

		//================================================================
		// 行動
		//================================================================
		/// <summary>行動を受け取る。待機中になった順に演出する</summary>
		public virtual void Action(ActionInfo a_info, bool a_after_battle_recover) {
			// A dead or inactive unit cannot play an animation, so its hits are applied
			// immediately instead of being queued.
			if (_mode == MODE.BATTLE_DEAD_END || !gameObject.activeInHierarchy) {
				HitTargets(a_info, a_after_battle_recover);
				return;
			}
			_actionQueue.Enqueue(new KeyValuePair<ActionInfo, bool>(a_info, a_after_battle_recover));
		}

		private void PlayAction(ActionInfo a_info, bool a_after_battle_recover) {
			// A missing detail is treated as an unnamed, non-magic action, which ends up as a
			// plain Attack.
			ActionDetail detail = a_info.action ?? new ActionDetail();
			// A stance action removes the standing effect that StancePrepare created.
			if (detail.stance) DeleteStanceEffect();
			_abilityName = detail.name ?? string.Empty;
			// Actions only start from the default branch, so the saved mode is LOOP or STONE_LOOP.
			_modeBeforeAction = _mode;
			SetMode(MODE.ACTION);
			// The hit is held until FinishAction, so targets react when the motion ends or times
			// out.
			_onActionHit = () => HitTargets(a_info, a_after_battle_recover);

			// 敵は攻撃モーションの中でスキルワードを出す
			if (unitVOBase is UnitVO && _abilityName != string.Empty) {
				if (_useUICanvasSkillWord) {
					_battleUnitManager.uiManager.ShowSkillWord(_abilityName, detail.ability_kind);
				} else if (_battleSkillWord != null) {
					_battleSkillWord.ShowAndFadeOut(_abilityName, detail.ability_kind);
				}
			}

			bool ability = _abilityName != string.Empty;
			// Magic wins first, then walking. For example, a named non-magic action on a unit
			// whose IsStartToWalk returns true walks forward and then calls Ability.
			if (detail.magic_flg) {
				Magic(FinishAction);
			} else if (IsStartToWalk()) {
				WalkForward(() => {
					if (ability) Ability(FinishAction); else Attack(FinishAction);
				});
			} else if (ability) {
				Ability(FinishAction);
			} else {
				Attack(FinishAction);
			}
		}

		// 行動の演出が終わった(または打ち切った)時に、対象へ結果を出して待機に戻る
		private void FinishAction() {
			// Guard against the animation callback and the timeout both calling this; only the
			// first call applies the hit.
			if (_onActionHit == null) return;
			Action hit = _onActionHit;
			_onActionHit = null;
			_abilityName = string.Empty;
			// The mode is restored before hit() runs, so anything the hit triggers already sees
			// the unit idle.
			SetMode(_modeBeforeAction);
			hit();
		}

		private void HitTargets(ActionInfo a_info, bool a_after_battle_recover) {
			// Nothing is sent when targets is null or no manager is set, and entries without
			// effect_info are dropped.
			if (a_info.targets == null || _battleUnitManager == null) return;
			var targets = a_info.targets
				.Where(t => t.effect_info != null)
				.Select(t => new BattleTargetVO(t, unitVOBase.name, string.Empty, a_after_battle_recover))
				.ToList();
			_battleUnitManager.AttackTargets(targets, _self);
		}

		/// <summary>
		/// Overridable animation hooks; these defaults complete at once, so an action starts and
		/// finishes in the same frame.
		/// </summary>
		public virtual bool IsStartToWalk() {
			return false;
		}

		public virtual void WalkForward(Action onFinish) {
			onFinish();
		}

		/// <summary>
		/// The base attack plays nothing: it clears the ability name and reports completion
		/// immediately.
		/// </summary>
		protected virtual void Attack(Action onFinish) {
			OnMotionFinish();
			if (onFinish != null) onFinish();
		}

		protected virtual void AttackBack(Action onFinish) {
			if (onFinish != null) onFinish();
		}

		public virtual void Magic(Action onFinish) {
			Attack(onFinish);
		}

		public virtual void Ability(Action onFinish) {
			Attack(onFinish);
		}

		public virtual void OnMotionFinish() {
			_abilityName = string.Empty;
		}

		public virtual void Jump() {
		}

		public virtual void CancelJump() {
		}

		public virtual void WinMotion(Action onFinish) {
			if (onFinish != null) onFinish();
		}

		public virtual void StartShake() {
		}

		protected virtual void DeadFadeOut(Action callback) {
			if (callback != null) callback();
		}

		/// <summary>バトル終了前に空中から降ろす</summary>
		public void PrepareToFinish() {
			if (_jumping && _mode != MODE.ACTION) {
				_jumping = false;
				CancelJump();
			}
		}

		public void Won() {
			// Dead or inactive units skip the win motion.
			if (!unitVOBase.alive || !gameObject.activeInHierarchy) return;
			SetMode(MODE.WIN);
			WinMotion(() => {
				if (_mode == MODE.WIN) SetMode(MODE.LOOP);
			});
		}

		//================================================================
		// 数値・エフェクト表示
		//================================================================
		public void SetDamageNums(string a_effectName, string a_name, BattleTargetVO a_target, bool a_player, bool a_self) {
			// HP is reflected before the numbers pop, which may schedule death.
			ReflectHp();
			if (gameObject.activeInHierarchy) {
				StartCoroutine(_popNumEmitter.PopDamage(a_target.hp_value, a_target.critical, a_target.double_flag, a_target.counter_flag, a_player, a_self));
			}
		}

		public void SetDamageNum(int a_num, string a_effectName, string a_name, int a_ability_kind, bool a_player,
			int a_count, int a_index, bool a_critical, bool a_double, bool a_counter, bool a_self, bool a_poison = false) {
			// In a multi-hit sequence HP is reflected only on the last hit, so death waits for all
			// the numbers. For example, with a_count 3 it is reflected at index 2.
			if (a_index == a_count - 1) ReflectHp();
			if (gameObject.activeInHierarchy) {
				if (a_poison) {
					_popNumEmitter.PopPoison(a_num, a_player);
				} else {
					// Critical shows on the first hit, or also on the last hit of a double attack.
					// For example, with a_count 2 and double set, indices 0 and 1 are critical;
					// without double only index 0 is. The double and counter marks show only at
					// index 0.
					bool critical = a_critical && (a_index == 0 || (a_double && a_index == a_count - 1));
					StartCoroutine(_popNumEmitter.PopDamage(new List<int> { a_num }, critical, a_double && a_index == 0, a_counter && a_index == 0, a_player, a_self));
				}
			}
		}

		public void SetRecoveryHpNum(int a_num, string a_effectName, string a_name, int a_ability_kind, bool a_player) {
			ReflectHp();
			if (gameObject.activeInHierarchy) _popNumEmitter.PopRecoveryHP(a_num, a_player);
		}

		public void SetRecoveryMpNum(int a_num, string a_effectName, string a_name, int a_ability_kind, bool a_player) {
			if (gameObject.activeInHierarchy) _popNumEmitter.PopRecoveryMP(a_num, a_player);
		}

		public void PlusHPEffect() {
			UpdateNearDeath();
		}

		public void MinusHPEffect() {
			if (_damageColorEffect != null) _damageColorEffect.StartHit();
			StartShake();
		}

		public void PlusMPEffect() {
			// MP回復は数値とゲージで見せるので、色の変化はない
		}

		public void MinusMPEffect() {
			if (_damageColorEffect != null) _damageColorEffect.StartHit();
		}

		public void AutoRecoveryHPEffect() {
			SetEffect("hp_auto_recovery");
		}

		public void AutoRecoveryMPEffect() {
			SetEffect("mp_auto_recovery");
		}

		public void PlayMissEffect() {
			if (_battleSkillWord != null) _battleSkillWord.ShowAndFadeOut("MISS");
		}

		/// <summary>エフェクトを一度再生して消す</summary>
		public virtual void SetEffect(string a_name) {
			GameObject go = AddEffect(a_name, 0);
			if (go == null) return;
			EffectMovieClip mc = go.GetComponent<EffectMovieClip>();
			mc.GotoAndPlay(EffectMovieClip.MotionLabel, false, 1, () => {
				mc.Clear();
				Destroy(go);
			});
		}

		/// <summary>バトルで読み込んだエフェクトをこのユニットの子として作る。無ければnull</summary>
		protected GameObject AddEffect(string a_name, int a_party_index) {
			// Needs a running battle. The name is looked up among the battle's loaded effects, and
			// null is returned when it is absent or has no asset.
			if (string.IsNullOrEmpty(a_name) || App.core.currentBattle == null) return null;
			BattleEffect effect = App.core.currentBattle.effects.Find(a_name);
			if (effect == null || effect.asset == null) return null;
			GameObject go = new GameObject(a_name);
			go.transform.SetParent(transform, false);
			go.AddComponent<EffectMovieClip>().Initialize(effect, a_party_index);
			return go;
		}

		//================================================================
		// スタンス(敵の構え)
		//================================================================
		public void StancePrepare(StancePrepareInfo a_info) {
			// The previous stance effect is removed first, so at most one exists.
			DeleteStanceEffect();
			_stanceEffectGO = AddEffect("00_enemystance", 0);
			if (_stanceEffectGO != null) {
				_stanceEffectGO.GetComponent<EffectMovieClip>().GotoAndPlay(EffectMovieClip.MotionLabel, true);
			}
			if (_useUICanvasSkillWord) {
				_battleUnitManager.uiManager.ShowSkillWord(a_info.name, 0);
			} else if (_battleSkillWord != null) {
				// 構えのエフェクトがある間スキルワードを出し続ける
				_battleSkillWord.ShowAndFadeOut(a_info.name, 0, _stanceEffectGO);
			}
		}

		public void DeleteStanceEffect() {
			if (_stanceEffectGO == null) return;
			Destroy(_stanceEffectGO);
			_stanceEffectGO = null;
		}

		//================================================================
		// バフ
		//================================================================
		public virtual void BuffNotify(Buff a_info) {
			// The notice replaces any buff with the same ability_kind, attr and buff: a start adds
			// it back, and an end leaves it removed.
			_buffs.RemoveAll(b => b.ability_kind == a_info.ability_kind && b.attr == a_info.attr && b.buff == a_info.buff);
			if (a_info.start) _buffs.Add(a_info);
			UpdateBuffFlags();
			// The jump changes only when the notice differs from the current state, so a repeated
			// start does not replay Jump.
			if (a_info.ability_kind == ActiveAbilityDef.ABILITY_KIND_JUMP_MODE && a_info.start != _jumping) {
				_jumping = a_info.start;
				if (_jumping) Jump(); else CancelJump();
			}
			ReflectBuffs();
		}

		public virtual void BuffCheck() {
			ReflectBuffs();
		}

		public bool HasBuff(int a_ability_kind) {
			return _buffs.Any(b => b.ability_kind == a_ability_kind);
		}

		/// <summary>
		/// Derives the VO status flags from the buff list; called after every change to _buffs.
		/// </summary>
		private void UpdateBuffFlags() {
			unitVOBase.hasPoison = HasBuff(ActiveAbilityDef.ABILITY_KIND_POISON);
			unitVOBase.hasStun = HasBuff(ActiveAbilityDef.ABILITY_KIND_STUN);
			unitVOBase.hasStink = HasBuff(ActiveAbilityDef.ABILITY_KIND_STINK);
			unitVOBase.hasBerserker = HasBuff(ActiveAbilityDef.ABILITY_KIND_BERSERKER);
			unitVOBase.hasSilence = HasBuff(ActiveAbilityDef.ABILITY_KIND_SILENCE);
			unitVOBase.hasBind = HasBuff(ActiveAbilityDef.ABILITY_KIND_BIND);
		}

		// 行動停止は石化、毒は色で見せる。演出中なら待機に戻ってから
		private void ReflectBuffs() {
			// Outside idle modes the visuals wait. The dirty flag is dropped for DEAD and
			// BATTLE_DEAD_END, so a dying unit is never turned to stone later.
			if (_mode != MODE.LOOP && _mode != MODE.STONE_LOOP) {
				_buffsDirty = _mode != MODE.DEAD && _mode != MODE.BATTLE_DEAD_END;
				return;
			}
			_buffsDirty = false;
			if (unitVOBase.hasStun != _stone) {
				_stone = unitVOBase.hasStun;
				if (_stone) StartStone(); else StopStone();
			}
			if (_damageColorEffect != null) {
				if (unitVOBase.hasPoison) _damageColorEffect.StartPoison(); else _damageColorEffect.StopPoison();
			}
		}

		/// <summary>
		/// Stone is a mode of its own: STONE_LOOP still runs queued actions, and FinishAction
		/// returns to it.
		/// </summary>
		protected virtual void StartStone() {
			SetMode(MODE.STONE_LOOP);
		}

		protected virtual void StopStone() {
			SetMode(MODE.LOOP);
		}

		//================================================================
		// ターゲット・マスク
		//================================================================
		public void SetTargetButtonDisable(bool a_disable) {
			// Disabling also clears any current target mark.
			_targetDisabled = a_disable;
			if (a_disable) unitVOBase.targeted = false;
		}

		public void SetTargetButtonSelect(bool a_select) {
			// A selection is ignored while the button is disabled.
			unitVOBase.targeted = a_select && !_targetDisabled;
		}

		public void TargetButtonUpdate() {
			// Dead units become untargetable and living ones are re-enabled.
			SetTargetButtonDisable(!unitVOBase.alive);
		}

		public virtual void StartMask() {
			if (_damageColorEffect != null) _damageColorEffect.StartMask();
		}

		public virtual void StopMask() {
			if (_damageColorEffect != null) _damageColorEffect.StopMask();
		}

		/// <summary>
		/// Drops queued actions and any pending hit without applying them.
		/// </summary>
		public virtual void Destructor() {
			_actionQueue.Clear();
			_onActionHit = null;
			DeleteStanceEffect();
			if (_popNumEmitter != null) _popNumEmitter.Dispose();
		}
	}
}
