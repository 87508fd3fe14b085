/*
 * Maps a battle buff to the icon texture and label shown for it, and builds the on-screen buff
 * icon from that pair. BuildBattleBuffIcon instantiates the icon prefab and calls GetIcon. GetIcon
 * switches on the buff's ability_kind and, for the stat kinds, also on its attr and buff flag, to
 * pick one of the textures assigned in the inspector and a Japanese label. Unknown kinds log an
 * error and yield a null texture with an empty label, and that pair is still passed on to the
 * built icon.
 */
using Jalriren.Battle;
using UnityEngine;

namespace Scenes.ExpeditionMenu.Battle
{
    public class BuffIconAsset : MonoBehaviour
    {

        /// <summary>
        /// Prefab cloned once per buff icon. Its root must carry a BattleBuffIcon component,
        /// because BuildBattleBuffIcon calls Initialize on the result of GetComponent without a
        /// null check.
        /// </summary>
        public GameObject prefabBuffIcon;

        /// <summary>
        /// Each single texture field here is returned by only one ability_kind case of GetIcon. A
        /// field left unassigned in the inspector makes that case return null.
        /// </summary>
        public Texture2D icon_absorb;
        public Texture2D icon_barrier;
        public Texture2D icon_berserker;
        public Texture2D icon_counter;

        public Texture2D icon_critical_up;

        public Texture2D icon_debuff;

        public Texture2D icon_offense_down;
        public Texture2D icon_offense_up;

        public Texture2D icon_defense_down;
        public Texture2D icon_defense_up;

        public Texture2D icon_magic_offense_down;
        public Texture2D icon_magic_offense_up;

        public Texture2D icon_magic_defense_down;
        public Texture2D icon_magic_defense_up;

        public Texture2D icon_poison;
        public Texture2D icon_protect;

        public Texture2D icon_quick_down;
        public Texture2D icon_quick_up;

        public Texture2D icon_rebirth;

        public Texture2D icon_regen;

        public Texture2D icon_regene_mp;

        public Texture2D icon_regene_stop;

        public Texture2D icon_silence;

        public Texture2D icon_stink;

        public Texture2D icon_stun;

        /// <summary>
        /// Per-level textures for the weaken kind (27). Element level-1 is used, so levels 1 to
        /// Length each get their own icon, and any other level falls back to element 0.
        /// </summary>
        public Texture2D[] icons_weaken;

        public Texture2D icon_hp_burst;

        public Texture2D icon_renyumi;
        public Texture2D icon_teishin;
        public Texture2D icon_tamashi_mamori;
        public Texture2D icon_jump_mode;
        public Texture2D icon_invisible;

        /// <summary>
        /// Creates a new icon object for one buff: GetIcon supplies the texture and label, and both
        /// are handed to the component together with the buff itself. Each call instantiates a
        /// fresh object, and this method neither parents nor destroys it.
        /// </summary>
        public BattleBuffIcon BuildBattleBuffIcon(BattleInfo.Buff buff)
        {
            var battleBuffIcon = Instantiate(prefabBuffIcon).GetComponent<BattleBuffIcon>();

            var info = string.Empty;

            var imgTexture = GetIcon(buff, out info);

            battleBuffIcon.Initialize(imgTexture, buff, info);

            return battleBuffIcon;
        }

