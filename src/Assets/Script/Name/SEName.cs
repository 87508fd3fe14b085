/// <summary>
/// Gathers a fixed set of string keys as compile-time constants, then lists them again in the names
/// array so code can enumerate the keys or test membership at run time. Apart from ev_chikitin01,
/// each value matches its identifier exactly. The class has no methods and keeps no state other
/// than the static array, so no call order applies. The constants are resolved at compile time, and
/// the array is built by the static initializer before its first use. Keys are grouped by prefix
/// and declared in text-sort order, which the array repeats.
/// </summary>
public class SEName {

	/// <summary>
	/// The five unprefixed keys come first because their leading letters sort before "ev_" as text.
	/// "enemy..." still sorts before "ev_" because 'n' is less than 'v' at the second character.
	/// </summary>
	public const string bossdead = "bossdead";

	public const string critical = "critical";

	public const string enemydead = "enemydead";

	public const string enemypop = "enemypop";

	public const string enemyselect = "enemyselect";

	/// <summary>
	/// The ev_ group starts here and stays in text order. Numbered keys use a two-digit zero-padded
	/// suffix, so ev_wind01 through ev_wind06 are six separate entries rather than one key with a
	/// parameter.
	/// </summary>
	public const string ev_animal01 = "ev_animal01";

	public const string ev_appear01 = "ev_appear01";

	public const string ev_axecure01 = "ev_axecure01";

	public const string ev_axefall01 = "ev_axefall01";

	public const string ev_axewhoosh01 = "ev_axewhoosh01";

	public const string ev_barahime_appear = "ev_barahime_appear";

	public const string ev_bgm01 = "ev_bgm01";

	/// <summary>
	/// This numbered family starts at 02. A key built from the index 1 gives "ev_bird01", which
	/// matches no constant here and is absent from names.
	/// </summary>
	public const string ev_bird02 = "ev_bird02";

	public const string ev_bird03 = "ev_bird03";

	public const string ev_bite01 = "ev_bite01";

	public const string ev_bubble01 = "ev_bubble01";

	public const string ev_camera01 = "ev_camera01";

	public const string ev_cat01 = "ev_cat01";

	public const string ev_cat02 = "ev_cat02";

	public const string ev_change01 = "ev_change01";

	/// <summary>
	/// This is the only value that differs from its identifier: the string contains a hyphen, which
	/// a C# identifier cannot hold. Code that refers to SEName.ev_chikitin01 gets the hyphenated
	/// text. Code that types "ev_chikitin01" as a literal, or builds the key from the identifier's
	/// spelling, produces a string found nowhere in names.
	/// </summary>
	public const string ev_chikitin01 = "ev_chikiti-n01";

	public const string ev_clap01 = "ev_clap01";

	public const string ev_cloth01 = "ev_cloth01";

	public const string ev_clothcut01 = "ev_clothcut01";

	public const string ev_cupcrush01 = "ev_cupcrush01";

	public const string ev_cut01 = "ev_cut01";

	public const string ev_dig01 = "ev_dig01";

	public const string ev_dig02 = "ev_dig02";

	public const string ev_dish01 = "ev_dish01";

	public const string ev_dish02 = "ev_dish02";

	public const string ev_doorhit01 = "ev_doorhit01";

	public const string ev_down01 = "ev_down01";

	public const string ev_drink01 = "ev_drink01";

	public const string ev_enemyappear01 = "ev_enemyappear01";

	public const string ev_enemyappear02 = "ev_enemyappear02";

	public const string ev_enemyappear03 = "ev_enemyappear03";

	public const string ev_exp01 = "ev_exp01";

	public const string ev_fadein01 = "ev_fadein01";

	public const string ev_fadeout01 = "ev_fadeout01";

	public const string ev_fall01 = "ev_fall01";

	public const string ev_fall02 = "ev_fall02";

	public const string ev_fall03 = "ev_fall03";

	public const string ev_fight01 = "ev_fight01";

	/// <summary>
	/// A key built by appending a padded index works only within the declared range. For example,
	/// "ev_foot" + 3.ToString("00") gives "ev_foot03", which is declared. The index 5 gives
	/// "ev_foot05", which has no entry.
	/// </summary>
	public const string ev_foot01 = "ev_foot01";

	public const string ev_foot02 = "ev_foot02";

	public const string ev_foot03 = "ev_foot03";

	public const string ev_foot04 = "ev_foot04";

	public const string ev_gasa01 = "ev_gasa01";

