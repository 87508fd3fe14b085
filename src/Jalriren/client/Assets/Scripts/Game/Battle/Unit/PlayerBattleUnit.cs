/*
 * Drives a player-side battle unit. It places the unit in one of nine party slots and loads its
 * movie clip either from cache or asynchronously; once the clip is ready it builds its
 * PlayerBattleUnitInfo and buff frame. Each frame it refreshes buffs, the hate icon, the ATB
 * timer, the HP/MP gauges and which way the clip faces. Server syncs copy HP, MP, SP and ATB
 * values into the shared UnitVO and can trigger a reraise. Walking, attacks, magic and jumps are
 * Go tweens around the base position set by SetInitPosAndScale.
 */
using System;
using Jalriren.VO;
using Jalriren.Core.AssetBundle;
using Jalriren.SwfMovieClip;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Jalriren.Battle.BattleInfo;
using Jalriren.Util;
using Jalriren.Battle.UI;
using System.Collections.Generic;
using Jalriren.Core;

namespace Jalriren.Battle.Unit {
	public class PlayerBattleUnit : BattleUnitBase {
		/// <summary>
		/// Indexed by partyOrder * 3 + partyUnitIndex in SetInitPosAndScale, giving three slots for
		/// each of three party orders.
		/// </summary>
		public readonly static Vector3[] _unitPositions = { 
			new Vector3(-7.0f, -2.0f, -5.0f), 
			new Vector3(0.0f, -2.0f, -6.0f), 
			new Vector3(7.0f, -2.0f, -5.0f), 
			new Vector3(8.5f, -2.0f, 22.5f), 
			new Vector3(9.5f, -2.0f, 17.5f), 
			new Vector3(10.5f, -2.0f, 12.5f), 
			new Vector3(-8.5f, -2.0f, 22.5f), 
			new Vector3(-9.5f, -2.0f, 17.5f), 
			new Vector3(-10.5f, -2.0f, 12.5f),
		};

		/// <summary>
		/// Parallel to _unitPositions: the same index picks the scale applied to the parent
		/// transform.
		/// </summary>
		public readonly static float[] _unitScales = { 
			3.5f, 3.5f, 3.5f,
			2.25f, 2.5f, 2.75f,
			2.25f, 2.5f, 2.75f
		};

		public GameObject shaked;
		public int party_index;
		public int party_unit_index;
		
		protected UnitVO _unitVO;
		/// <summary>
		/// Stays -1 until SetInitPosAndScale runs; SetEffect passes it to AddEffect.
		/// </summary>
		protected int _partyOrder = -1;

		/// <summary>
		/// Home position for every tween; it is zero until SetInitPosAndScale sets it.
		/// </summary>
		private Vector3 _basePosition;
		private BattleBuffFrame _buffFrame;
		public PlayerBattleUnit() :base(){
		}

		public UnitVO unitVO{
			get{ return _unitVO; }
		}
		
		public BattleATB  battleATB{
			get;
			protected set;
		}

		public PlayerBattleUnitInfo info {
			get;
			protected set;
		}

		/// <summary>
		/// Invoked after SyncUnit copies server values and after SyncRealHpWithBattleRealHp, so
		/// listeners see updated HP.
		/// </summary>
		public System.Action onSyncUnit{
			get;
			set;
		}

		public int partyOrder {
			get { return _partyOrder; }
		}

		/// <summary>
		/// These motion labels pick the front or back variant of the chip through isShowFrontChip.
		/// </summary>
		private string walkMotion{
			get{
				return isShowFrontChip() ? "walk_f" : "walk_b";
			}
		}
		private string downMotion{
			get{
				return isShowFrontChip() ? "down_f" : "down_b";
			}
		}
		
		private string attackMotion{
			get{
				return isShowFrontChip() ? "attack_f" : "attack_b";
			}
		}
		
		private string magicMotion{
			get{
				return isShowFrontChip() ? "magic_f" : "magic_b";
			}
		}
		
		protected override void Awake() {
			base.Awake ();
			_mpGauge = this.transform.FindDeep ("MpGauge", true).FindDeep ("GaugeImage", false).GetComponent<Image> ();  
			_highHateIcon = this.transform.FindDeep ("HighHateIcon", true).GetComponent<Image> ();
		}