        /// <summary>
        /// Returns the texture for a buff and sets info to its display label. Both start as null
        /// and empty, so any ability_kind or attr combination that no branch matches returns null
        /// with an empty label. Only kinds 2, 8 and 10 read the buff flag to choose an up or down
        /// icon, only kinds 2 and 10 read attr, and only kind 27 reads level; every other kind has
        /// a fixed icon.
        /// </summary>
        public Texture2D GetIcon(BattleInfo.Buff buff, out string info)
        {
            // These are local copies. The weaken branch reassigns level but leaves buff.level
            // itself unchanged.
            var attr = buff.attr;
            var isbuff = buff.buff;
            var level = buff.level;

            Texture2D tex = null;
            info = string.Empty;

            switch (buff.ability_kind)
            {
                // The attr tests are separate ifs, but their values are distinct, so at most one
                // matches. attr 1, 2 and 3 all give the physical defense icon and label, while 10,
                // 11, 12, 20 and 21 give the magic defense ones. Any other attr leaves tex null
                // and info empty, and nothing is logged.
                case 2: // 防御力アップ・ダウン(物理・魔法)
                    if (attr == 1)
                    {
                        if (isbuff)
                        {
                            tex = icon_defense_up;
                            info = "物理耐性アップ";
                        }
                        else
                        {
                            tex = icon_defense_down;
                            info = "物理耐性ダウン";
                        }
                    }
                    if (attr == 2)
                    {
                        if (isbuff)
                        {
                            tex = icon_defense_up;
                            info = "物理耐性アップ";
                        }
                        else
                        {
                            tex = icon_defense_down;
                            info = "物理耐性ダウン";
                        }
                    }
                    if (attr == 3)
                    {
                        if (isbuff)
                        {
                            tex = icon_defense_up;
                            info = "物理耐性アップ";
                        }
                        else
                        {
                            tex = icon_defense_down;
                            info = "物理耐性ダウン";
                        }
                    }
                    // From this value on, the defense branches switch to the magic-resistance
                    // textures. The attack case below splits on the same five codes.
                    if (attr == 10)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_defense_up;
                            info = "魔法耐性アップ";
                        }
                        else
                        {
                            tex = icon_magic_defense_down;
                            info = "魔法耐性ダウン";
                        }
                    }
                    if (attr == 11)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_defense_up;
                            info = "魔法耐性アップ";
                        }
                        else
                        {
                            tex = icon_magic_defense_down;
                            info = "魔法耐性ダウン";
                        }
                    }
                    if (attr == 12)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_defense_up;
                            info = "魔法耐性アップ";
                        }
                        else
                        {
                            tex = icon_magic_defense_down;
                            info = "魔法耐性ダウン";
                        }
                    }
                    //光
                    if (attr == 20)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_defense_up;
                            info = "魔法耐性アップ";
                        }
                        else
                        {
                            tex = icon_magic_defense_down;
                            info = "魔法耐性ダウン";
                        }
                    }
                    //闇
                    if (attr == 21)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_defense_up;
                            info = "魔法耐性アップ";
                        }
                        else
                        {
                            tex = icon_magic_defense_down;
                            info = "魔法耐性ダウン";
                        }
                    }
                    break;

                case 7: // 再生
                    tex = icon_regen;
                    info = "再生中";
                    break;

                case 8: // 速度
                    // attr is not consulted here, so a speed buff of any attr gets the same up or
                    // down icon.
                    if (isbuff)
                    {
                        tex = icon_quick_up;
                        info = "すばやさアップ";
                    }
                    else
                    {
                        tex = icon_quick_down;
                        info = "すばやさダウン";
                    }
                    break;

                case 9: // 反撃
                    tex = icon_counter;
                    info = "カウンター発動";
                    break;

                case 10: // 攻撃力アップ・ダウン(物理・魔法)
                    // Same attr split as the defense case: 1, 2 and 3 give the physical attack
                    // icons, and 10, 11, 12, 20 and 21 give the magic attack icons. Any other attr
                    // returns null with an empty label. For example, attr 11 with isbuff false
                    // yields icon_magic_offense_down and the label 魔法攻撃ダウン.
                    if (attr == 1)
                    {
                        if (isbuff)
                        {
                            tex = icon_offense_up;
                            info = "攻撃アップ";
                        }
                        else
                        {
                            tex = icon_offense_down;
                            info = "攻撃ダウン";
                        }
                    }
                    if (attr == 2)
                    {
                        if (isbuff)
                        {
                            tex = icon_offense_up;
                            info = "攻撃アップ";
                        }
                        else
                        {
                            tex = icon_offense_down;
                            info = "攻撃ダウン";
                        }
                    }
                    if (attr == 3)
                    {
                        if (isbuff)
                        {
                            tex = icon_offense_up;
                            info = "攻撃アップ";
                        }
                        else
                        {
                            tex = icon_offense_down;
                            info = "攻撃ダウン";
                        }
                    }
                    if (attr == 10)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_offense_up;
                            info = "魔法攻撃アップ";
                        }
                        else
                        {
                            tex = icon_magic_offense_down;
                            info = "魔法攻撃ダウン";
                        }
                    }
                    if (attr == 11)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_offense_up;
                            info = "魔法攻撃アップ";
                        }
                        else
                        {
                            tex = icon_magic_offense_down;
                            info = "魔法攻撃ダウン";
                        }
                    }
                    if (attr == 12)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_offense_up;
                            info = "魔法攻撃アップ";
                        }
                        else
                        {
                            tex = icon_magic_offense_down;
                            info = "魔法攻撃ダウン";
                        }
                    }
                    //光
                    if (attr == 20)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_offense_up;
                            info = "魔法攻撃アップ";
                        }
                        else
                        {
                            tex = icon_magic_offense_down;
                            info = "魔法攻撃ダウン";
                        }
                    }
                    //闇
                    if (attr == 21)
                    {
                        if (isbuff)
                        {
                            tex = icon_magic_offense_up;
                            info = "魔法攻撃アップ";
                        }
                        else
                        {
                            tex = icon_magic_offense_down;
                            info = "魔法攻撃ダウン";
                        }
                    }
                    break;

                case 12: // 毒
                    tex = icon_poison;
                    info = "毒状態";
                    break;

                case 14: // スタン
                    tex = icon_stun;
                    info = "スタン状態";
                    break;

                case 15: // 悪臭
                    tex = icon_stink;
                    info = "悪臭状態";
                    break;

                case 17: // 狂戦士
                    tex = icon_berserker;
                    info = "狂戦士発動中";
                    break;

                case 18: // 混乱
                    tex = icon_silence;
                    info = "混乱状態";
                    break;

                case 20: // 護法壁
                    tex = icon_barrier;
                    info = "護法壁中";
                    break;

                case 21: // 双魂
                    tex = icon_rebirth;
                    info = "双魂中";
                    break;

                case 22: // 黙想
                    tex = icon_regene_mp;
                    info = "黙想中";
                    break;

                case 23: // 呪縛
                    tex = icon_debuff;
                    info = "呪縛中";
                    break;

                case 24: // 生断
                    tex = icon_regene_stop;
                    info = "生断中";
                    break;

                case 25: // 吸収撃
                    tex = icon_absorb;
                    info = "吸収撃中";
                    break;

                case 26: // 抗体
                    tex = icon_protect;
                    info = "抗体";
                    break;

                case 27: // 衰退
                    // Out-of-range levels are reset to 1 rather than clamped to the nearest end.
                    // With three weaken textures, level 2 uses icons_weaken[1] and shows 衰退中（2）,
                    // while level 0 or level 5 both use icons_weaken[0] and show 衰退中（1）. The label
                    // is built from the same adjusted level, so it matches the chosen icon.
                    if (level <= 0 || level > icons_weaken.Length)
                    {
                        level = 1;
                    }
                    tex = icons_weaken[level - 1];
                    info = "衰退中（" + level + "）";
                    break;

                case 28: // 大打撃率アップ
                    tex = icon_critical_up;
                    info = "大打撃確率アップ";
                    break;

                case 29: // HP増幅
                    tex = icon_hp_burst;
                    info = "最大HPアップ";
                    break;

                case 31: // 連弓神輿
                    tex = icon_renyumi;
                    info = "連弓神輿";
                    break;

                case 33: // 挺身
                    tex = icon_teishin;
                    info = "挺身";
                    break;

                // Case order has no effect in a switch; 30 coming after 33 does not change which
                // branch a kind reaches.
                case 30: // 魂護
                    tex = icon_tamashi_mamori;
                    info = "魂護";
                    break;

                case 36: // 飛翔槍
                    tex = icon_jump_mode;
                    info = "飛翔槍";
                    break;

                case 37: // 飛翔
                    tex = icon_invisible;
                    info = "飛翔";
                    break;

                default:
                    // Kinds with no branch, such as 1, 3 or 32, are only logged. tex stays null
                    // and info stays empty, and BuildBattleBuffIcon still passes them to
                    // Initialize.
                    Debug.logger.LogError("Error", "not found ability_kind:" + buff.ability_kind);
                    break;
            }

            return tex;
        }
    }
}