	public const string ev_gear01 = "ev_gear01";

	public const string ev_grass01 = "ev_grass01";

	public const string ev_grass02 = "ev_grass02";

	public const string ev_grass03 = "ev_grass03";

	public const string ev_harp01 = "ev_harp01";

	public const string ev_harp02 = "ev_harp02";

	public const string ev_harp03 = "ev_harp03";

	public const string ev_harp04 = "ev_harp04";

	public const string ev_harp05 = "ev_harp05";

	public const string ev_hato01 = "ev_hato01";

	public const string ev_heartbeat01 = "ev_heartbeat01";

	public const string ev_hide01 = "ev_hide01";

	public const string ev_hit01 = "ev_hit01";

	public const string ev_jiai01 = "ev_jiai01";

	public const string ev_jiai02 = "ev_jiai02";

	public const string ev_jump01 = "ev_jump01";

	public const string ev_kamen01 = "ev_kamen01";

	public const string ev_karura01 = "ev_karura01";

	public const string ev_karura02 = "ev_karura02";

	public const string ev_keiyaku01 = "ev_keiyaku01";

	public const string ev_kick01 = "ev_kick01";

	public const string ev_knock01 = "ev_knock01";

	public const string ev_koma01 = "ev_koma01";

	/// <summary>
	/// Like ev_barahime_appear, ev_monsterfoot and ev_shiki_fo, this key has no numeric suffix, so
	/// an index-appending scheme can never produce it and it must be referenced by name.
	/// </summary>
	public const string ev_konten = "ev_konten";

	public const string ev_kurakake01 = "ev_kurakake01";

	public const string ev_kurakake02 = "ev_kurakake02";

	public const string ev_kurakake03 = "ev_kurakake03";

	public const string ev_lancewhoosh01 = "ev_lancewhoosh01";

	public const string ev_live01 = "ev_live01";

	public const string ev_live02 = "ev_live02";

	public const string ev_live03 = "ev_live03";

	public const string ev_live04 = "ev_live04";

	/// <summary>
	/// The unnumbered base key sits beside a 02 variant with no 01 between them. Index 1 therefore
	/// gives "ev_monsterfoot01", which is not declared, while the base key is reachable only as
	/// written.
	/// </summary>
	public const string ev_monsterfoot = "ev_monsterfoot";

	public const string ev_monsterfoot02 = "ev_monsterfoot02";

	public const string ev_nekojyarasi01 = "ev_nekojyarasi01";

	public const string ev_nekojyarasi02 = "ev_nekojyarasi02";

	public const string ev_paint01 = "ev_paint01";

	public const string ev_paper01 = "ev_paper01";

	public const string ev_paper02 = "ev_paper02";

	public const string ev_paper03 = "ev_paper03";

	public const string ev_paper04 = "ev_paper04";

	public const string ev_pencil01 = "ev_pencil01";

	public const string ev_pet01 = "ev_pet01";

	public const string ev_pinpon01 = "ev_pinpon01";

	public const string ev_pipipipi01 = "ev_pipipipi01";

	public const string ev_quiz01 = "ev_quiz01";

	public const string ev_rain01 = "ev_rain01";

	public const string ev_rain02 = "ev_rain02";

	public const string ev_rain03 = "ev_rain03";

	public const string ev_rockfall01 = "ev_rockfall01";

	public const string ev_roll01 = "ev_roll01";

	public const string ev_roll02 = "ev_roll02";

	public const string ev_roll03 = "ev_roll03";

	public const string ev_run01 = "ev_run01";

	public const string ev_sea01 = "ev_sea01";

	public const string ev_senbee_gun01 = "ev_senbee_gun01";

	public const string ev_sewayaki01 = "ev_sewayaki01";

	public const string ev_shake01 = "ev_shake01";

	public const string ev_shiki_fo = "ev_shiki_fo";

	public const string ev_slap01 = "ev_slap01";

	public const string ev_slidedoor01 = "ev_slidedoor01";

	public const string ev_spark01 = "ev_spark01";

	public const string ev_start01 = "ev_start01";

	public const string ev_steam01 = "ev_steam01";

	public const string ev_suzume01 = "ev_suzume01";

	public const string ev_sword01 = "ev_sword01";

	public const string ev_sword02 = "ev_sword02";

	public const string ev_sword03 = "ev_sword03";

	public const string ev_sword04 = "ev_sword04";

	public const string ev_sword05 = "ev_sword05";

