/*
 * Shows one battle number as a row of digit sprites that pop in, drift upward, fade and then
 * destroy their own object. Init stores the sprite asset and creates the one material that all the
 * digits and the critical background share, so a single alpha change through Alpha fades them
 * together. A Set call then rebuilds the digit children, SetBgSprite can add a critical backdrop,
 * and AnimTranslate plays the rise and fade. Init must come first, because building the digits
 * reads both the asset and the material.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Scenes.ExpeditionMenu.Battle;
using UniRx;

namespace Jalriren.Battle.Unit
{
  public class PopNum : MonoBehaviour
  {
    public enum NumType
    {
      None = 0,
      AllyNormal,
      AllyCritical,
      EnemyNormal,
      EnemyCritical,
      RecoverHP,
      RecoverMP,
      Poison,
    } // end NumType

    private const float ANIM_TIME = 1f;
    private const float ANIM_DISTANCE = 1f;

    private BattleNumAsset _asset;

    /// <summary>
    /// Created by Init and assigned to every renderer this object builds; it is null before Init
    /// and again after Dispose.
    /// </summary>
    public Material material { get; private set; }
    public int num { get; private set; }

    /// <summary>
    /// AnimTranslate tweens this to zero, and the subscription made in Awake copies each value into
    /// the material's alpha.
    /// </summary>
    public ReactiveProperty<float> Alpha;

    // ------------------------------------------------------------------------
    private List<AbstractGoTween> _tweens;
    private Coroutine _animCoroutine;
    void Awake()
    {
      _tweens = new List<AbstractGoTween>();
      Alpha = new ReactiveProperty<float>(1f);
      this.Alpha.Subscribe((alpha) =>
      {
        if (material != null)
        {
          var a = material.color;
          a.a = alpha;
          material.color = a;
        }
      });
    }

    void OnDestroy()
    {
      // Only the chains from the shake branch of AnimTranslate are registered, and removing them
      // here stops them from driving this transform after it is gone.
      foreach (var t in _tweens)
      {
        Go.removeTween(t);
      }
      _tweens.Clear();
    }

    // ------------------------------------------------------------------------
    private Sprite[] GetNumSprites(NumType a_type)
    {
      // The normal and critical variants return the same array for each side. The digit art
      // therefore changes only between ally, enemy, HP, MP and poison, and any other type falls
      // back to the ally set.
      switch (a_type)
      {
      case NumType.AllyNormal:
        return _asset.dm;

      case NumType.AllyCritical:
        return _asset.dm;

      case NumType.EnemyNormal:
        return _asset.o_dm;

      case NumType.EnemyCritical:
        return _asset.o_dm;

      case NumType.RecoverHP:
        return _asset.hl;

      case NumType.RecoverMP:
        return _asset.hl_mp;

      case NumType.Poison:
        return _asset.o_po;

      default:
        return _asset.dm;
      }
    }

    private void ClearGOs()
    {
      foreach (Transform t in this.gameObject.transform)
      {
        Destroy(t.gameObject);
      }
    }

    /// <summary>
    /// Expects a non-negative number, because each character of its decimal text is parsed as a
    /// digit and used as an index into the sprite array, which needs entries 0 to 9. Digits are
    /// laid out left to right with a 25% overlap and then centred. For example, three 40 px digits
    /// at 100 pixels per unit give shiftX 0.2, and each digit adds 0.3. Their x values are 0.1, 0.4
    /// and 0.7 plus this object's own x, with totalWidth 0.9. The final pass subtracts 0.45 from
    /// each.
    /// </summary>
    private void CreateNumGOs(int a_num, NumType a_type)
    {
      var shiftX = 0.0f;
      var totalWidth = 0f;

      Sprite[] numSprites = GetNumSprites(a_type);
      var strNum = a_num.ToString();

      var tweenFlow = new GoTweenFlow();

      // Longer numbers grow larger: one digit targets scale 1.0 and three digits target 1.2.
      var ratio = 1f + (strNum.Length - 1) * 0.1f;

      for (int i = 0; i < strNum.Length; i++)
      {
        var num = int.Parse(strNum.Substring(i, 1));
        var singleNumGO = new GameObject("num");
        singleNumGO.transform.SetParent(this.transform, false);

        var sr = singleNumGO.AddComponent<SpriteRenderer>();
        var s = numSprites[num];
        sr.sprite = s;
        sr.sortingLayerName = "UI";
        // The order grows with the value, so bigger numbers draw over smaller ones. The +2 keeps
        // the digits above their own critical background, which uses a_num * 10.
        sr.sortingOrder = a_num * 10 + 2;
        sr.material = this.material;

        if (i == 0)
        {
          var rect = s.textureRect;
          shiftX = rect.width / s.pixelsPerUnit / 2;
        }

        totalWidth += s.textureRect.width * 0.75f / s.pixelsPerUnit;

        singleNumGO.transform.localPosition = new Vector3(
            transform.localPosition.x - shiftX + totalWidth,
            0);
        // Each digit starts at zero scale, which keeps it invisible until its grow tween in the
        // flow begins.
        singleNumGO.transform.localScale = Vector3.zero;

        var ratio2 = SavableSingleton<BattleSpeed>.Instance.is_speedx2 ? 2.0f : 1.0f;
        // Each digit starts 0.1 s after the previous one and grows over 1 s; when is_speedx2 is
        // set, both times double.
        var start = i * 0.1f * ratio2;
        tweenFlow.insert(start,
            singleNumGO.transform.scaleTo(ratio2, new Vector3(ratio, ratio, 1), GoEaseType.ElasticOut)
            );

        tweenFlow.setOnCompleteHandler((t) => tweenFlow.destroy());
      }

      tweenFlow.play();

      // GetComponentsInChildren also returns this object's own transform, so the name check limits
      // the centring shift to the digit objects.
      foreach (var t in this.GetComponentsInChildren<Transform>())
      {
        if (t.gameObject.name != "num")
        {
          continue;
        }
        
        t.localPosition = new Vector3(t.localPosition.x - (totalWidth / 2), 0);
      }
    }

    /// <summary>
    /// SetBgSprite replaces order 1 with a_num * 10 for the critical backdrop.
    /// </summary>
    private SpriteRenderer AddSprite(GameObject go, Sprite bgSprite)
    {
      var renderer = go.AddComponent<SpriteRenderer>();
      renderer.sprite = bgSprite;
      renderer.material = this.material;
      renderer.sortingLayerName = "UI";
      renderer.sortingOrder = 1;
      return renderer;
    }

    // ------------------------------------------------------------------------
    public void Init(BattleNumAsset a_asset)
    {
      _asset = a_asset;

      var shader = Shader.Find("Sprites/Default");
      this.material = new Material(shader);
    }

    /// <summary>
    /// Replaces any existing digits. The critical and side flags only choose the sprite set,
    /// through GetFontType.
    /// </summary>
    public void SetNum(int a_num, bool a_critical, bool a_self)
    {
      this.num = a_num;
      ClearGOs();
      CreateNumGOs(this.num, GetFontType(a_critical, a_self));
    }

    public void SetHpNum(int a_num)
    {
      this.num = a_num;
      ClearGOs();
      CreateNumGOs(this.num, NumType.RecoverHP);
    }

    public void SetMpNum(int a_num)
    {
      this.num = a_num;
      ClearGOs();
      CreateNumGOs(this.num, NumType.RecoverMP);
    }

    public void SetPoisonNum(int a_num)
    {
      this.num = a_num;
      ClearGOs();
      CreateNumGOs(this.num, NumType.Poison);
    }

    /// <summary>
    /// On the player side the given position is ignored and the number sits at its parent's origin;
    /// both sides are scaled to 0.7.
    /// </summary>
    public void SetInitPos(bool a_player, Vector3 pos)
    {
      transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
      if (a_player)
      {
        transform.localPosition = Vector3.zero;
      }
      else
      {
        transform.localPosition = pos;
      }
    }

    /// <summary>
    /// 回復や毒カウント用の開始位置設定
    /// 座標はアンカーからの相対座標
    /// </summary>
    public void SetInitPosRecovery(bool a_player)
    {
      if (a_player)
      {
        transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        transform.localPosition = Vector3.zero;
      }
      else
      {
        transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        transform.localPosition = new Vector3(0f, 1.5f, 0f);
      }
    }

    public void SetInitScale(bool a_player)
    {
      transform.localScale = (!a_player) ? new Vector3(0.7f, 0.7f, 1f) : new Vector3(0.6f, 0.6f, 1f);
    }

    /// <summary>
    /// Returns null when a_critical is false, so callers check the result before animating it.
    /// </summary>
    public SpriteRenderer SetBgSprite(int a_num, bool a_critical, bool a_self)
    {
      SpriteRenderer renderer = null;
      if (a_critical)
      {
        renderer = SetCriticalBg(a_self);
        renderer.sortingOrder = a_num * 10;
      }

      return renderer;
    }

    public void Dispose()
    {
      if (_animCoroutine != null)
      {
        StopCoroutine(_animCoroutine);
      }
      _animCoroutine = null;
      _asset = null;
      this.ClearGOs();
      this.material = null;
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// 移動アニメーション
    /// </summary>
    /// <param name="dispRatio">表示時間倍率</param>
    /// <param name="moveRatio">移動距離倍率</param>
    public void AnimTranslate(float dispRatio, float moveRatio, GoEaseType type = GoEaseType.Linear, bool shake = false)
    {
      var ratio = SavableSingleton<BattleSpeed>.Instance.is_speedx2 ? 2.0f : 1.0f;
      // Example at normal speed with dispRatio 0.6 and moveRatio 1.65: the number rises about 0.61
      // units over 1.2 s. When is_speedx2 is set, every time doubles.
      var time = 2f * dispRatio * ratio;

      var transConfig = new GoTweenConfig();

      if (!shake)
      {
        transConfig.setEaseType(type);

        // A relative move straight up by 1 / moveRatio, so a larger moveRatio gives a shorter
        // rise.
        transConfig.localPosition(new Vector3(0f, 1f / moveRatio, 0f), true);
        var moveChain = new GoTweenChain();

        var moveTween = Go.to(this.transform, time, transConfig);
        var alphaTween = new GoTween(this.Alpha, 0.5f,
            new GoTweenConfig()
            .floatProp("Value", 0)
            .setEaseType(GoEaseType.QuintOut));

        moveChain.append(moveTween);
        // The fade starts only after the rise ends and lasts a fixed 0.5 s, whatever the speed
        // setting.
        moveChain.append(alphaTween);
        moveChain.setOnCompleteHandler((tween) =>
        {
          UnityEngine.GameObject.Destroy(this.gameObject);
          moveChain.destroy();
        });
        moveChain.play();
      }
      else
      {
        transConfig.setEaseType(type);
        transConfig.localPosition(new Vector3(0f, 1f / moveRatio, 0f), true);

        // Example at normal speed with dispRatio 1.5: time is 3 s, so the chain runs a 0.25 s
        // shake, a 0.5 s pause and then a 2 s rise.
        var moveTime = time - 1.0f * ratio;
        var moveTween = new GoTween(this.transform, moveTime, transConfig);

        var shakeTime = 0.25f * ratio;
        var shakeTween = new GoTween(this.transform, shakeTime,
            new GoTweenConfig().shake(new Vector3(0.5f, 0.25f, 0f), GoShakeType.Position, 1, true));

        var moveChain = new GoTweenChain()
            .append(shakeTween)
            .appendDelay(0.5f * ratio)
            .append(moveTween);
        moveChain.setOnCompleteHandler((t) =>
        {
          UnityEngine.GameObject.Destroy(this.gameObject);
          moveChain.destroy();
        });

        moveChain.play();
        _tweens.Add(moveChain);

        var alphaTime = 0.5f * ratio;
        var alphaTween = new GoTween(Alpha, alphaTime,
            new GoTweenConfig()
            .floatProp("Value", 0)
            .setEaseType(GoEaseType.QuintOut));

        // This chain runs alongside moveChain, so the fade starts moveTime after both begin rather
        // than after the rise. With moveTime at 2 s, the number fades from 2 s to 2.5 s while
        // moveChain ends at 2.75 s.
        var wipeChain = new GoTweenChain().appendDelay(moveTime).append(alphaTween);
        wipeChain.play();
        wipeChain.setOnCompleteHandler((t) =>
        {
          wipeChain.destroy();
        });
        _tweens.Add(wipeChain);
      }
    }

    // ------------------------------------------------------------------------
    private void AnimAlphaColor(float a_time)
    {
      var config = new GoTweenConfig();
      config.setEaseType(GoEaseType.QuintIn);
      config.colorProp("color", Color.clear, false);
      Go.to(this.material, a_time, config);
    }

    /// <summary>
    /// Hides the number for a_comboIndex * 0.17 s, then fades it out over whatever remains of one
    /// second. Index 2 waits 0.34 s and fades over 0.66 s, while index 0 starts a full one-second
    /// fade at once.
    /// </summary>
    private IEnumerator StartAnimAlphaColor(int a_comboIndex)
    {
      if (a_comboIndex == 0)
      {
        AnimAlphaColor(1f);
        yield break;
      }

      material.color = Color.clear;

      float delayTime = a_comboIndex * 0.17f;
      yield return new WaitForSeconds(delayTime);

      material.color = Color.white;

      float remainingTime = 1f - delayTime;
      AnimAlphaColor(remainingTime);

      yield return null;
    }

    // ------------------------------------------------------------------------
    public void StartAnimBgSprite(SpriteRenderer a_sr)
    {
      AnimBgSprite(a_sr, 1f);
    }

    /// <summary>
    /// The tween always lasts 1 s and shrinks the background from the 3x scale set in SetCriticalBg
    /// to 2x with an elastic ease.
    /// </summary>
    private void AnimBgSprite(SpriteRenderer a_sr, float time)
    {
      var config = new GoTweenConfig();
      config.setEaseType(GoEaseType.ElasticOut);
      config.scale(new Vector3(2f, 2f, 2f));
      Go.to(a_sr.transform, 1f, config);
    }

    private SpriteRenderer SetCriticalBg(bool a_self)
    {
      var go = new GameObject("CriticalBg");
      var renderer = AddSprite(go, _asset.criticalBg);
      go.transform.SetParent(this.transform, false);
      go.transform.localScale = new Vector3(3f, 3f, 3f);

      return renderer;
    }

    private NumType GetFontType(bool a_critical, bool a_self)
    {
      if (a_critical)
      {
        return (a_self) ? NumType.AllyCritical : NumType.EnemyCritical;
      }

      return (a_self) ? NumType.AllyNormal : NumType.EnemyNormal;
    }

  } // end PopNum
} // namespace Jalriren.Battle.Unit