		/// <summary>
		/// Stores the manager and VO and adds the damage-color and billboard components. It then
		/// picks the clip type by player_unit_flg: HeroineMovieClip for player units,
		/// ShikihimeMovieClip otherwise.
		/// </summary>
		public virtual void Initialize(BattleUnitManager a_battleUnitManager, GameObject a_parentGO, UnitVO a_unitVO){
			_battleUnitManager = a_battleUnitManager;
			_battleSkillWord = this.transform.FindDeep ("BattleSkillWord", true).GetComponent<BattleSkillWord> ();
			_popNumEmitter.Init (_battleUnitManager.battleNumAsset);
			_damageColorEffect = this.gameObject.AddComponent<DamageColorEffect>();
			
			this.gameObject.AddComponent<CameraBillboard>();
			_parentGO = a_parentGO;
			_unitVO = a_unitVO;
			this.unitVOBase = a_unitVO;

			// With a cached chip asset, the clip initializes at once and OnInit runs
			// synchronously. Otherwise InitMovieClip loads the asset and OnInit runs later, so
			// info and buffFrame stay null until then.
			GameObject gameObject = BattleAssets.Instance.GetAsset<GameObject>(a_unitVO.chip_path);
			if (a_unitVO.player_unit_flg) {
				_unitMovieClip = this.gameObject.AddComponent<HeroineMovieClip> ();
				if (gameObject == null) {
					InitMovieClip (_unitMovieClip, a_unitVO);
				} else {
					_unitMovieClip.Initialize (gameObject.GetComponent<MovieClipAsset> ());
					OnInit (_unitMovieClip);
				}
			} else {
				_unitMovieClip = this.gameObject.AddComponent<ShikihimeMovieClip> ();
				if (gameObject == null) {
					InitMovieClip (_unitMovieClip, a_unitVO);
				} else {
					_unitMovieClip.Initialize (gameObject.GetComponent<MovieClipAsset> ());
					OnInit (_unitMovieClip);
				}
			}

			// Units outside the first order party draw on the BehindCharacter sorting layer.
			var parentRenderer = transform.GetComponentInChildren<Renderer>();
			if (parentRenderer != null && !a_unitVO.in_first_order_party)
				parentRenderer.sortingLayerName = "BehindCharacter";
		}

		/// <summary>
		/// Stores the loaded asset in BattleAssets first, so later units with the same chip_path
		/// find it cached. The callback reads assets[0], so the load must return the requested
		/// chip.
		/// </summary>
		private void InitMovieClip(UnitMovieClip mc, UnitVO a_unitVO){
			AssetBundleManager.Instance.LoadAssetsAsync (new string[]{a_unitVO.chip_path}, (UnityEngine.Object[] assets) => {
				BattleAssets.Instance.SetAsset(a_unitVO.chip_path, assets[0]);
				GameObject go = BattleAssets.Instance.GetAsset<GameObject>(a_unitVO.chip_path);
				mc.Initialize (go.GetComponent<MovieClipAsset> ());
				this.OnInit (mc);
			}, true);
		}
		
		public BattleBuffFrame buffFrame{
			get{ return _buffFrame;}
		}

		/// <summary>
		/// Builds info and wires the buff frame to info.OnBuffNotify, which BuffNotify feeds. It
		/// starts the looping walk and activates the unit only if its id is among the current
		/// battle's p_active_unitVOs.
		/// </summary>
		public void OnInit(UnitMovieClip unitMovieClip){
			info = new PlayerBattleUnitInfo (this);

			BattleUnit battleUnit = _parentGO.GetComponent<BattleUnit>();
			if(battleUnit == null)
				Debug.logger.LogError("Error", "[PlayerBattleUnit.OnInit] not found BattleUnit component");
			_buffFrame = new BattleBuffFrame(_battleUnitManager.buffIconAsset, battleUnit.buffParentGO);
			info.OnBuffNotify += _buffFrame.BuffNotify;

			unitMovieClip.GotoAndPlay (walkMotion, true, 1.0f);
			unitMovieClip.reverse = true;

			var isActive = App.core.currentBattleVO.p_active_unitVOs.Any(
				unitdVO => unitdVO.id == info.id);
			gameObject.SetActive(isActive);
		}