	public const string ev_sword06 = "ev_sword06";

	public const string ev_sword07 = "ev_sword07";

	public const string ev_tawara01 = "ev_tawara01";

	public const string ev_thunder01 = "ev_thunder01";

	public const string ev_touch01 = "ev_touch01";

	public const string ev_touch02 = "ev_touch02";

	public const string ev_wake01 = "ev_wake01";

	public const string ev_warp01 = "ev_warp01";

	public const string ev_warp02 = "ev_warp02";

	public const string ev_water01 = "ev_water01";

	public const string ev_whoosh01 = "ev_whoosh01";

	public const string ev_whoosh02 = "ev_whoosh02";

	public const string ev_wind01 = "ev_wind01";

	public const string ev_wind02 = "ev_wind02";

	public const string ev_wind03 = "ev_wind03";

	public const string ev_wind04 = "ev_wind04";

	public const string ev_wind05 = "ev_wind05";

	public const string ev_wind06 = "ev_wind06";

	public const string ev_wing01 = "ev_wing01";

	public const string ev_yakatakisimi01 = "ev_yakatakisimi01";

	/// <summary>
	/// The se_ group sorts after every ev_ key because 's' is greater than 'e' as text. Within the
	/// group, the se_00_ keys come first because the digit '0' sorts before any letter.
	/// </summary>
	public const string se_00_enemystance = "se_00_enemystance";

	public const string se_00_magic = "se_00_magic";

	public const string se_00_ws = "se_00_ws";

	/// <summary>
	/// These keys follow text order, not numeric order: attr1, attr10, attr11, attr12, attr2,
	/// attr20, attr21, attr3. A key built as "se_effect_attr" + 2 gives "se_effect_attr2", which is
	/// declared, but the number 4 gives "se_effect_attr4", which has no entry.
	/// </summary>
	public const string se_effect_attr1 = "se_effect_attr1";

	public const string se_effect_attr10 = "se_effect_attr10";

	public const string se_effect_attr11 = "se_effect_attr11";

	public const string se_effect_attr12 = "se_effect_attr12";

	public const string se_effect_attr2 = "se_effect_attr2";

	public const string se_effect_attr20 = "se_effect_attr20";

	public const string se_effect_attr21 = "se_effect_attr21";

	public const string se_effect_attr3 = "se_effect_attr3";

	/// <summary>
	/// The recovery pair sorts after the attr keys because 'h' and 'm' are greater than 'e' at the
	/// fourth character.
	/// </summary>
	public const string se_hp_auto_recovery = "se_hp_auto_recovery";

	public const string se_mp_auto_recovery = "se_mp_auto_recovery";

	/// <summary>
	/// Skill suffixes are plain unpadded numbers, so "se_skill_" + 101 gives "se_skill_101". The
	/// group is in text order, not numeric order. For example, "1001" comes before "101" because
	/// their third characters compare as '0' against '1'.
	/// </summary>
	public const string se_skill_1001 = "se_skill_1001";

	public const string se_skill_101 = "se_skill_101";

	public const string se_skill_1011 = "se_skill_1011";

	public const string se_skill_102 = "se_skill_102";

	public const string se_skill_1021 = "se_skill_1021";

	public const string se_skill_103 = "se_skill_103";

	public const string se_skill_1031 = "se_skill_1031";

	public const string se_skill_104 = "se_skill_104";

	public const string se_skill_1041 = "se_skill_1041";

	public const string se_skill_105 = "se_skill_105";

	public const string se_skill_1051 = "se_skill_1051";

	public const string se_skill_106 = "se_skill_106";

	public const string se_skill_1061 = "se_skill_1061";

	public const string se_skill_107 = "se_skill_107";

	public const string se_skill_1071 = "se_skill_1071";

	public const string se_skill_108 = "se_skill_108";

	public const string se_skill_1081 = "se_skill_1081";

	public const string se_skill_109 = "se_skill_109";

	public const string se_skill_110 = "se_skill_110";

	public const string se_skill_111 = "se_skill_111";

	public const string se_skill_112 = "se_skill_112";

	public const string se_skill_113 = "se_skill_113";

	public const string se_skill_114 = "se_skill_114";

	public const string se_skill_115 = "se_skill_115";

	public const string se_skill_116 = "se_skill_116";

	/// <summary>
	/// The numbering has gaps: 116 is followed by 118, and 119 by 138. A key built from an
	/// arbitrary number should be checked against names before use, since "se_skill_117" matches
	/// nothing.
	/// </summary>
	public const string se_skill_118 = "se_skill_118";

