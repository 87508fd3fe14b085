/*
 * Spawns PopNum children under this object for damage, HP and MP recovery and poison, choosing
 * each one's start position, scale and motion from the side flag and the value. Init must supply
 * the sprite asset first: each Pop method throws without it and passes it to every PopNum it
 * creates. PopDamage is a coroutine that spawns one number per hit, waits after each, and adds the
 * double- or counter-attack label on the first hit. Dispose tears down the PopNum components still
 * on the children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.Core;

namespace Jalriren.Battle.Unit
{
  public class PopNumEmitter : MonoBehaviour
  {
    // ------------------------------------------------------------------------
    private BattleNumAsset _asset;

    // ------------------------------------------------------------------------
    public void Init(BattleNumAsset a_asset)
    {
      _asset = a_asset;
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// ダメージ描画
    /// </summary>
    /// <param name="damages">ダメージ値リスト</param>
    /// <param name="a_critical">クリティカルフラグ</param>
    /// <param name="a_double">二回攻撃フラグ</param>
    /// <param name="a_counter">カウンター攻撃フラグ</param>
    /// <param name="a_player">プレイヤーフラグ</param>
    public IEnumerator PopDamage(List<int> damages, bool a_critical, bool a_double, bool a_counter, bool a_player, bool a_self)
    {
      if (_asset == null)
      {
        throw new Exception("[PopNumEmitter.PopDamage] _asset == null");
      }

      // One random anchor is drawn per call, and later hits are offset from it.
      var basePos = new Vector3(UnityEngine.Random.Range(-0.6f, 0.5f), UnityEngine.Random.Range(0.6f, 2f), 0);

      // ダメージ数値描画
      for (var i = 0; i < damages.Count; i++)
      {
        var damageGO = new GameObject("Damage");
        var damageNum = damageGO.AddComponent<PopNum>();

        // Negative damage is shown by its magnitude, since PopNum can only draw digits.
        var damage = Math.Abs(damages[i]);
        damageNum.Init(_asset);
        damageNum.SetNum(damage, a_critical, a_self);

        damageNum.transform.SetParent(this.transform, false);

        // This works out to 0 for damage 0, 1 for 1 to 1023, and 2 from 1024 upward. For a 500 hit
        // at an odd index, the x offset is 0.5 + 0.3 = 0.8.
        var damageDigit = (int)Mathf.Pow((float)damage, 0.1f);
        var fixPosX = (i % 2 != 0) ? 0.5f + 0.3f * (float)damageDigit : 0.0f;

        // Odd hits step right, and each hit sits 0.25 higher than the one before; on the player
        // side SetInitPos discards this position.
        damageNum.SetInitPos(a_player, basePos + new Vector3(fixPosX, 0.25f * i, 0f));
        damageNum.transform.localScale *= GetScaleRatio(damage, a_player);

        bool criticalFlg;
        // A double attack puts the critical backdrop on the first and last hits, and a single
        // attack only on the first. For three critical double hits, that is indices 0 and 2.
        if (a_double)
          criticalFlg = a_critical && (i == 0 || i == damages.Count - 1);
        else
          criticalFlg = a_critical && (i == 0);

        var bgSR = damageNum.SetBgSprite(damage, criticalFlg, a_self);
        if (bgSR != null)
        {
          damageNum.StartAnimBgSprite(bgSR);
        }

        // Player numbers use a fixed short rise, while others shake and take their timing from the
        // damage through GetAnimationRatio.
        if (a_player)
        {
          damageNum.AnimTranslate(0.6f, 1.65f, GoEaseType.QuartOut);
        }
        else
        {
          GetAnimationRatio(damage, a_player, out float dispRatio, out float moveRatio);
          damageNum.AnimTranslate(dispRatio, moveRatio, GoEaseType.Linear, true);
        }

        if (i == 0)
        {
          if (a_double)
          {
            CreateDoubleAttackEffect(basePos);
          }

          if (a_counter)
          {
            CreateCounterAttackAttackEffect(basePos);
          }
        }

        var ratio = SavableSingleton<BattleSpeed>.Instance.is_speedx2 ? 2.0f : 1.0f;
        // Waits 0.125 s, or 0.25 s with is_speedx2, after every hit including the last.
        yield return new WaitForSeconds(0.125f * ratio);
      }
    }

    private void CreateDoubleAttackEffect(Vector3 basePos)
    {
      // The label is offset by (-0.5, 0.5) from the first hit's anchor and removes itself when its
      // animation ends.
      var go = new GameObject("DoubleAttackEffect");
      var effect = go.AddComponent<SpecialAttackEffect>();
      effect.Init(_asset.doubleAttack, new Vector3(-0.5f, 0.5f, 0));
      go.transform.SetParent(this.transform, false);
      go.transform.localPosition = basePos;
    }

    private void CreateCounterAttackAttackEffect(Vector3 basePos)
    {
      var go = new GameObject("CounterAttackEffect");
      var effect = go.AddComponent<SpecialAttackEffect>();
      effect.Init(_asset.counterAttack, new Vector3(-1, 0.0f, 0));
      go.transform.SetParent(this.transform, false);
      go.transform.localPosition = basePos;
    }

    // ------------------------------------------------------------------------
    public void PopRecoveryHP(int a_value, bool a_player)
    {
      if (_asset == null)
      {
        throw new Exception("[PopNumEmitter.PopRecoveryHP] _asset == null");
      }

      var recoveryGO = new GameObject("RecoverHP");
      var recoveryNum = recoveryGO.AddComponent<PopNum>();
      recoveryNum.Init(_asset);
      // The value is not passed through Math.Abs here, so it must already be non-negative for
      // PopNum to parse its digits.
      recoveryNum.SetHpNum(a_value);
      recoveryNum.transform.SetParent(this.transform, false);

      recoveryNum.SetInitPosRecovery(a_player);
      recoveryNum.transform.localScale *= GetScaleRatio(a_value, a_player);
      recoveryNum.AnimTranslate(0.6f, 1.5f, GoEaseType.QuartOut);
    }

    public void PopRecoveryMP(int a_value, bool a_player)
    {
      if (_asset == null)
      {
        throw new Exception("[PopNumEmitter.PopRecoveryMP] _asset == null");
      }

      var recoveryGO = new GameObject("RecoverMP");
      var recoveryNum = recoveryGO.AddComponent<PopNum>();
      recoveryNum.Init(_asset);
      recoveryNum.SetMpNum(a_value);
      recoveryNum.transform.SetParent(this.transform, false);

      // MP numbers sit at the anchor on both sides at a flat 0.7 scale, with no value-based
      // scaling.
      recoveryNum.SetInitPos(a_player, Vector3.zero);
      recoveryNum.AnimTranslate(1f, 1f, GoEaseType.Linear, false);
    }

    public void PopPoison(int a_value, bool a_player)
    {
      if (_asset == null)
      {
        throw new Exception("[PopNumEmitter.PopPoison] _asset == null");
      }

      var recoveryGO = new GameObject("Poison");
      var recoveryNum = recoveryGO.AddComponent<PopNum>();
      a_value = Math.Abs(a_value);
      recoveryNum.Init(_asset);
      recoveryNum.SetPoisonNum(a_value);

      recoveryNum.transform.SetParent(this.transform, false);

      recoveryNum.SetInitPosRecovery(a_player);
      recoveryNum.transform.localScale *= GetScaleRatio(a_value, a_player);
      if (a_player)
      {
        recoveryNum.AnimTranslate(0.6f, 1.65f, GoEaseType.QuartOut);
      }
      else
      {
        GetAnimationRatio(a_value, a_player, out float dispRatio, out float moveRatio);
        // Enemy poison uses damage-based timing, but with the default linear ease and no shake.
        recoveryNum.AnimTranslate(dispRatio, moveRatio);
      }
    }

    // 画像の数によって大きさの変更
    private float GetScaleRatio(int damage, bool a_player)
    {
      // Example: a 750 enemy value gives 1.15 * 1.2 = 1.38. All values up to 99 get 1.0 times the
      // side factor.
      var addScale = (a_player) ? 0.7f : 1.2f;

      if (damage <= 9)
      {
        return 1.0f * addScale;
      }
      else if (damage <= 99)
      {
        return 1.0f * addScale;
      }
      else if (damage <= 499)
      {
        return 1.1f * addScale;
      }
      else if (damage <= 999)
      {
        return 1.15f * addScale;
      }
      else
      {
        return 1.3f * addScale;
      }
    }

    // ダメージ数に応じアニメーションを変更
    // なるべく値が高い方が落ちるように
    private void GetAnimationRatio(int damage, bool a_player, out float dispRatio, out float moveRatio)
    {
      if (a_player == false)
      {
        // Example: 500 gives val 0.5, so dispRatio is 1.075 and moveRatio is 1.5, a rise of about
        // 0.67 units. Values of 1000 or more use 1.5 and 2, and negative values count as 0.
        var val = Mathf.Clamp(damage, 0, 1000) / 1000f;
        dispRatio = Mathf.Lerp(0.65f, 1.5f, val);
        moveRatio = Mathf.Lerp(1f, 2f, val);
      }
      else
      {
        dispRatio = 1f;
        moveRatio = 1f;
      }
    }

    // ------------------------------------------------------------------------
    public void Dispose()
    {
      // Only the PopNum component is destroyed; the child GameObjects remain, with their digits
      // already cleared by PopNum.Dispose. Children without a PopNum, such as the attack labels,
      // are skipped.
      foreach (Transform child in transform)
      {
        var popNum = child.GetComponent<PopNum>();
        if (popNum != null)
        {
          popNum.Dispose();
          GameObject.Destroy(popNum);
        }
      }
    }
  } // end PopNumEmitter
} // namespace Jalriren.Battle.Unit