		/// <summary>
		/// Stops and disposes the clip and the buff frame, then disposes info; all of these
		/// references are cleared.
		/// </summary>
		public override void Destructor(){
			base.Destructor ();
			_unitMovieClip.Stop ();
			_unitMovieClip.Dispose ();
			_unitMovieClip = null;
			_unitVO = null;
			_mpGauge = null;
			_buffFrame.Dispose ();
			_buffFrame = null;
			
			if(info != null){
				info.Dispose();
			}
			info = null;	
		}
		
		/// <summary>
		/// Returns early while the clip is still loading, because info is only created in OnInit.
		/// </summary>
		protected override void Start()	{
			if(info == null){
				return;
			}
			// Gauges show battle_real_hp over max_hp and real_mp over max_mp; for example, 450/600
			// fills 0.75.
			this._hpGauge.fillAmount = (float)info.battle_real_hp / (float)info.max_hp;
			this._mpGauge.fillAmount = (float)info.real_mp / (float)info.max_mp;
		}
		
		protected override void Update(){
			base.Update();
			if(_buffFrame != null){
				_buffFrame.Update();
			}
			// ステータスゲージの更新
			UpdateHateIcon();
			if (battleATB != null) {
				battleATB.UpdateATB();
			}
			if(info != null && _hpGauge != null && _mpGauge != null){
				this._hpGauge.fillAmount = (float)info.battle_real_hp / (float)info.max_hp;
				this._mpGauge.fillAmount = (float)info.real_mp / (float)info.max_mp;
			}

			// Facing is only updated once the clip exists.
			if (_unitMovieClip == null) {
				return;
			}

			// With no target or a player target, a unit on the left half of the viewport (x < 0.5)
			// is reversed. With an enemy target, a unit left of that enemy on screen is reversed,
			// and one at or right of it is not.
			Vector3 pos = Camera.main.WorldToViewportPoint(this.transform.position);
			BattleUnitBase currentTarget = _battleUnitManager.GetComponent<TargetManager>().currentTarget;
			if (currentTarget == null) {
				if (pos.x < 0.5f) {
					_unitMovieClip.reverse = true;
				} else {
					_unitMovieClip.reverse = false;
				}
			} else if (currentTarget is PlayerBattleUnit) {
				if (pos.x < 0.5f) {
					_unitMovieClip.reverse = true;
				} else {
					_unitMovieClip.reverse = false;
				}
			} else if (currentTarget is EnemyBattleUnit) {
				Vector3 targetPos = Camera.main.WorldToViewportPoint(currentTarget.transform.position);
				if (pos.x - targetPos.x < 0.0f) {
					_unitMovieClip.reverse = true;
				} else {
					_unitMovieClip.reverse = false;
				}
			}
		}

		// ヘイトアイコンの更新
		private void UpdateHateIcon(){
			if (_battleUnitManager == null) {
				return;
			}
			if (unitVO == null) {
				return;
			}
			if (_highHateIcon == null) {
				return;
			}
			// Sets unitVO.hate when the unit's id is in the manager's high-hate list, and changes
			// the icon only when its active state differs.
			List<int> highHateUnitIds = _battleUnitManager.GetHighHateUnitIds ();
			if (highHateUnitIds == null) {
				return;
			}
			unitVO.hate = highHateUnitIds.Any (id => unitVO.id == id);
			// 表示切り替え
			if( _highHateIcon.gameObject.activeSelf != unitVO.hate ){
				_highHateIcon.gameObject.SetActive(unitVO.hate);
			}
		}

		// 表示
		public void ShowHateIcon(){
			_highHateIcon.gameObject.SetActive(
				true
			);
		}

		// 非表示
		public void HideHateIcon(){
			_highHateIcon.gameObject.SetActive(
				false
			);
		}

		/// <summary>
		/// Plays the effect once, then clears its clip and destroys it; nothing happens if
		/// AddEffect returns null.
		/// </summary>
		public override void SetEffect(string a_name){
			GameObject effect = AddEffect (a_name, _partyOrder);
			if(effect == null){
				return;
			}

			EffectMovieClip mc = effect.GetComponent<EffectMovieClip>();
			mc.GotoAndPlay (EffectMovieClip.MotionLabel, false, 1.0f, () => {
				mc.Clear();
				GameObject.Destroy(effect);      
			});
		}