	public const string se_skill_119 = "se_skill_119";

	public const string se_skill_138 = "se_skill_138";

	public const string se_skill_1561 = "se_skill_1561";

	public const string se_skill_2001 = "se_skill_2001";

	public const string se_skill_2011 = "se_skill_2011";

	public const string se_skill_2021 = "se_skill_2021";

	public const string se_skill_2031 = "se_skill_2031";

	public const string se_skill_2041 = "se_skill_2041";

	public const string se_skill_2051 = "se_skill_2051";

	public const string se_skill_2061 = "se_skill_2061";

	public const string se_skill_2071 = "se_skill_2071";

	public const string se_skill_2081 = "se_skill_2081";

	public const string se_skill_2091 = "se_skill_2091";

	public const string se_skill_2121 = "se_skill_2121";

	public const string se_skill_2141 = "se_skill_2141";

	public const string se_skill_3001 = "se_skill_3001";

	public const string se_skill_3011 = "se_skill_3011";

	public const string se_skill_3021 = "se_skill_3021";

	public const string se_skill_3031 = "se_skill_3031";

	public const string se_skill_3041 = "se_skill_3041";

	public const string se_skill_3051 = "se_skill_3051";

	public const string se_skill_3061 = "se_skill_3061";

	public const string se_skill_3071 = "se_skill_3071";

	public const string se_skill_4001 = "se_skill_4001";

	public const string se_skill_4011 = "se_skill_4011";

	public const string se_skill_4021 = "se_skill_4021";

	public const string se_skill_4031 = "se_skill_4031";

	public const string se_skill_4041 = "se_skill_4041";

	public const string se_skill_4051 = "se_skill_4051";

	public const string se_skill_4061 = "se_skill_4061";

	public const string se_skill_4071 = "se_skill_4071";

	public const string se_skill_4081 = "se_skill_4081";

	public const string se_skill_4091 = "se_skill_4091";

	public const string se_skill_4101 = "se_skill_4101";

	public const string se_skill_4111 = "se_skill_4111";

	public const string se_skill_4121 = "se_skill_4121";

	public const string se_skill_5001 = "se_skill_5001";

	public const string se_skill_5011 = "se_skill_5011";

	public const string se_skill_5021 = "se_skill_5021";

	public const string se_skill_5031 = "se_skill_5031";

	public const string se_skill_5041 = "se_skill_5041";

	public const string se_skill_5051 = "se_skill_5051";

	public const string se_skill_5061 = "se_skill_5061";

	public const string se_skill_5071 = "se_skill_5071";

	public const string se_skill_5081 = "se_skill_5081";

	public const string se_skill_5091 = "se_skill_5091";

	public const string se_skill_5101 = "se_skill_5101";

	public const string se_skill_5111 = "se_skill_5111";

	public const string se_skill_5121 = "se_skill_5121";

	public const string se_skill_5131 = "se_skill_5131";

	public const string se_skill_5151 = "se_skill_5151";

	public const string se_skill_5161 = "se_skill_5161";

	public const string se_skill_5171 = "se_skill_5171";

	public const string se_skill_5181 = "se_skill_5181";

	public const string se_skill_5191 = "se_skill_5191";

	public const string se_skill_5231 = "se_skill_5231";

	public const string se_skill_6001 = "se_skill_6001";

	public const string se_skill_6011 = "se_skill_6011";

	public const string se_skill_6021 = "se_skill_6021";

	public const string se_skill_6031 = "se_skill_6031";

	public const string se_skill_6041 = "se_skill_6041";

	public const string se_skill_6051 = "se_skill_6051";

	public const string se_skill_6061 = "se_skill_6061";

	public const string se_skill_6071 = "se_skill_6071";

	public const string se_skill_6081 = "se_skill_6081";

	public const string se_skill_6091 = "se_skill_6091";

	public const string se_skill_6101 = "se_skill_6101";

	public const string se_skill_6111 = "se_skill_6111";

	public const string se_skill_6121 = "se_skill_6121";

	public const string se_skill_6131 = "se_skill_6131";

	public const string se_skill_6141 = "se_skill_6141";

	public const string se_skill_6151 = "se_skill_6151";

	public const string se_skill_6161 = "se_skill_6161";

	public const string se_skill_6171 = "se_skill_6171";

	public const string se_skill_7001 = "se_skill_7001";

	public const string se_skill_7011 = "se_skill_7011";

