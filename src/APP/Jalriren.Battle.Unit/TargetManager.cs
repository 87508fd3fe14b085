/*
 * Tracks which battle unit is the current target, picked either by tapping the screen or
 * automatically, and keeps the units' targeted flags in step with it. Each frame, Update polls the
 * mouse. A press held past LONGTAP_INTERVAL fires the long-tap listeners, and a release before
 * that toggles the target. Both go through Raycast, which accepts only living enemy units that
 * have a position. Assigning currentTarget changes state, which clears the flag on every ally and
 * enemy record before the new target's own flag is set. An enemy target whose hp falls to zero is
 * replaced by the lowest-hp living enemy.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Util;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.Battle.Unit {

  public class TargetManager : MonoBehaviour {
    //====================================================
    // State
    //====================================================
    public enum State {
      NotTargeted = 1,
      TargetedEnemyUnit = 2,
      TargetedPlayerUnit = 3,
    }
    private State _state;
    public State state {
      get {
        return _state;
      }
      // Every named state clears all marks. The currentTarget setter relies on this running before
      // it flags the new target.
      private set {
        _state = value;
        switch (_state) {
          case State.NotTargeted:
          case State.TargetedEnemyUnit:
          case State.TargetedPlayerUnit:
            this.SetAllOfTargetMark(false);
            break;
          default:
            break;
        }
      }
    }

    //====================================================
    // battleUnit
    //====================================================
    private BattleUnitManager _battleUnitManager;
    private BattleUnitBase _currentTarget;
    public BattleUnitBase currentTarget {
      get {
        return _currentTarget;
      }
      // A null value means NotTargeted and returns before any flag is set. Any unit that is
      // neither an enemy nor a player unit throws.
      private set {
        _currentTarget = value;

        // nullの場合は、NotTargetedにして脱出
        if (_currentTarget == null) {
          this.state = State.NotTargeted;
          return;
        }

        // TargetをEnemyUnitかPlayerUnitのどちらかにする
        if (_currentTarget is EnemyBattleUnit) {
          this.state = State.TargetedEnemyUnit;
        }
        else if (_currentTarget is PlayerBattleUnit) {
          this.state = State.TargetedPlayerUnit;
        }
        else {
          throw new Exception("unknown BattleUnit.");
        }

        // This runs after the state assignment above has cleared every mark, so the new target is
        // left flagged.
        this.currentTarget.unitVOBase.targeted = true;
      }
    }

    //====================================================
    // delegate
    //====================================================
    private Action<BattleUnitBase> _OnClickBattleUnit;
    /// <summary>
    /// Explicit accessors over a private delegate let ClearOnClickBattleUnit drop every subscriber
    /// at once.
    /// </summary>
    public event Action<BattleUnitBase> OnClickBattleUnit {
      add {
        _OnClickBattleUnit += value;
      }
      remove {
        _OnClickBattleUnit -= value;
      }
    }
    public void ClearOnClickBattleUnit() {
      _OnClickBattleUnit = null;
    }

    private Action<BattleUnitBase> _OnLongTapBattleUnit;
    public event Action<BattleUnitBase> OnLongTapBattleUnit {
      add {
        _OnLongTapBattleUnit += value;
      }
      remove {
        _OnLongTapBattleUnit -= value;
      }
    }
    public void ClearOnLongTapBattleUnit() {
      _OnLongTapBattleUnit = null;
    }


    //====================================================
    // param
    //====================================================
    public Vector3 currentTargetPosition;
    /// <summary>
    /// startTime holds the Utils.GetTimer reading at mouse-down. It is compared with
    /// LONGTAP_INTERVAL in the same units.
    /// </summary>
    private int startTime;
    /// <summary>
    /// pressed stays true from mouse-down until the press either becomes a long tap or is released.
    /// This stops one press from firing both a long tap and a click.
    /// </summary>
    private bool pressed;
    private const int LONGTAP_INTERVAL = 400;
    private bool suspend;



    //====================================================
    // MonoBehaviour
    //====================================================
    void Awake() {
      _battleUnitManager = this.GetComponent<BattleUnitManager>();
    }

    void Start() {
    }

    void Update() {
      UpdateMouseEvent();
      UpdateTarget();
    }

    //====================================================
    // function
    //====================================================
    private void UpdateMouseEvent() {
      // Example: press at timer 1000. At 1401 the progress is 401, which is over 400, so OnLongTap
      // fires and pressed is cleared, and the later release does nothing. If the release comes at
      // 1300 instead, pressed is still true and OnClick fires.
      if (this.suspend)
        return;

      // Mouse Down
      if (Input.GetMouseButtonDown(0)) {
        this.startTime = Utils.GetTimer();
        this.pressed = true;

      }

      // Mouse Pressing
      if (pressed) {
        int progress = Utils.GetTimer() - this.startTime;
        if (progress > LONGTAP_INTERVAL) {
          this.OnLongTap();
          this.pressed = false;
          startTime = 0;
        }
      }

      // Mouse Up
      if (Input.GetMouseButtonUp(0)) {
        if (this.pressed) {
          if (this.pressed == true) {
            this.OnClick();
          }
        }
        this.pressed = false;
        startTime = 0;
      }

    }

    /// <summary>
    /// Only enemy targets are checked here, and player targets are never replaced by this step. If
    /// no enemy is left alive, the automatic pick clears the target.
    /// </summary>
    private void UpdateTarget() {

      // 今のターゲットが死んでたら、リセット
      EnemyBattleUnit enemy = this.currentTarget as EnemyBattleUnit;
      if (enemy != null && enemy.enemyUnitVO.real_hp <= 0) {
        this.TargetEnemyUnitAutomatically();
      }
    }

    //----------------------------------------------------

    public void Suspend() {
      // Clearing pressed stops a press made before Suspend from turning into a long tap or click
      // after Resume.
      this.pressed = false;
      this.suspend = true;
    }
    public void Resume() {
      this.suspend = false;
    }

    /// <summary>
    /// A tap toggles the target on the tapped enemy.
    /// </summary>
    private void OnClick() {
      this.Raycast((battleUnit) => {
        this.SetTargetToggle(battleUnit);
      });
    }
    private void OnLongTap() {
      this.Raycast((battleUnit) => {
        this.LongTap(battleUnit);
      });
    }

    /// <summary>
    /// RayCast
    /// </summary>
    private void Raycast(Action<BattleUnitBase> hitAction) {
      //スマホのBack刑実時
      if (this.suspend) {
        return;
      }

      // OpenしているWindowがあったら反応しないようにする
      if (WindowManager.IsOpenAnyWindow()) {
        return;
      }

      // The ray from the main camera reaches 100 world units and uses only the first collider it
      // hits.
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      RaycastHit hit;
      bool rayHit = Physics.Raycast(ray, out hit, 100);
      if (!rayHit) {
        return;
      }
      GameObject obj = hit.transform.gameObject;

      // EnemyUnityBattleかチェック
      EnemyBattleUnit enemyBattleUnit = obj.GetComponent<EnemyBattleUnit>();
      // Player units never pass this check, so taps can only target enemies. Enemies with pos -1
      // are left out, the same rule TargetEnemyUnitAutomatically applies.
      if (enemyBattleUnit != null && enemyBattleUnit.enemyUnitVO.alive && enemyBattleUnit.enemyUnitVO.pos != -1) {
        hitAction(enemyBattleUnit);
      }
      else {
        Utils.LogWarning("no hit:" + obj.name);
        return;
      }
    }

    private void LongTap(BattleUnitBase battleUnit) {
      if (this._OnLongTapBattleUnit != null) {
        this._OnLongTapBattleUnit(battleUnit);
      }
    }


    /// <summary>
    /// Tapping the current target again clears it without notifying click listeners. Any other unit
    /// goes through SetTarget, which does notify them.
    /// </summary>
    private void SetTargetToggle(BattleUnitBase battleUnit) {
      if (currentTarget == battleUnit) {
        currentTarget = null;
        return;
      }
      this.SetTarget(battleUnit);
    }
    /// <summary>
    /// Click listeners fire on every call, including calls made from code rather than a tap.
    /// battleUnit must not be null, because its name is read for the log first.
    /// </summary>
    public void SetTarget(BattleUnitBase battleUnit) {
      Debug.logger.LogWarning("Warning", "TargetManager.SetTarget" + battleUnit.unitVOBase.name);
      currentTarget = battleUnit;

      if (this._OnClickBattleUnit != null) {
        this._OnClickBattleUnit(battleUnit);
      }
    }
    /// <summary>
    /// When no unit is found the call returns quietly, and the current target and listeners stay as
    /// they were.
    /// </summary>
    public void SetTarget(BattleTargetLow a_targetLow) {

      // BattleUnitを探す
      BattleUnitBase battleUnit = this.GetBattleUnit(a_targetLow);
      if (battleUnit == null) {
        return;
      }
      // セットする
      this.SetTarget(battleUnit);
    }
    /// <summary>
    /// Returns null if targetLow, its unit or its ability is null. An ally-kind ability looks up a
    /// player unit by battle_index, and any other ability looks up an enemy by the same index.
    /// </summary>
    private BattleUnitBase GetBattleUnit(BattleTargetLow targetLow) {

      if (targetLow == null) {
        return null;
      }
      if (targetLow.unitVOBase == null) {
        return null;
      }
      if (targetLow.activeAbilityVO == null) {
        return null;
      }

      // 味方なら
      if (targetLow.activeAbilityVO.IsAllyTargetKind()) {
        return _battleUnitManager.GetUnitPlayer(targetLow.unitVOBase.battle_index);
      }
      // 敵なら
      else {
        return _battleUnitManager.GetUnitEnemy(targetLow.unitVOBase.battle_index);
      }
    }

    /// <summary>
    /// 味方と敵すべてのtargetedを設定する
    /// </summary>
    /// <param name="a_targeted"></param>
    private void SetAllOfTargetMark(bool a_targeted) {
      this.SetTargetMarkOfAllAlly(a_targeted);
      this.SetTargetMarkOfAllEnemy(a_targeted);
    }
    /// <summary>
    /// Sets the flag on every unit of every battle party. SetTargetMarkOfMyParty covers only the
    /// party found by FindMyParty.
    /// </summary>
    public void SetTargetMarkOfAllAlly(bool a_targeted) {
      var battlePartyVOs = App.core.currentBattleVO.battle_partyVOs;
      foreach (var battlePartyVO in battlePartyVOs) {
        var unitVOs = battlePartyVO.unitVOs;
        foreach (var unitVO in unitVOs) {
          unitVO.targeted = a_targeted;
        }
      }
    }
    public void SetTargetMarkOfMyParty(bool a_targeted) {
      BattlePartyVO myParty = BattlePartyVO.FindMyParty();
      foreach (var unitVO in myParty.unitVOs) {
        unitVO.targeted = a_targeted;
      }
    }
    public void SetTargetMarkOfAllEnemy(bool a_targeted) {
      var enemyUnitVOs = App.core.currentBattleVO.enemy_unitVOs;
      foreach (var enemyUnitVO in enemyUnitVOs) {
        enemyUnitVO.targeted = a_targeted;
      }
    }
    /// <summary>
    /// Only units that are not alive, across all parties, are changed. Living units keep their
    /// flag.
    /// </summary>
    public void SetTargetMarkOfAllyDead(bool a_targeted) {
      var battlePartyVOs = App.core.currentBattleVO.battle_partyVOs;
      foreach (var battlepartyVO in battlePartyVOs) {
        var unitVOs = battlepartyVO.unitVOs;
        foreach (var unitVO in unitVOs) {
          if (unitVO.alive == false) {
            unitVO.targeted = a_targeted;
          }
        }
      }
    }

    /// <summary>
    /// Chooses among living enemies with a position, in ascending battle_real_hp order. Example: hp
    /// 30, 12 and 50 picks the 12. Because OrderBy is stable, ties go to the earlier one in the
    /// list. The pick then goes through SetTarget, so click listeners are notified.
    /// </summary>
    public BattleUnitBase TargetEnemyUnitAutomatically() {

      if (App.core.currentBattleVO.enemy_unitVOs == null) {
        return null;
      }

      IOrderedEnumerable<EnemyUnitVO> enemyUnitVOs = App.core.currentBattleVO.enemy_unitVOs
        .Where(vo => vo.alive == true && vo.pos != -1)
        .OrderBy(vo => vo.battle_real_hp);

      int enemyUnitCount = enemyUnitVOs.Count<EnemyUnitVO>();
      // With no candidate left, clearing currentTarget sets NotTargeted, which also clears all
      // marks.
      if (enemyUnitCount == 0) {
        this.currentTarget = null;
        return null;
      }


      EnemyUnitVO hpLowestEnemyUnitVO = enemyUnitVOs.First();

      // 親をCanvasにしてしまったので、GameObject探すのできないので変更
      GameObject enemyLocationGO = this._battleUnitManager.enemyUnitsGO;
      // Components are searched among the children of enemyUnitsGO. The data record is matched to
      // its component by battle_index.
      var enemyBattleUnits = new List<EnemyBattleUnit>(enemyLocationGO.GetComponentsInChildren<EnemyBattleUnit>());

      Debug.Log("target:" + hpLowestEnemyUnitVO.battle_index);
      Debug.logger.Log("===all!!!===");
      foreach (EnemyBattleUnit unit in enemyBattleUnits) {
        Debug.Log(unit.unitVOBase.battle_index);
      }

      // ターゲットのセット
      EnemyBattleUnit targetedUnit = enemyBattleUnits.FirstOrDefault(unit => (unit.unitVOBase.battle_index == hpLowestEnemyUnitVO.battle_index));
      this.SetTarget(targetedUnit);
      return this.currentTarget;
    }

    /// <summary>
    /// Picks the living active player unit with the largest max_hp minus battle_real_hp. Example: a
    /// unit at 40 of 100 is missing 60, and one at 10 of 80 is missing 70, so the second is picked.
    /// </summary>
    public BattleUnitBase TargetPlayerUnitAutomatically() {


      // PlayerUnitがいなかったら
      if (App.core.currentBattleVO.enemy_unitVOs == null) {
        return null;
      }

      // 生存しているユニットの中でHPの減りが最も大きいものを探す
      IOrderedEnumerable<UnitVO> playerUnitVOs = App.core.currentBattleVO.p_active_unitVOs
        .Where(vo => vo.alive == true)
        .OrderByDescending(vo => (vo.max_hp - vo.battle_real_hp));
      if (playerUnitVOs.Count<UnitVO>() == 0) {
        return null;
      }
      UnitVO hpLowestPlayerUnitVO = playerUnitVOs.First();



      // 親をCanvasにしてしまったので、GameObject探すのできないので変更
      GameObject playerLocationGO = this._battleUnitManager.playerUnitsGO;
      var allUnitBattle = new List<PlayerBattleUnit>();
      allUnitBattle.AddRange(playerLocationGO.GetComponentsInChildren<PlayerBattleUnit>());
      // OwnBattleUnit components are added to a PlayerBattleUnit list, so they count as player
      // units. The match below is made by id, not battle_index.
      allUnitBattle.AddRange(playerLocationGO.GetComponentsInChildren<OwnBattleUnit>());

      // ターゲットのセット
      PlayerBattleUnit targetedUnit = allUnitBattle.FirstOrDefault(unit => (unit.unitVOBase.id == hpLowestPlayerUnitVO.id));

      // Assigning the property directly sets the state and flag but does not notify click
      // listeners, unlike the enemy version. A null result sets NotTargeted.
      this.currentTarget = targetedUnit;


      return this.currentTarget;
    }
  }
}