		/// <summary>
		/// HP going from 0 to above 0 counts as a reraise. The check runs before battle_real_hp is
		/// overwritten, so the old value is still visible.
		/// </summary>
		public override void SyncUnit(Jalriren.Battle.BattleInfo.Unit a_unit, bool a_fromSync){
			int new_real_hp = a_unit.real_hp;
			if (_unitVO.battle_real_hp == 0 && new_real_hp > 0) {
				Utils.Log("リレイズ処理 unitVO.battle_real_hp = " + _unitVO.battle_real_hp + " a_unit.real_hp = " + new_real_hp, Utils.LogLevel.INFO, false);
				Reraise (new_real_hp);
			}
			_unitVO.battle_real_hp = new_real_hp;

			// Here real_hp is only raised, never lowered: with real_hp 300 and a new
			// battle_real_hp 350 it becomes 350, while with 400 it stays 400.
			if (_unitVO.real_hp < _unitVO.battle_real_hp) {
				_unitVO.real_hp = _unitVO.battle_real_hp;
			}
			unitVO.max_hp 		= a_unit.max_hp;
			unitVO.real_mp 		= a_unit.real_mp;
			unitVO.max_mp 		= a_unit.max_mp;
			_unitVO.sp 			= a_unit.sp;
			_unitVO.until_next_turn = a_unit.until_next_turn;
			_unitVO.atb_total_msec = a_unit.atb_total_msec;

			// The ATB timer refresh picks up the new atb_total_msec.
			if (battleATB != null) {
				battleATB.UpdateATBTimer ();
			}

			if(a_unit.ability_info != null){
				AbilityInfo(a_unit.ability_info);
			}

			// Listeners run before base.SyncUnit.
			if(onSyncUnit != null){
				onSyncUnit.Invoke();
			}
			
			base.SyncUnit (a_unit, a_fromSync);
		}

		/// <summary>
		/// Updates cooldowns of abilities the VO knows and skips unknown codes. A nonzero left_msec
		/// gets 100 added and is capped at recast_sec * 1000: 2950 with recast_sec 3 becomes 3050,
		/// then 3000. Zero stays zero.
		/// </summary>
		public virtual void AbilityInfo(List<Jalriren.Battle.BattleInfo.Ability> a_ability_infos){
			foreach(Jalriren.Battle.BattleInfo.Ability abilityInfo in a_ability_infos){
				int code = abilityInfo.code;

				ActiveAbilityVO activeAbilityVO = _unitVO.GetActiveAbilityVO(code);
				if( activeAbilityVO == null ){
					continue;
				}
				int left_msec =  abilityInfo.left_msec;
				if(left_msec == 0){
					activeAbilityVO.left_msec = 0;
				}else{
					activeAbilityVO.left_msec = left_msec + 100;
					if(activeAbilityVO.left_msec >= (activeAbilityVO.recast_sec * 1000)){
						activeAbilityVO.left_msec = (activeAbilityVO.recast_sec * 1000);
					}
				}
			}
		}

		public override void Action(Jalriren.Battle.BattleInfo.ActionInfo a_info, bool a_after_battle_recover){
			base.Action (a_info, a_after_battle_recover);
			// Clears action_inquiry after the base action has run.
			_unitVO.action_inquiry = false;
		}

		public override bool IsStartToWalk(){
			return true;
		}
		
		/// <summary>
		/// Steps 0.15 sideways, with the sign taken from reverse, and 0.15 forward in z from
		/// _basePosition over 0.1 s, then calls onFinish.
		/// </summary>
		public override void WalkForward(Action onFinish){
			float targetWidth = _unitMovieClip.reverse ? 0.15f : -0.15f;
			GoTween targetTween = (GoTween)Go.to(this._unitMovieClip.transform.parent, 0.1f, 
			                                     new GoTweenConfig().localPosition(new Vector3(_basePosition.x + targetWidth, _basePosition.y, _basePosition.z + 0.15f)));
			targetTween.setOnCompleteHandler((tween) => {
				onFinish();
			});
		}
		