	public const string se_skill_7021 = "se_skill_7021";

	public const string se_skill_7031 = "se_skill_7031";

	public const string se_skill_7041 = "se_skill_7041";

	public const string se_skill_7051 = "se_skill_7051";

	public const string se_skill_7071 = "se_skill_7071";

	public const string se_skill_7081 = "se_skill_7081";

	public const string se_skill_7091 = "se_skill_7091";

	public const string se_skill_7101 = "se_skill_7101";

	public const string se_skill_8011 = "se_skill_8011";

	public const string se_skill_8021 = "se_skill_8021";

	public const string se_skill_8031 = "se_skill_8031";

	public const string se_skill_8041 = "se_skill_8041";

	public const string se_skill_8051 = "se_skill_8051";

	public const string se_skill_8061 = "se_skill_8061";

	public const string se_skill_8071 = "se_skill_8071";

	public const string se_skill_8081 = "se_skill_8081";

	public const string se_skill_8091 = "se_skill_8091";

	public const string se_skill_8101 = "se_skill_8101";

	public const string se_skill_8111 = "se_skill_8111";

	public const string se_skill_8121 = "se_skill_8121";

	public const string se_skill_8131 = "se_skill_8131";

	public const string se_skill_8141 = "se_skill_8141";

	public const string se_skill_8151 = "se_skill_8151";

	public const string se_skill_8161 = "se_skill_8161";

	public const string se_skill_8171 = "se_skill_8171";

	public const string se_skill_8181 = "se_skill_8181";

	public const string se_skill_8191 = "se_skill_8191";

	public const string se_skill_8201 = "se_skill_8201";

	public const string se_skill_8211 = "se_skill_8211";

	public const string se_skill_8231 = "se_skill_8231";

	public const string se_skill_8261 = "se_skill_8261";

	public const string se_skill_8271 = "se_skill_8271";

	public const string se_skill_8281 = "se_skill_8281";

	public const string se_skill_8291 = "se_skill_8291";

	/// <summary>
	/// These short numbers sort after se_skill_8291 because text comparison stops at the first
	/// differing character. "86" beats "8291" since '6' is greater than '2', and "98" comes last
	/// since '9' is greater than '8'.
	/// </summary>
	public const string se_skill_86 = "se_skill_86";

	public const string se_skill_87 = "se_skill_87";

	public const string se_skill_98 = "se_skill_98";

	/// <summary>
	/// The two remaining unprefixed keys close the list because 'w' sorts after 's'.
	/// </summary>
	public const string wallattack01 = "wallattack01";

	public const string walldamage01 = "walldamage01";

