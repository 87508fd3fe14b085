global using BattleInfo = Jalriren.Battle.BattleInfo;
using System.Collections.Generic;

namespace Jalriren.Battle.BattleInfo
{
    /// <summary>
    /// ActionInfo, HotDotInfo and HpBurstInfo share battle_message_id through this class. The other
    /// info classes do not derive from it.
    /// </summary>
    public abstract class InfoBase
    {
        /// <summary>
        /// ログのインデックス
        /// </summary>
        public int battle_message_id;
    }


	/// <summary>
    /// 行動に関する情報
    /// </summary>
    public class ActionInfo : InfoBase
    {
        /// <summary>
        /// 行動の詳細
        /// </summary>
        public ActionDetail action;

        /// <summary>
        /// 行動対象
        /// </summary>
        public List<Unit> targets;

        /// <summary>
        /// 行動者
        /// </summary>
        public Unit actor;

        /// <summary>
        /// 行動後のアイテム所持数
        /// </summary>
        /// <remarks>消費重複等で複数個ある場合もある</remarks>
        public List<Item> items;
    }

    /// <summary>
    /// HOT-DOT-SKILLの情報
    /// </summary>
    public class HotDotInfo : InfoBase
    {
        /// <summary>
        /// 回復量
        /// </summary>
        public int value;

        /// <summary>
        /// 行動者
        /// </summary>
        public Unit actor;
    }

    /// <summary>
    /// HP変動情報
    /// </summary>
    public class HpBurstInfo : InfoBase
    {
        /// <summary>
        /// 変動値
        /// </summary>
        public int value;

        /// <summary>
        /// 要因となった行動者
        /// </summary>
        public Unit actor;

		public string ability_name;
    }

    /// <summary>
    /// オート設定のキュー
    /// </summary>
    public class NextAutoTargetInfo
    {
        /// <summary>
        /// プレイヤーID
        /// </summary>
        public int player_id;

        /// <summary>
        /// ターゲットのインデックス
        /// </summary>
        public int target_index;
    }

    /// <summary>
    /// アイテム所持数同期用
    /// </summary>
    public class SyncItemInfo
    {
        public int player_id;

        public List<Item> items;
    }

    /// <summary>
    /// プレイヤーの情報
    /// </summary>
    public class PlayerDetail
    {
        /// <summary>
        /// プレイヤーの識別番号
        /// </summary>
        public int player_id;

        /// <summary>
        /// パーティーの並び順
        /// </summary>
        public int party_index;

        /// <summary>
        /// ターゲットのインデックス
        /// </summary>
        public int target_index;

        /// <summary>
        /// パーティータイプ 現在は未設定
        /// </summary>
        public string party_type;

        /// <summary>
        /// プレイヤーの名前
        /// </summary>
        public string name;

        /// <summary>
        /// ターン経過開始待ち状態であるか
        /// </summary>
        public bool waiting;

        /// <summary>
        /// ノックバック準備中であるか
        /// </summary>
        public bool knockback;

        /// <summary>
        /// 入出場ステータス
        /// </summary>
        /// <remarks>戦闘中にパーティから外された/途中から参加したプレイヤーかどうか</remarks>
        public int in_out_status;

        /// <summary>
        /// ユニット情報（初回情報取得時のみ）
        /// </summary>
        public List<Unit> units;

        /// <summary>
        /// アイテム情報（初回情報取得時のみ）
        /// </summary>
        public List<Item> items;
    }

    /// <summary>
    /// 行動の詳細情報
    /// </summary>
    public class ActionDetail
    {
        /// <summary>
        /// 行動の種別
        /// </summary>
        public string action;

        /// <summary>
        /// 行動の名前
        /// </summary>
        public string name;

        /// <summary>
        /// 行動のコード
        /// </summary>
        public int code;

        /// <summary>
        /// 行動の種別
        /// </summary>
        public int kind;

        /// <summary>
        /// 能力攻撃種別
        /// </summary>
        public int ability_kind;

        /// <summary>
        /// 魔法攻撃の場合 1、それ以外 0
        /// </summary>
        public bool magic_flg;

        /// <summary>
        /// 攻撃対象
        /// </summary>
        public int target_kind;

        /// <summary>
        /// 発動にSPを消費するかどうか
        /// </summary>
        public bool use_sp;

        /// <summary>
        /// 固有スキルかどうか
        /// </summary>
        public bool stance;
    } 

    /// <summary>
    /// ユニットの情報
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// ユニットの種類
        /// </summary>
        public int unit_type;

        /// <summary>
        /// ユニット識別番号
        /// </summary>
        public int id;

        /// <summary>
        /// 戦闘中ユニット順番
        /// </summary>
        public int battle_index;

        /// <summary>
        /// パーティ順
        /// </summary>
        public int party_index;

        /// <summary>
        /// ATB経過時間
        /// </summary>
        public int until_next_turn;

        /// <summary>
        /// ATB待機時間
        /// </summary>
        /// <remarks>攻撃力等で短縮された場合はその時間の値</remarks>
        public int atb_total_msec;

        /// <summary>
        /// 体力の現在の値
        /// </summary>
        public int real_hp;

        /// <summary>
        /// 魔力の現在の値
        /// </summary>
        public int real_mp;

        /// <summary>
        /// バリアの現在の値
        /// </summary>
        public int real_barrier_hp;

        /// <summary>
        /// バリアの最大値
        /// </summary>
        public int max_barrier_hp;

