/*
 * Holds a unit owned by a player. Public fields and pass-through properties hold its stats, while
 * many getters derive values on demand from App.core master tables and the player: level cap, exp
 * group, enhancement level, ability list and asset paths. String arrays and constants name the
 * stats. Static helpers search App.core.unitVOs. CanEnhance and CanEvolve check master
 * requirements against the player's items. ClearBuff resets the battle flags inherited from
 * UnitVOBase.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;


namespace Jalriren.VO
{
  /// <summary> 式姫オブジェクト </summary>
  public class UnitVO : UnitVOBase
  {
    /// <summary>
    /// Linear search of App.core.unitVOs for the first unit with this id. Returns null when none
    /// matches.
    /// </summary>
    public static UnitVO FindBy( int id )
    {
      return App.core.unitVOs.FirstOrDefault( unitVO => unitVO.id == id );
    }

    public const int MAX_RARITY = 5;  // 式姫の最大レアリティ(星の数)
    public static class UnitType { public const int PLAYER = BattleVO.UNIT_TYPE_PLAYER; public const int ENEMY = BattleVO.UNIT_TYPE_ENEMY; }  // バトル中のユニット種別

    /// <summary>
    /// Holds 12 names: hp, mp, agility, mind and the eight resistance_attr names declared further
    /// down. They are compile-time constants, so declaring them later in the class is fine.
    /// </summary>
    public readonly static string[] STATUS_LIST = new string[] {  // 全式姫共通のステータス
      STATUS_HP,
      STATUS_MP,
      STATUS_AGILITY,
      STATUS_MIND,
      STATUS_RESISTANCE1,
      STATUS_RESISTANCE2,
      STATUS_RESISTANCE3,
      STATUS_RESISTANCE10,
      STATUS_RESISTANCE11,
      STATUS_RESISTANCE12,
      STATUS_RESISTANCE20,
      STATUS_RESISTANCE21,
    };

    // 編成で取ってくるステータス
    public readonly static string[] PARTY_COPY_LIST = new string[] {
      "_max_hp",
      "_max_mp",
      "_physical_offence",
      "_physical_defence",
      "_magical_offence",
      "_magical_defence",
      "_total_agility",
      "_total_mind",
      "id",
      "appearance_code",
      "rarity",
      "party_unit_index",
      "job_level",
      "attribute_kind",
      "job_kind",
      "power",
      "enhancement_code",
    };

    public int player_id;  // プレイヤーごとに誰が何を使用しているかの区別をつけるためのID
    public string player_name = string.Empty;
    public bool player_unit_flg;  // 自分自身を表すユニットかどうかのフラグ
    public int appearance_code;  // 式姫コードと紐づくコード
    public bool in_party;  // パーティーに編成されているか

    public string job_name;  // 職業
    public int job_code;  // 職業コード
    public int shikihime_code;  // 式姫コード
    public int job_level;  // 現在のレベル
    public int enhancement_code;  // 強化コード
    public int enhancement_id; 

    public const string STATUS_HP = "hp";
    public const string STATUS_MP = "mp";

    // 素早さ
    public const string STATUS_AGILITY = "agility";

    // 賢さ
    public const string STATUS_MIND = "mind";

    public int rarity;  // 式姫のレアリティ(星の数)

    // 式姫の属性
    public int attribute_kind;
    public int required_soul_num_to_evolve;  // レアリティをあげるのに必要な式姫娘の欠片の数
    public int job_attribute_code;
    public int story_master_code;  // 式姫のストーリー情報への紐付け情報
    public int exp;  // 現在の式姫の経験値
    public int next_exp;  // 必要な経験値
    public int max_key_ring_count;  // 式姫に所持できる式姫娘の最大数

    /// <summary> 前衛・後衛・両方 </summary>
    public int job_kind;
    public string kind_name;
    /// <summary>エフェクトのプリハブパス</summary>
    public string garden_attack_effect_path;

    public int ai_type;  // AI タイプ

    public List<PassiveAbilityVO> passive_abilities;
    public int power;  // 式姫の元々持つ攻撃力(戦力の算出に使う)
    public int sp_limit;  // 習得済み技の消費SPの上限


    // 行動抽選に使う行動パターン
    public int battle_ai;
    // 行動抽選->UI表示に使う
    public bool action_inquiry;
    public int until_next_turn;
    public int atb_total_msec;//バトル内で合計のMS値が必要だから退避

    /// <summary>
    /// Public backing fields for the stat properties below. The first eight match the underscore
    /// names in PARTY_COPY_LIST; _total_double_ratio is not in that list.
    /// </summary>
    public int _max_hp;
    public int _max_mp;
    public int _physical_offence;
    public int _physical_defence;
    public int _magical_offence;
    public int _magical_defence;
    public int _total_agility;
    public int _total_mind;
    public int _total_double_ratio;


    /// <summary> 現在のＳＰ数 </summary>
    public int sp { get; set; }

    /// <summary> 現HP </summary>
    public int real_hp { get; set; }
    public int real_mp { get; set; }
    /// <summary>
    /// Reads and writes _max_hp directly with no range check. The other stat properties follow the
    /// same pattern.
    /// </summary>
    public int max_hp
    {
      get
      {
        return this._max_hp;
      }
      set
      {
        this._max_hp = value;
      }
    }

    /// <summary> 最大MP </summary>
    public int max_mp
    {
      get
      {
        return this._max_mp;
      }
      set
      {
        this._max_mp = value;
      }
    }

    /// <summary> 物理攻撃力 </summary>
    public int physical_offence
    {
      get
      {
        return this._physical_offence;
      }
      set
      {
        this._physical_offence = value;
      }
    }

    /// <summary> 物理防御力 </summary>
    public int physical_defence
    {
      get
      {
        return this._physical_defence;
      }
      set
      {
        this._physical_defence = value;
      }
    }

    /// <summary> 魔法攻撃力 </summary>
    public int magical_offence
    {
      get
      {
        return this._magical_offence;
      }
      set
      {
        this._magical_offence = value;
      }
    }

    /// <summary> 魔法防御力 </summary>
    public int magical_defence
    {
      get
      {
        return this._magical_defence;
      }
      set
      {
        this._magical_defence = value;
      }
    }

    /// <summary> 素早さ </summary>
    public int total_agility
    {
      get
      {
        return this._total_agility;
      }
      set
      {
        this._total_agility = value;
      }
    }

    /// <summary> 賢さ </summary>
    public int total_mind
    {
      get
      {
        return this._total_mind;
      }
      set
      {
        this._total_mind = value;
      }
    }

    public int enhancement_level
    {
      get
      {
        // A code missing from enhancementMasterDic gives level 0 instead of an error.
        EnhancementMasterVO enhancement_master = null;
        App.core.enhancementMasterDic.TryGetValue(enhancement_code, out enhancement_master);
        return enhancement_master == null ? 0 : enhancement_master.level;
      }
    }

    /// <summary> 二回攻撃成功率 </summary>
    public int total_double_ratio
    {
      get
      {
        return this._total_double_ratio;
      }
      set
      {
        this._total_double_ratio = value;
      }
    }

    /// <summary> このユニットのレベルの上限 </summary>
    public int max_level
    {
      get
      {
        // Takes the highest level in the exp table for exp_code and caps it at the player's rank.
        // A table up to 80 with rank 35 gives 35.
        var max_level = App.core.nextJobExpMasters[exp_code].Keys.Max();
        if (max_level > App.core.playerVO.rank) max_level = App.core.playerVO.rank;
        return max_level;
      }
    }

    public int exp_code
    {
      get
      {
        // Maps job_code to its exp group, so max_level depends on the current job.
        return App.core.jobExpGroupMasters[job_code];
      }
    }

    //<< バトル用プロパティ
    public bool in_first_order_party
    {
      get
      {
        // True only when PartyVO reports this unit in party index 0.
        return PartyVO.GetPartyIndexFor(this) == 0;
      }
    }

    /// <summary> 総合属性の耐性値 1 </summary>
    public int total_resistance_attr1 { get; set; }
    /// <summary> 総合属性の耐性値 2 </summary>
    public int total_resistance_attr2 { get; set; }
    /// <summary> 総合属性の耐性値 3 </summary>
    public int total_resistance_attr3 { get; set; }
    /// <summary> 総合属性の耐性値 10 </summary>
    public int total_resistance_attr10 { get; set; }
    /// <summary> 総合属性の耐性値 11 </summary>
    public int total_resistance_attr11 { get; set; }
    /// <summary> 総合属性の耐性値 12 </summary>
    public int total_resistance_attr12 { get; set; }
    /// <summary> 総合属性の耐性値 20 </summary>
    public int total_resistance_attr20 { get; set; }
    /// <summary> 総合属性の耐性値 21 </summary>
    public int total_resistance_attr21 { get; set; }
    //>> バトル用プロパティ



    #region Utility

    public bool isOwn
    {
      get
      {
        // Compares the unit's player_id with the logged-in player's id.
        return App.core.playerVO.id == this.player_id;
      }
    }

    /// <summary> パーティー内での式姫の位置 </summary>
    public int party_unit_index
    {
      get
      {
        return PartyVO.GetPartyUnitIndexFor(this);
      }
    }

    /// <summary> 基本となる属性コード </summary>
    public int base_job_attribute_code
    {
      get
      {
        return JobAttributeMasterVO.GetBaseCode(job_attribute_code);
      }
    }

    /// <summary> 0_3等、アセットバンドルの元となる式姫フェイスネーム </summary>
    public string face_name
    {
      get
      {
        // appearance_code 12 gives "0_12". image_name and every asset path below are built from
        // this string.
        return "0_" + this.appearance_code;
      }
    }

    public const string STATUS_RESISTANCE1 = "resistance_attr1";
    public const string STATUS_RESISTANCE2 = "resistance_attr2";
    public const string STATUS_RESISTANCE3 = "resistance_attr3";
    public const string STATUS_RESISTANCE10 = "resistance_attr10";
    public const string STATUS_RESISTANCE11 = "resistance_attr11";
    public const string STATUS_RESISTANCE12 = "resistance_attr12";
    public const string STATUS_RESISTANCE20 = "resistance_attr20";
    public const string STATUS_RESISTANCE21 = "resistance_attr21";

    /// <summary> クエストで表示する式姫のチップパス(デフォルトは正面向き) </summary>
    public string chip_path
    {
      get
      {
        // Each path property appends image_name to a different AssetBundlePaths prefix, so all of
        // them change together when appearance_code changes.
        return AssetBundlePaths.char_chip_path + image_name;
      }
    }

    /// <summary> 寺院・個人結界の戦歴で表示される式姫アイコン </summary>
    public string face_icon_image_path
    {
      get
      {
        return AssetBundlePaths.face_icon_path + image_name;
      }
    }

    /// <summary> フェイスマスクのパス(フレーム) </summary>
    public string face_icon_mask_path
    {
      get
      {
        return AssetBundlePaths.face_icon_mask_path + image_name;
      }
    }

    /// <summary> 式姫のフェイスシーン画像のパス </summary>
    public string face_scene_image_path
    {
      get
      {
        return AssetBundlePaths.face_scene_path + image_name;
      }
    }

    /// <summary> 式姫画像の名前。ここから 各アセットバンドルのパスを取得する </summary>
    public string image_name
    {
      // appearance_code 12 gives "c_0_12_0001".
      get { return "c_" + face_name + "_0001"; }
    }

    /// <summary>
    /// Builds the same string as image_name from a code passed in, so 12 gives "c_0_12_0001"
    /// without needing an instance.
    /// </summary>
    public static string GetImageNameFromAppearanceCode( int shikihimeCode ){
      return "c_0_" + shikihimeCode + "_0001";
    }

    #endregion

    public static UnitVO GetMyUnit()
    {
      // Returns the first unit flagged player_unit_flg, or null if no unit has the flag.
      for (int i = 0; i < App.core.unitVOs.Count; i++)
      {
        UnitVO v = App.core.unitVOs[i];
        if (v.player_unit_flg == true)
        {
          return v;
        }
      }
      return null;
    }

    public ActiveAbilityVO GetActiveAbilityVO( int a_code )
    {
      // Reading active_abilities here builds the list on first use. Returns the first ability with
      // a_code, or null.
      for( int i = 0;i < active_abilities.Count;i++)
      {
        ActiveAbilityVO av = active_abilities[i];
        if( av.code == a_code )
        {
          return av;
        }
      }
      return null;
    }

    public List<ActiveAbilityVO> _active_abilities;
    /// <summary>
    /// Built once from the job master for job_code: one ActiveAbilityVO per code, with only code
    /// set. The result is cached in _active_abilities, so a later job_code change is not picked up
    /// unless that field is set to null.
    /// </summary>
    public List<ActiveAbilityVO> active_abilities{
      get {
        if( this._active_abilities != null) return this._active_abilities;

        this._active_abilities = new List<ActiveAbilityVO>();
        //今いる職業のコードを持っておく 
        var jobVO = App.core.jobMasters[job_code];
        foreach( var code in jobVO.active_ability_codes ){
          ActiveAbilityVO aVO = new ActiveAbilityVO();
          aVO.code = code;
          this._active_abilities.Add(aVO);
        }
        return this._active_abilities;
      }
    }

    public ShikihimeMasterVO shikihime_master
    {
      get
      {
        return App.core.shikihimeMasters[shikihime_code];
      }
    }

    public void ClearBuff()
    {
      // Clears only the six status flags. targeted, hate and the other UnitVOBase fields keep
      // their values.
      hasStun = false;
      hasStink = false;
      hasBerserker = false;
      hasPoison = false;
      hasSilence = false;
      hasBind = false;
    }

    /// <summary>
    /// This property hides the inherited battle_index field. Read through a UnitVO reference it
    /// returns id; read through a UnitVOBase reference it returns the field.
    /// </summary>
    public int battle_index { get { return id; } }

    /// <summary>
    /// 強化可能かどうかを返すメソッド
    /// </summary>
    public bool CanEnhance()
    {
      // Collects every enhancement master for this unit's shikihime_code. The current level comes
      // from the entry whose code equals enhancement_code, and the next level must exist at
      // current level + 1.
      List<EnhancementMasterVO> vos = App.core.enhancementMasterDic.Values.Where(vo => vo.shikihime_code == shikihime_code).ToList();
      var currentEnhanceLevel = vos.FirstOrDefault(vo => vo.code == enhancement_code).level;
      var next = vos.Find(vo => vo.level == (currentEnhanceLevel + 1));
      if (next == null) return false; //MAXを超えている強化はリストに存在しない
      // Every required item must be held in at least the required amount. If the next level needs
      // 5 of an item and the player holds 4, the result is false.
      foreach (var vo in next.requireItemVOs)
      {
        var item = App.core.items.FirstOrDefault(a => a.item_code == vo.itemVO.item_code);
        if (item == null || item.num < vo.itemVO.num) return false; //強化に必要な素材が足りない
      }
      return true;//強化可能
    }

    public bool CanEvolve()
    {
      // Finds the held item of master kind 120 whose kind_code equals shikihime_code.
      var userItemVO = App.core.items.Find(x => x.master.kind == 120 && x.master.kind_code == shikihime_code);
      // Needs rarity below MAX_RARITY, the item present, and at least required_soul_num_to_evolve
      // of it. At rarity 3 with 20 required and 20 held it returns true; at rarity 5 it returns
      // false whatever is held.
      return rarity < MAX_RARITY && userItemVO != null && userItemVO.num >= required_soul_num_to_evolve;
    }

  }
}