	/// <summary>
	/// The array is written out by hand, so a new constant reaches enumeration or membership tests
	/// only if it is also added here, ideally at its sorted position. Each element is a const, so
	/// the array holds the final strings whenever the static initializer runs, regardless of field
	/// order. Const values are copied into calling code at compile time, so an edited value reaches
	/// other assemblies only after they are rebuilt. The readonly modifier fixes only the array
	/// reference, and any element write would be seen by every reader. Array.IndexOf compares exact
	/// strings and returns -1 for an absent key.
	/// </summary>
	public static readonly string[] names = new string[] { bossdead, critical, enemydead, enemypop, enemyselect, ev_animal01, ev_appear01, ev_axecure01, ev_axefall01, ev_axewhoosh01, ev_barahime_appear, ev_bgm01, ev_bird02, ev_bird03, ev_bite01, ev_bubble01, ev_camera01, ev_cat01, ev_cat02, ev_change01, ev_chikitin01, ev_clap01, ev_cloth01, ev_clothcut01, ev_cupcrush01, ev_cut01, ev_dig01, ev_dig02, ev_dish01, ev_dish02, ev_doorhit01, ev_down01, ev_drink01, ev_enemyappear01, ev_enemyappear02, ev_enemyappear03, ev_exp01, ev_fadein01, ev_fadeout01, ev_fall01, ev_fall02, ev_fall03, ev_fight01, ev_foot01, ev_foot02, ev_foot03, ev_foot04, ev_gasa01, ev_gear01, ev_grass01, ev_grass02, ev_grass03, ev_harp01, ev_harp02, ev_harp03, ev_harp04, ev_harp05, ev_hato01, ev_heartbeat01, ev_hide01, ev_hit01, ev_jiai01, ev_jiai02, ev_jump01, ev_kamen01, ev_karura01, ev_karura02, ev_keiyaku01, ev_kick01, ev_knock01, ev_koma01, ev_konten, ev_kurakake01, ev_kurakake02, ev_kurakake03, ev_lancewhoosh01, ev_live01, ev_live02, ev_live03, ev_live04, ev_monsterfoot, ev_monsterfoot02, ev_nekojyarasi01, ev_nekojyarasi02, ev_paint01, ev_paper01, ev_paper02, ev_paper03, ev_paper04, ev_pencil01, ev_pet01, ev_pinpon01, ev_pipipipi01, ev_quiz01, ev_rain01, ev_rain02, ev_rain03, ev_rockfall01, ev_roll01, ev_roll02, ev_roll03, ev_run01, ev_sea01, ev_senbee_gun01, ev_sewayaki01, ev_shake01, ev_shiki_fo, ev_slap01, ev_slidedoor01, ev_spark01, ev_start01, ev_steam01, ev_suzume01, ev_sword01, ev_sword02, ev_sword03, ev_sword04, ev_sword05, ev_sword06, ev_sword07, ev_tawara01, ev_thunder01, ev_touch01, ev_touch02, ev_wake01, ev_warp01, ev_warp02, ev_water01, ev_whoosh01, ev_whoosh02, ev_wind01, ev_wind02, ev_wind03, ev_wind04, ev_wind05, ev_wind06, ev_wing01, ev_yakatakisimi01, se_00_enemystance, se_00_magic, se_00_ws, se_effect_attr1, se_effect_attr10, se_effect_attr11, se_effect_attr12, se_effect_attr2, se_effect_attr20, se_effect_attr21, se_effect_attr3, se_hp_auto_recovery, se_mp_auto_recovery, se_skill_1001, se_skill_101, se_skill_1011, se_skill_102, se_skill_1021, se_skill_103, se_skill_1031, se_skill_104, se_skill_1041, se_skill_105, se_skill_1051, se_skill_106, se_skill_1061, se_skill_107, se_skill_1071, se_skill_108, se_skill_1081, se_skill_109, se_skill_110, se_skill_111, se_skill_112, se_skill_113, se_skill_114, se_skill_115, se_skill_116, se_skill_118, se_skill_119, se_skill_138, se_skill_1561, se_skill_2001, se_skill_2011, se_skill_2021, se_skill_2031, se_skill_2041, se_skill_2051, se_skill_2061, se_skill_2071, se_skill_2081, se_skill_2091, se_skill_2121, se_skill_2141, se_skill_3001, se_skill_3011, se_skill_3021, se_skill_3031, se_skill_3041, se_skill_3051, se_skill_3061, se_skill_3071, se_skill_4001, se_skill_4011, se_skill_4021, se_skill_4031, se_skill_4041, se_skill_4051, se_skill_4061, se_skill_4071, se_skill_4081, se_skill_4091, se_skill_4101, se_skill_4111, se_skill_4121, se_skill_5001, se_skill_5011, se_skill_5021, se_skill_5031, se_skill_5041, se_skill_5051, se_skill_5061, se_skill_5071, se_skill_5081, se_skill_5091, se_skill_5101, se_skill_5111, se_skill_5121, se_skill_5131, se_skill_5151, se_skill_5161, se_skill_5171, se_skill_5181, se_skill_5191, se_skill_5231, se_skill_6001, se_skill_6011, se_skill_6021, se_skill_6031, se_skill_6041, se_skill_6051, se_skill_6061, se_skill_6071, se_skill_6081, se_skill_6091, se_skill_6101, se_skill_6111, se_skill_6121, se_skill_6131, se_skill_6141, se_skill_6151, se_skill_6161, se_skill_6171, se_skill_7001, se_skill_7011, se_skill_7021, se_skill_7031, se_skill_7041, se_skill_7051, se_skill_7071, se_skill_7081, se_skill_7091, se_skill_7101, se_skill_8011, se_skill_8021, se_skill_8031, se_skill_8041, se_skill_8051, se_skill_8061, se_skill_8071, se_skill_8081, se_skill_8091, se_skill_8101, se_skill_8111, se_skill_8121, se_skill_8131, se_skill_8141, se_skill_8151, se_skill_8161, se_skill_8171, se_skill_8181, se_skill_8191, se_skill_8201, se_skill_8211, se_skill_8231, se_skill_8261, se_skill_8271, se_skill_8281, se_skill_8291, se_skill_86, se_skill_87, se_skill_98, wallattack01, walldamage01 };

}