		/// <summary>
		/// The attack motion plays once. The walk loop then resumes, and AttackBack returns the
		/// unit home before onAttackBackFinish runs.
		/// </summary>
		protected override void Attack (Action onAttackBackFinish){
			_unitMovieClip.GotoAndPlay (attackMotion, false, 1.0f, () => {
				_unitMovieClip.GotoAndPlay (walkMotion, true, 1.0f);
				this.AttackBack (onAttackBackFinish);
			});
		}
		
		/// <summary>
		/// Magic has no step forward, so onFinish runs as soon as the walk loop resumes.
		/// </summary>
		public override void Magic(Action onFinish){
			_unitMovieClip.GotoAndPlay (magicMotion, false, 1.0f, () => {
				_unitMovieClip.GotoAndPlay (walkMotion, true, 1.0f);
				onFinish();
			});
		}

		public override void Ability(Action onAttackBackFinish){
			_unitMovieClip.GotoAndPlay (attackMotion, false, 1.0f, () => {
				_unitMovieClip.GotoAndPlay (walkMotion, true, 1.0f);
				this.AttackBack (onAttackBackFinish);
			});
		}
		
		/// <summary>
		/// Tweens back to _basePosition in 0.1 s; the walk loop starts right away without waiting
		/// for the tween.
		/// </summary>
		protected override void AttackBack(Action onFinish){
			GoTweenConfig conf = new GoTweenConfig();
			conf.localPosition(this._basePosition);
			
			GoTween backTween = (GoTween)Go.to(this._unitMovieClip.transform.parent, 0.1f, conf);
			backTween.setOnCompleteHandler((tween) =>{
				onFinish();
			});
			
			_unitMovieClip.GotoAndPlay (walkMotion, true, 1.0f);
		}
		
		/// <summary>
		/// The chain moves 0.1 s up to base + (0,2,1), then 0.1 s down to base + (0,0,2) ending in
		/// the down motion. After a 0.25 s pause it rises for 0.2 s to base + (0,10,0.5) as the
		/// magic motion and jump effect start. Motions play at speed 10, and the unit stays raised
		/// until CancelJump.
		/// </summary>
		public override void Jump(){
			Transform trans = _unitMovieClip.transform.parent;
			GoTweenChain chain = new GoTweenChain();

			_unitMovieClip.GotoAndPlay(magicMotion, false, 10.0f);
			
			GoTween upTween = Go.to(trans, 0.10f, new GoTweenConfig().localPosition(_basePosition + new Vector3(0, 2, 1)));
			
			upTween.easeType = GoEaseType.CubicOut;
			
			GoTween downTween = Go.to(trans, 0.10f, new GoTweenConfig().localPosition(_basePosition + new Vector3(0, 0, 2)));
			
			upTween.easeType = GoEaseType.CubicIn;
			downTween.setOnCompleteHandler((t) =>{
				_unitMovieClip.GotoAndPlay(downMotion, false, 10.0f);
			});
			
			GoTween attackTween = Go.to(trans, 0.2f, new GoTweenConfig().localPosition(_basePosition + new Vector3(0, 10, .5f)));
			attackTween.setOnBeginHandler((t) =>{
				_unitMovieClip.GotoAndPlay(magicMotion, false, 10.0f);
				this.CreateJumpEffect();
			});
			attackTween.easeType = GoEaseType.QuintOut;
			
			chain.append(upTween);
			chain.append(downTween);
			chain.appendDelay(0.25f);
			chain.append(attackTween);
			
			chain.play();
			
			chain.setOnCompleteHandler((tween) =>{
				tween.destroy();
			});
		}
		
		/// <summary>
		/// Returns to _basePosition over 0.2 s and switches back to MODE.LOOP.
		/// </summary>
		public override void CancelJump(){
			Transform trans = _unitMovieClip.transform.parent;
			GoTween attackTween = Go.to(trans, 0.2f, new GoTweenConfig().localPosition(_basePosition));
			attackTween.easeType = GoEaseType.QuintOut;
			SetMode(MODE.LOOP);
			
			attackTween.setOnCompleteHandler((tween) => {
				tween.destroy();
			});
			
			attackTween.play();
		}
		
