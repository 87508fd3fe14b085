/*
 * Folder prefixes for asset bundle names, one per asset kind; each value is the constant's name
 * without its _path suffix and ends in a slash, so a bundle name is built by plain concatenation,
 * for example face_icon_path plus a file name gives "face_icon/" followed by that name. The
 * constants hold no file names themselves, so callers supply the part after the slash, and
 * changing a value changes the folder for every caller that builds names from it.
 */
namespace Jalriren.Core.AssetBundle
{
	/// <summary>
	/// アセットバンドル名の接頭辞（種類ごとのフォルダ）。バンドル名 = 接頭辞 + ファイル名
	/// </summary>
	public static class AssetBundlePaths
	{
		public const string battle_face_mask_path = "battle_face_mask/";
		public const string battle_face_path = "battle_face/";
		public const string battle_field_2d_path = "battle_field_2d/";
		public const string bgm_path = "bgm/";
		public const string boss_chip_path = "boss_chip/";
		public const string char_chip_path = "char_chip/";
		public const string effect_chip_path = "effect_chip/";
		public const string enemy_chip_path = "enemy_chip/";
		public const string face_icon_mask_path = "face_icon_mask/";
		public const string face_icon_path = "face_icon/";
		public const string face_scene_2d_path = "face_scene_2d/";
		public const string face_scene_path = "face_scene/";
		public const string garden_object_path = "garden_object/";
		public const string item_icon_path = "item_icon/";
		public const string jingle_path = "jingle/";
		public const string keyring_icon_path = "keyring_icon/";
		public const string keyring_path = "keyring/";
		public const string map_bg_path = "map_bg/";
		public const string monster_small_icon_path = "monster_small_icon/";
		public const string se_path = "se/";
		public const string shop_icon_path = "shop_icon/";
		public const string skill_icon_path = "skill_icon/";
		public const string stamp_path = "stamp/";
		public const string story_symbol_path = "story_symbol/";
		public const string story_voice_path = "story_voice/";
		public const string system_voice_path = "system_voice/";
		public const string tips_path = "tips/";
	}
}
