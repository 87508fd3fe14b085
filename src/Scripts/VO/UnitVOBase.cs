using System.Collections.Generic;


namespace Jalriren.VO
{
  /// <summary> ユニットのベースクラス </summary>
  public abstract class UnitVOBase
  {
    /// <summary>
    /// State shared by every battle unit.
    /// </summary>
    public int id;
    public string name;

    /// <summary>バトル内ではindexで管理してます</summary>
    public int battle_index;
    public List<BattleEffectVO> battle_effects;

    public int battle_real_hp;
    /// <summary>
    /// Kept apart from battle_real_hp; nothing here keeps the two in step.
    /// </summary>
    public bool alive;

    //BATTLE
    public bool targeted = false; // ターゲットに指定されているか
    public bool hate = false; // 憎悪状態か
    public bool hasStun; //気絶
    public bool hasStink; //臭気
    public bool hasBerserker; //狂化
    public bool hasPoison; //猛毒
    public bool hasSilence; //沈黙
    public bool hasBind; //束縛
  }
}