		/// <summary>
		/// Spawns the jump effect under the manager at this unit's world position.
		/// </summary>
		private void CreateJumpEffect(){
			GameObject go = (GameObject)GameObject.Instantiate(this._battleUnitManager.effectPrefabAsset.jumpPrefab);
			go.transform.SetParent(_battleUnitManager.transform, false);
			go.transform.position = this.transform.position;
		}
		
		public override void WinMotion(Action onFinish){
			_unitMovieClip.GotoAndPlay (GetMotionName("win_f"), false, 1.0f, onFinish);
		}
		
		/// <summary>
		/// Player units use a job-specific label, so "win_f" with job_kind 3 gives "win_f_3"; other
		/// units use the label as given.
		/// </summary>
		private string GetMotionName(string a_preStr){
			if(_unitVO.player_unit_flg) {
				return a_preStr + "_" + _unitVO.job_kind;
			} else {
				return a_preStr;
			}
		}

		/// <summary>
		/// Base handling runs first. The buff is then forwarded through info to the buff frame once
		/// OnInit has wired it.
		/// </summary>
		public override void BuffNotify(Buff a_info){
			base.BuffNotify (a_info);
			if (info != null) {
				if (info.OnBuffNotify != null) {
					info.OnBuffNotify (a_info);
				}
			}
		}

		/// <summary>
		/// The index is partyOrder * 3 + partyUnitIndex, and both values must keep it within 0..8.
		/// Order 1, unit 2 gives index 5, position (10.5, -2, 12.5) and scale 2.75. With
		/// mainPartyNumIsOne and order 0, position 1 is used, but the scale still comes from the
		/// original index.
		/// </summary>
		public void SetInitPosAndScale(int partyOrder, int partyUnitIndex, bool mainPartyNumIsOne = false) {
			int index = partyOrder * 3 + partyUnitIndex;
			Vector3 posVec = _unitPositions [index];
			if (mainPartyNumIsOne && partyOrder == 0) {
				posVec = _unitPositions[1];
			}
			this._basePosition = new Vector3( posVec.x, posVec.y, posVec.z );
			this.transform.parent.localPosition = _basePosition;

			this.transform.parent.localScale = Vector3.one * _unitScales[index];
			
			_partyOrder = partyOrder;
		}
		
		/// <summary>
		/// True below 30% of max HP: 29/100 gives 0.29 and returns true, while 30/100 returns
		/// false.
		/// </summary>
		public override bool IsNearDeath(){
			float rev = (float)_unitVO.real_hp / (float)_unitVO.max_hp;
			return rev < 0.3f;
		}

		/// <summary>
		/// Stone shows the down motion with the stone material and holds MODE.STONE_LOOP until
		/// StopStone restores the walk loop and default material.
		/// </summary>
		protected override void StartStone() {
			this._unitMovieClip.GotoAndPlay("down_" + (isShowFrontChip() ? "f" : "b"), false, 1.0f);
			this._unitMovieClip.SetStoneMaterial();
			SetMode(MODE.STONE_LOOP);
		}

		protected override void StopStone() {
			SetMode(MODE.LOOP);
			this._unitMovieClip.GotoAndPlay("walk_" + (isShowFrontChip() ? "f" : "b"), true, 1.0f);
			this._unitMovieClip.SetDefaultMaterial();
		}

		/// <summary>
		/// Clears buffs and hides the party effect and near-death tint. It then fades _Color to
		/// half alpha linearly over 2 s, and the down motion and callback run when the fade ends.
		/// </summary>
		protected override void DeadFadeOut (System.Action callback) {
			Debug.logger.LogWarning("Warning", "[PlayerBattleUnit.DeadFadeOut]" + unitVOBase.name);

			// バフは除去しておく
			_buffFrame.Clear ();
			
			OwnPartyEffect ownPartyEffect = this._parentGO.GetComponent<OwnPartyEffect>();
			if(ownPartyEffect != null){
				ownPartyEffect.Hide();
			}
			
			// HPチェック
			this._damageColorEffect.StopNearDeath ();			
			this._damageColorEffect.enabled = false;
			
			// フェードアウト処理
			GoTweenConfig conf = new GoTweenConfig();
			conf.setEaseType(GoEaseType.Linear);
			conf.materialColor(new Color(1.0f, 1.0f, 1.0f, 0.5f), "_Color");
			conf.onComplete((tween) => {

				this._unitMovieClip.GotoAndPlay("down_" + (isShowFrontChip() ? "f" : "b"), false, 1.0f, () => {
				});

				if(callback != null){
					callback.Invoke();
				}
			});
			
			// The color is reset to white first so the fade starts from full opacity.
			MeshRenderer renderer = this.GetComponent<MeshRenderer>();
			renderer.material.color = Color.white;
			Go.to(renderer.material, 2f, conf);
		}

