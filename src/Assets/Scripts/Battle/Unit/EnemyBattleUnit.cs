/*
 * Runs one enemy on the battle field. Initialize attaches ShakedUnit, EnemyMovieClip and
 * DamageColorEffect to the shaked object, picks the boss or normal clip from size, and sets up
 * buffs and any barrier. Each Update refreshes the target cursor, HP and barrier gauges and buff
 * icons from enemyUnitVO, which SyncUnit keeps in step with incoming unit data. GushFadeIn and
 * DeadFadeOut tween the clip material's _Color. While the fade-in tween is alive, mask requests
 * are ignored and the damage tint is disabled, so neither overwrites the tween.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.Battle;
using Jalriren.Battle.BattleInfo;
using Jalriren.SwfMovieClip;
using Jalriren.VO;

using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;

namespace Jalriren.Battle.Unit {
	public class EnemyBattleUnit : BattleUnitBase
	{
		
		public GameObject buffParentGO;				// 攻撃バフ・バリアの親オブジェクト
		public GameObject debuffParentGO;			// 攻撃デバフの親オブジェクト

		public BattleBuffFrame _buffFrame { get; private set; }										// 攻撃バフ,バリアを管理するフレームクラス
		public GameObject targetCursorGO;															// ターゲットカーソル画像
		public Image  hpGauge;		// HPゲージ
		public GameObject gaugeGroup;		// ゲージグループ
		public Text unitName;		// 名前
		public GameObject shaked;		// 揺れるオブジェクト
		public GameObject dropItemGO;		// ドロップアイテム
		public Transform canvasTra;			// キャンバストランスフォーム
		public Transform gushEffect;		//フェードイン用
		public GameObject barrierInfoGO; // バリアの情報を示すオブジェクト
		public Image barrierHpGauge; // バリアHPゲージ
		public Text barrierText;     // バリア名
		
		public EnemyUnitVO enemyUnitVO { get; private set; }
		[HideInInspector]
		public int dropItemNum;		// ドロップするアイテムの数
		[HideInInspector]
		public int dropMoneyNum;	// ドロップする金の数
		
		private RectTransform _barrierEffectRT;
		private bool _barrierBreaked;
		private GoTween _fadeTween;
		
		/// <summary>
		/// Indexed by enemyUnitVO.pos in SetInitPosition, so pos must be 0 to 3 there.
		/// </summary>
		private static readonly Vector3[] _unitPositions =
		{
			Vector3.zero,
			new Vector3(-5.0f,-1f,0f),
			new Vector3(5.0f,-1f,0f),
			new Vector3(0f,-1f,0f)
		};

		protected override void Awake () {
			base.Awake();
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Initialize(BattleUnitManager a_battleUnitManager, EnemyUnitVO a_enemyUnitVO, bool bigGauge) {
			// Stored first because the number emitter and the effect, buff and UI assets used
			// below are all read from the manager.
			_battleUnitManager = a_battleUnitManager;
			_popNumEmitter.Init(_battleUnitManager.battleNumAsset);
			_battleSkillWord = transform.FindDeep("BattleSkillWord", true).GetComponent<BattleSkillWord>();
			_battleSkillWord.transform.localPosition = new Vector3(0, 1, 0);
			
			enemyUnitVO = a_enemyUnitVO;
			unitVOBase = a_enemyUnitVO;

			unitName.text = a_enemyUnitVO.name; // ユニット名
			
			// シェイク用のオブジェクトを生成
			shaked.AddComponent<ShakedUnit>();
			// The clip and DamageColorEffect share one object, so the tint finds this clip's
			// material through GetComponent.
			EnemyMovieClip mc = shaked.AddComponent<EnemyMovieClip>();
			_damageColorEffect	= shaked.AddComponent<DamageColorEffect>();
			string characterSwfName = Path.GetFileNameWithoutExtension(enemyUnitVO.chip_path); // パスからファイル名(拡張子を除く)を取得
			// size "l" selects the boss clip and a larger skill word; the same check raises and
			// scales effects, and picks the defeat effect and death sound.
			if (a_enemyUnitVO.size == "l") {
				mc.Initialize(characterSwfName, EnemyMovieClip.Type.Boss);
				_battleSkillWord.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			} else {
				mc.Initialize(characterSwfName, EnemyMovieClip.Type.NotBoss);
			}
			_unitMovieClip = mc;
			
			_buffFrame = new BattleBuffFrame (a_battleUnitManager.buffIconAsset, buffParentGO);
			
			// HPはお互いに共有してるので、赤くなる比率は同じ
			hpGauge.fillAmount = (float)enemyUnitVO.battle_real_hp/(float)enemyUnitVO.max_hp;
			
			// pos -1 marks an enemy that starts hidden and already in the dead-end mode.
			if( a_enemyUnitVO.pos == -1 ) {
				gameObject.SetActive(false);
				SetMode(MODE.BATTLE_DEAD_END);
			}
			
			// The barrier prefab is chosen by master.attribute_barrier_kind, placed one unit up,
			// and its info panel is shown.
			if (a_enemyUnitVO.hasBarrier) {
				GameObject prefab = a_battleUnitManager.effectPrefabAsset.GetBarrierPrefab(a_enemyUnitVO.master.attribute_barrier_kind);
				_barrierEffectRT = Instantiate(prefab).transform as RectTransform;
				_barrierEffectRT.SetParent(transform, false);
				_barrierEffectRT.anchoredPosition = new Vector2(0, 1);
				InitBarrierInfo();
			}
			
			// With bigGauge, the HideInRaid subtree is hidden and Attack shows skill words through
			// the UI canvas instead of the local BattleSkillWord.
			if (bigGauge) {
				transform.FindDeep("HideInRaid", false).gameObject.SetActive(false);
			}
			_useUICanvasSkillWord = bigGauge;
		}
		
		private void InitBarrierInfo() {
			barrierInfoGO.SetActive(true);
			barrierText.text = "バリア";
			UpdateBarrierInfo();
		}

		protected override void Update () {
			base.Update();
			UpdateTargetCursor();
			UpdateHPGauge();
			UpdateHateCursor();
			// enemyUnitVO is read here without a null check, so Initialize must have run before
			// the first Update.
			if (enemyUnitVO.hasBarrier) {
				UpdateBarrierInfo();
			}
			if( _buffFrame != null ) _buffFrame.Update ();
		}

		/// <summary>
		/// 対象にされているかどうかを表示するカーソルをアクティブかどうかを更新をする
		/// </summary>
		private void UpdateTargetCursor() {
			if (enemyUnitVO != null && enemyUnitVO.alive) {
				targetCursorGO.SetActive(enemyUnitVO.targeted);
			}
		}

		private void UpdateHPGauge() {
			if (enemyUnitVO != null) {
				hpGauge.fillAmount = (float)enemyUnitVO.battle_real_hp/(float)enemyUnitVO.max_hp;
			}
		}

		// バリア情報を最新の状態に変更
		private void UpdateBarrierInfo() {
			if (enemyUnitVO != null && !_barrierBreaked) {
				// For example, 250 of 1000 barrier HP fills a quarter of the gauge. The barrier
				// breaks only once real_barrier_hp drops below zero, not at exactly zero, and
				// _barrierBreaked stops both further gauge updates and a second break.
				barrierHpGauge.fillAmount = enemyUnitVO.real_barrier_hp / (float)enemyUnitVO.max_barrier_hp;
				
				if (enemyUnitVO.real_barrier_hp < 0) {
					BreakAbilityBarrier();
					_barrierBreaked = true;
				}
			}
		}

		private void UpdateHateCursor() {
			if (enemyUnitVO == null) return;
			if (enemyUnitVO.hate_unit_id == 0) return; // ヘイトなし
			
			PlayerBattleUnit movieClip = _battleUnitManager.playerBattleUnitList.FirstOrDefault(unit => unit.unitVO.id == enemyUnitVO.hate_unit_id);
			if (movieClip == null) return;
			
			// プレイヤーユニットと敵ユニットの位置が分かる
			Vector3 enemyPos = transform.position;
			Vector3 movieClipEnemyPos = movieClip.transform.position;
		}

		//hit判定時に呼び出し、マスク処理を行います
		public override void StartMask (){
			// material.color sets the same _Color property the fade tween animates, which is why
			// requests during the fade-in are dropped.
			if (_fadeTween != null) return; // フェードイン時は処理を受け付けない
			base.StartMask ();
			shaked.GetComponent<EnemyMovieClip> ().material.color = Color.gray;
		}
		
		//上のメソッド呼出直後2フレーム目で呼び出し、マスク処理を戻します
		public override void StopMask (){
			if (_fadeTween != null) return; // フェードイン時は処理を受け付けない
			base.StopMask ();
			shaked.GetComponent<EnemyMovieClip> ().material.color = Color.white;
		}
		
		/// <summary>
		/// シェイクをかける
		/// </summary>
		public override void StartShake()
		{
			shaked.GetComponent<ShakedUnit>().StartShake();
		}

		/// <summary>
		/// 攻撃モーション時の関数
		/// </summary>
		protected override void Attack(Action onFinish) {
			// スキルワードの再生をここでやることで、アビリティを使用中のみスキルワードが演出されることになる
			if (_abilityName != string.Empty) {
				if (_useUICanvasSkillWord) {
					_battleUnitManager.uiManager.ShowSkillWord(_abilityName, 0);
				} else {
					_battleSkillWord.ShowAndFadeOut(_abilityName);
				}
			}

			// attack_f plays once; on completion, OnMotionFinish returns the clip to the looping
			// astay_f, then onFinish is called if given.
			_unitMovieClip.GotoAndPlay(EnemyMovieClip.MotionLabel.attack_f.ToString(), false, 1, () => {
				OnMotionFinish();
				if(onFinish != null) onFinish();
			});
		}

		public override bool IsNearDeath()
		{
			// Uses real_hp, not battle_real_hp: 299/1000 counts as near death, 300/1000 does not.
			float rate = (float)enemyUnitVO.real_hp/(float)enemyUnitVO.max_hp;
			return rate < 0.3f;
		}

		public override void Reraise(int real_hp) {
			base.Reraise(real_hp);

			SetObjectActive(enemyUnitVO.pos != -1);
			
			EnemyMovieClip mc = shaked.GetComponent<EnemyMovieClip>();
			if (mc != null) {
				// Restores _Color to white, undoing the clear color left by DeadFadeOut.
				mc.material.SetColor("_Color", Color.white);
			}
			enemyUnitVO.real_hp	= real_hp;
		}

		/// <summary>
		/// オブジェクトのアクティブ設定をします
		/// </summary>
		public void SetObjectActive(bool active){
			gameObject.SetActive(active);
			unitName.gameObject.SetActive(active);
			hpGauge.gameObject.SetActive(active);
			gaugeGroup.gameObject.SetActive(active);
			shaked.SetActive(active);
		}
		
		/// <summary>
		/// 変身のために敵を非表示にする処理。
		/// シェイクを無効にし、移動コルーチンを停止させる必要がある。
		/// </summary>
		public void HideForMutate() {
			shaked.SetActive(false);
			// シェイクを止める
			SetMode (MODE.BATTLE_DEAD_END);
		}

		/// <summary>
		/// 攻撃モーション終了時の処理
		/// </summary>
		public override void OnMotionFinish()
		{
			base.OnMotionFinish ();
			_unitMovieClip.GotoAndPlay(EnemyMovieClip.MotionLabel.astay_f.ToString(), true);
		}
		

		/// <summary>
		/// 新形式の同期処理 S-118 対応
		/// </summary>
		/// <param name="a_unit">新フォーマット同期情報</param>
		public override void SyncUnit(Jalriren.Battle.BattleInfo.Unit a_unit, bool a_fromSync) {
			int newHP = a_unit.real_hp;
			// pos 0 in the incoming data leaves the stored position unchanged.
			if(a_unit.pos != 0) enemyUnitVO.pos = a_unit.pos;

			// From a sync, real_hp takes the new value outright; otherwise a jump from 0 to
			// positive battle HP is treated as a revive.
			if (a_fromSync) {
				enemyUnitVO.real_hp = newHP;
			} else {
				if (enemyUnitVO.battle_real_hp == 0 && newHP > 0) {
					Utils.Log ("リレイズ処理 enemyUnitVO.battle_real_hp = " + enemyUnitVO.battle_real_hp + " a_unit.real_hp = " + newHP);
					Reraise (newHP);
				}
			}
			
			enemyUnitVO.battle_real_hp = newHP;
			
			enemyUnitVO.real_barrier_hp = a_unit.real_barrier_hp;
			enemyUnitVO.max_barrier_hp = a_unit.max_barrier_hp;
			
			// real_hp is only ever raised here: with real 500, a new battle HP of 450 leaves it at
			// 500, while 600 lifts it to 600.
			if (enemyUnitVO.real_hp < enemyUnitVO.battle_real_hp) {
				enemyUnitVO.real_hp = enemyUnitVO.battle_real_hp;
			}
			
			enemyUnitVO.max_hp		= a_unit.max_hp;
			enemyUnitVO.real_mp		= a_unit.real_mp;
			enemyUnitVO.max_mp		= a_unit.max_mp;
			// An incoming 0 keeps the previous hate target rather than clearing it.
			if (a_unit.hate_unit_id != 0) {
				enemyUnitVO.hate_unit_id = a_unit.hate_unit_id;
			}
			
			// The base class runs last, after enemyUnitVO holds the new values.
			base.SyncUnit(a_unit, a_fromSync);
		}

		// バフ付加通知
		public override void BuffNotify (Buff a_info){
			base.BuffNotify(a_info);
			
			if(HasBuff(14))		DeleteStanceEffect();
			
			// アイコン表示
			if( _buffFrame != null) _buffFrame.BuffNotify(a_info);
		}
		
		// バフチェック
		public override void BuffCheck()
		{
		}

		/**
		 * ゲームシーン開始時に配置位置を設定して攻撃中の親モーションを設定する。
		 */
		public void SetInitPosition ()
		{
			transform.localPosition = _unitPositions [enemyUnitVO.pos];
			_unitMovieClip.GotoAndPlay(EnemyMovieClip.MotionLabel.astay_f.ToString(), true);
		}

		/// <summary>
		/// エフェクトをつける
		/// </summary>
		public override void SetEffect(string a_name) {
			GameObject go = AddEffect (a_name, 0);
			// With no effect created, nothing happens; otherwise the effect clears and destroys
			// itself after playing once.
			if (go == null) return;
			if (enemyUnitVO.size == "l") {
				go.transform.localPosition = new Vector3(0, 1, 0);
				go.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			}
			EffectMovieClip mc = go.GetComponent <EffectMovieClip>();	
			mc.GotoAndPlay(EffectMovieClip.MotionLabel, false, 1, () => {
				mc.Clear();
				Destroy(go);
			});
		}

		/// <summary>
		/// 石化状態になるための関数
		/// </summary>
		protected override void StartStone() {
			(_unitMovieClip as EnemyMovieClip).SetStoneMaterial();
			SetMode(MODE.LOOP);
		}
		
		/// <summary>
		/// 石化状態を終了するための関数
		/// </summary>
		protected override void StopStone() {
			(_unitMovieClip as EnemyMovieClip).SetDefaultMaterial();
		}

		/// <summary>
		/// 敵を出現させる
		/// </summary>
		public void GushFadeIn() {
			GoTweenConfig config = new GoTweenConfig();
			config.materialColor(Color.white, "_Color");
			EnemyMovieClip mclip = shaked.GetComponent<EnemyMovieClip>();
			// Starts fully transparent, then tweens _Color to white over 2 seconds.
			mclip.material.color = Color.clear;
			_fadeTween = Go.to(mclip.material, 2, config);
			// The completion handler re-enables the tint and clears _fadeTween, which lets
			// StartMask and StopMask work again.
			_damageColorEffect.StopNearDeath();
			_damageColorEffect.enabled = false;
			_fadeTween.setOnCompleteHandler(t => {
				_fadeTween.destroy();
				_fadeTween = null;
				_damageColorEffect.enabled = true;
			});
			if(gushEffect != null) gushEffect.gameObject.SetActive(true);
		}

		/// <summary>
		/// バリア付きの敵をバリア状態を解除させる
		/// </summary>
		public void BreakAbilityBarrier() {
			SoundManager.Instance.PlaySE("walldamage01");
            if (_barrierEffectRT != null) {
                Destroy(_barrierEffectRT.gameObject);
            }
			// The break effect is placed one unit up and destroyed after 2 seconds, while the
			// persistent barrier effect above is removed.
			RectTransform breakEffectRT = Instantiate(_battleUnitManager.effectPrefabAsset.breakBarrierPrefab).transform as RectTransform;
			breakEffectRT.SetParent(transform, false);
			breakEffectRT.anchoredPosition = new Vector2(0, 1);
			Destroy(breakEffectRT.gameObject, 2);
		}
		
		protected override void DeadFadeOut(Action callback) {
			Debug.logger.LogWarning("Warning", "[EnemyBattleUnit.DeadFadeOut]" + unitVOBase.name);
			
			// 石化状態を解く
			(_unitMovieClip as EnemyMovieClip).SetDefaultMaterial();
			
			// 演出
			StartCoroutine(DropItem()); // ドロップ演出
			DeleteStanceEffect(); //スタンスエフェクトの削除
			CreateDefeatEffect(); // 煙を出す
			StopStone(); // 石化を解く
			if (enemyUnitVO.size == "l") {
				SoundManager.Instance.PlaySE("bossdead");
			} else {
				SoundManager.Instance.PlaySE("enemydead");
			}
			
			// _buffFrame is created in Initialize, so this relies on Initialize having run.
			_buffFrame.Clear(); //バフの削除
			_damageColorEffect.StopNearDeath();
			_damageColorEffect.enabled = false;
			enemyUnitVO.targeted = false; // 消される敵をターゲットにする事はできない
			targetCursorGO.SetActive(false);
			// A fade-in that is still running is destroyed, so it does not compete with the 0.5
			// second fade to clear below.
			if (_fadeTween != null) {
				_fadeTween.destroy();
				_fadeTween = null;
			}
			
			// HUDの更新
			_battleUnitManager.uiManager.DecrimentEnemyNum();
			
			// フェードアウト演出
			GoTweenConfig config = new GoTweenConfig();
			config.materialColor(Color.clear, "_Color");
			// Only after the fade finishes are the name, gauges and clip hidden and the callback
			// invoked.
			config.onComplete(tween => { // フェードアウトが終わった後の処理
				tween.autoRemoveOnComplete = true;
				unitName.gameObject.SetActive(false); // ユニット名を非表示
				hpGauge.gameObject.SetActive(false); // HPゲージを非表示
				gaugeGroup.SetActive(false);
				shaked.SetActive(false); // ユニットを非表示にする
				// すべての演出が終わった時の処理
				if (callback != null) callback();
			});
			EnemyMovieClip clip = shaked.GetComponent<EnemyMovieClip>();
			Go.to(clip.material, 0.5f, config);
		}
		
		private void CreateDefeatEffect() {
			GameObject prefab;
			if (enemyUnitVO.size == "l") {
				prefab = Instantiate(_battleUnitManager.effectPrefabAsset.bossDefeatPrefab);
			} else {
				prefab = Instantiate(_battleUnitManager.effectPrefabAsset.enemyDefeatPrefab);
			}
			prefab.transform.SetParent(transform, false);
			prefab.transform.localPosition = new Vector3(0.0f, 0.5f, 0.0f);
		}
		
		/// <summary>
		/// ドロップアイテム演出, 倒されたら呼んでください
		/// </summary>
		/// <returns></returns>
		private IEnumerator DropItem() {
			// Money is reported at once; each item is spawned under canvasTra and animated by
			// EnemyDropItem.Create.
			_battleUnitManager.uiManager.OnDropMoney(this);
			List<EnemyDropItem> createdDropItem = new List<EnemyDropItem>();
			for (int i = 0; i < dropItemNum; i++) {
				EnemyDropItem dropItem = Instantiate(dropItemGO).GetComponent <EnemyDropItem>();
				dropItem.transform.SetParent(canvasTra, false);
				dropItem.Create();
				createdDropItem.Add(dropItem);
			}
			// With at least one item, three sounds play over 2 seconds (1.25 + 0.75), then each
			// item goes to the UI manager; with none, the coroutine ends after the money call.
			if (dropItemNum > 0) {
				_battleUnitManager.dropSE02.PlaySE();
				yield return new WaitForSeconds(1.25f);
				_battleUnitManager.dropSE03.PlaySE();
				yield return new WaitForSeconds(0.75f);
				_battleUnitManager.dropSE01.PlaySE();
				foreach (EnemyDropItem dropItem in createdDropItem) {
					_battleUnitManager.uiManager.OnDropItem(dropItem);
				}
			}
		}
		
		protected override void SyncRealHpWithBattleRealHp() {
			// Overwrites real_hp with battle HP even when real_hp is higher.
			enemyUnitVO.real_hp = enemyUnitVO.battle_real_hp;
		}
	}
}