        /// <summary>
        /// 体力の最大値
        /// </summary>
        public int max_hp;

        /// <summary>
        /// 魔力の最大値
        /// </summary>
        public int max_mp;

        /// <summary>
        /// SPの値
        /// </summary>
        public int sp;

        /// <summary>
        /// BUFF/DEBUFFの情報
        /// </summary>
        public List<Buff> buffs;

        /// <summary>
        /// 能力攻撃情報
        /// </summary>
        public List<Ability> ability_info;

        /// <summary>
        /// Effect情報
        /// </summary>
        public Effect effect_info;

        /// <summary>
        /// 隊列ポジション
        /// </summary>
        public int pos;

        /// <summary>
        /// ヘイト対象の敵ユニットID
        /// </summary>
        /// <remarks>敵ユニットのみ対象</remarks>
        public int hate_unit_id;
    }

    /// <summary>
    /// 能力攻撃の情報
    /// </summary>
    public class Ability
    {
        /// <summary>
        /// 能力攻撃のコード
        /// </summary>
        public int code;

        /// <summary>
        /// アニメ再生残り時間
        /// </summary>
        public int left_msec;

        /// <summary>
        /// Leaves code and left_msec at 0.
        /// </summary>
        public Ability()
        {
        }

        public Ability(int code, int left_msec)
        {
            this.code = code;
            this.left_msec = left_msec;
        }
    }

    /// <summary>
    /// Effect情報
    /// </summary>
    public class Effect
    {
        /// <summary>
        /// 効果演出名
        /// </summary>
        /// <remarks>存在しない場合は NULL</remarks>
        public string effect_name;

        /// <summary>
        /// HP変動値
        /// </summary>
        /// <remarks>ダメージ時はマイナス</remarks>
        public List<int> hp_value;

        /// <summary>
        /// MP変動値
        /// </summary>
        /// <remarks>ダメージ時はマイナス</remarks>
        public List<int> mp_value;

        /// <summary>
        /// BARRIER_HP変動値
        /// </summary>
        /// <remarks>ダメージ時はマイナス</remarks>
        public List<int> barrier_hp_value;

        /// <summary>
        /// HP効果タイプ
        /// </summary>
        public int hp_type;

        /// <summary>
        /// MP効果タイプ
        /// </summary>
        public int mp_type;

        /// <summary>
        /// 名前
        /// </summary>
        public string name;

        /// <summary>
        /// 能力攻撃種別
        /// </summary>
        public int ability_kind;

        /// <summary>
        /// クリティカルフラグ
        /// </summary>
        public bool critical;

        /// <summary>
        /// 2回攻撃フラグ
        /// </summary>
        public bool double_flg;

        /// <summary>
        /// 反撃フラグ
        /// </summary>
        /// <remarks>反撃による攻撃の場合に 1</remarks>
        public bool counter_flg;

        /// <summary>
        /// ミスフラグ
        /// </summary>
        /// <remarks>回避によりミスを行っている場合に 1</remarks>
        public bool miss;
    }

    /// <summary>
    /// アイテムの所持数の情報
    /// </summary>
    public class Item
    {
        /// <summary>
        /// アイテムのコード
        /// </summary>
        public int code;

        /// <summary>
        /// 使用対象プレイヤーの残り時間
        /// </summary>
        /// <remarks>0の場合はユニット所持アイテム</remarks>
        public int left_msec;

        /// <summary>
        /// アイテム所持数
        /// </summary>
        public int num;

        /// <summary>
        /// アイテム所持モンスタ
        /// </summary>
        /// <remarks>left_msecが0で未所持の場合は省略</remarks>
        public int? unit_id;
    }

    /// <summary>
    /// BUFF情報
    /// </summary>
    public class Buff
    {
        /// <summary>
        /// 能力攻撃種別
        /// </summary>
        public int ability_kind;

        /// <summary>
        /// STARTかENDか
        /// </summary>
        public bool start;

        /// <summary>
        /// BUFFかDEBUFFか
        /// </summary>
        public bool buff;

        /// <summary>
        /// 対象パラメータ
        /// </summary>
        public int attr;

        /// <summary>
        /// レベル
        /// </summary>
        public int level;

        /// <summary>
        /// ログ表示用の値
        /// </summary>
        public int value;

        /// <summary>
        /// 発動者
        /// </summary>
        public Unit actor;
    }

    /// <summary>
    /// ノックバック
    /// </summary>
    public class Knockback
    {
        /// <summary>
        /// ノックバック状態のプレイヤー情報
        /// </summary>
        public PlayerDetail player_info;
        /// <summary>
        /// 解除された敵のインデックス
        /// </summary>
        public int enemy_battle_index;

        /// <summary>
        /// ヘイトの１位
        /// </summary>
        public int hate_top_unit_id;
    }

    /// <summary>
    /// スタンプ
    /// </summary>
    public class Stamp
    {
        /// <summary>
        /// スタンプ名
        /// </summary>
        public string stamp_name;

        public int player_id;

        public bool in_battle;
    }

    /// <summary>
    /// Does not derive from InfoBase, so it carries no battle_message_id.
    /// </summary>
    public class FailedInfo
    {
        public Unit actor;
        public string rejected_cmd;
        public string message;
    }

    /// <summary>
    /// Also outside InfoBase.
    /// </summary>
    public class StancePrepareInfo
    {
        /// <summary>
        /// 戦闘不能を除いた順番
        /// </summary>
        public int battle_index;
        public string name;
        public List<int> share_targets;
    }
}