		/// <summary>
		/// Undoes DeadFadeOut: it restores white, resumes walking, shows the party effect and sets
		/// real_hp. SyncUnit calls this before storing the new battle_real_hp.
		/// </summary>
		public override void Reraise (int real_hp){
			base.Reraise (real_hp);
			// リレイズ復活エフェクト(すでにフェードアウト済みの場合はここに入ってくる)
			MeshRenderer renderer = this.GetComponent<MeshRenderer>();
			renderer.material.color = Color.white;

			this._unitMovieClip.GotoAndPlay("walk_" + (isShowFrontChip() ? "f" : "b"), true, 1.0f);
			
			OwnPartyEffect ownPartyEffect = this._parentGO.GetComponent<OwnPartyEffect>();
			if(ownPartyEffect != null){
				ownPartyEffect.Show();
			}

			_unitVO.real_hp = real_hp;
		}

		/// <summary>
		/// Activates the unit. A living unit enters battle with start_f and then the walk loop; a
		/// dead one is shown lying down at half alpha.
		/// </summary>
		public void InSet(){
			Debug.logger.Log("[PlayerBattleUnit.InSet] playerName:" + _unitVO.player_name + " name:" + _unitVO.name);
			this.gameObject.SetActive (true);

			if(unitVO.alive){
				this.SetInBattle();
				// 出現モーション
				_unitMovieClip.GotoAndPlay("start_f", false, 1, () => {
					// 出現終了
					_unitMovieClip.GotoAndPlay(walkMotion, true, 1.0f);
				});
			} else {
				// 直接登場ならば死亡状態で処理終了
				_unitMovieClip.GotoAndPlay("down_" + (isShowFrontChip() ? "f" : "b"), false, 1.0f);
				_unitMovieClip.GetComponent<MeshRenderer>().material.color = new Color(1,1,1,0.5f);
			}
		}

		/// <summary>
		/// Squashes the clip to (0,2,1) with BackIn and fades it to transparent grey over 0.4 s. On
		/// completion, scale and color are restored before deactivation, so a later InSet shows the
		/// unit normally.
		/// </summary>
		public void OutSet(){
			Debug.logger.Log("[PlayerBattleUnit.OutSet] playerName:" + _unitVO.player_name + " name:" + _unitVO.name);
			GoTweenConfig conf = new GoTweenConfig();
			conf.setEaseType(GoEaseType.BackIn);
			conf.scale(new Vector3(0f, 2.0f, 1.0f));
			conf.materialColor(new Color(0.5f, 0.5f, 0.5f, 0.0f),"_Color");
			conf.onComplete((tween) => {
				_unitMovieClip.transform.localScale = new Vector3(1, 1, 1);
				_unitMovieClip.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
				this.gameObject.SetActive(false);
			});
			Go.to(_unitMovieClip.transform, 0.4f, conf);
		}

		public void KnockbackSet(){
			Debug.logger.Log("PlayerBattleUnit.KnockBackSet playerName:" + _unitVO.player_name + "name:" + _unitVO.name);
			this.gameObject.SetActive (false);
		}

		/// <summary>
		/// Copies battle_real_hp into real_hp, unlike SyncUnit, which only raises real_hp, then
		/// notifies listeners.
		/// </summary>
		protected override void SyncRealHpWithBattleRealHp() {
			_unitVO.real_hp = _unitVO.battle_real_hp;
			if(onSyncUnit != null){
				onSyncUnit.Invoke();
			}
		}

		/// <summary>
		/// The front chip is shown when the world z is at least 5.
		/// </summary>
		private bool isShowFrontChip() {
			return this.transform.position.z >= 5.0f;
		}

	}
}
