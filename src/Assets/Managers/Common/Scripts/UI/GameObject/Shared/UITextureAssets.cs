using UnityEngine;

namespace Scenes.Shared {
	/// <summary>
	/// Holds shared UI textures and sprites assigned in the inspector. Other components read them
	/// through SceneLoader.Instance.uiAssets. The class has no logic, so any field a caller uses
	/// must be assigned in the scene or prefab.
	/// </summary>
	public class UITextureAssets : MonoBehaviour {
		/// <summary>
		/// RarityStars uses rarityStar1 for each star below rarity 5 and rarityStar5 alone for 5
		/// and above. It reads width and height from both, so both must be set.
		/// </summary>
		public Texture2D rarityStar1;
		public Texture2D rarityStar5;

		public Texture2D iconSword;
		public Texture2D iconSpear;
		public Texture2D iconBow;
		public Texture2D iconAxe;
		public Texture2D iconMagic;
		public Texture2D iconHeal;

		public Texture2D iconFire;
		public Texture2D iconWater;
		public Texture2D iconWind;
		public Texture2D iconLight;
		public Texture2D iconDark;
		public Texture2D iconNon;

		/// <summary>
		/// SkillListItem maps attribute IDs 1, 2, 3, 10, 11, 12, 20 and 21 to these eight textures,
		/// in the order they are declared.
		/// </summary>
		public Texture2D iconAttrCrash;
		public Texture2D iconAttrCut;
		public Texture2D iconAttrPierce;
		public Texture2D iconAttrFire;
		public Texture2D iconAttrWater;
		public Texture2D iconAttrWind;
		public Texture2D iconAttrLight;
		public Texture2D iconAttrDark;

		public Texture2D rankWhite;
		public Texture2D rankBronze;
		public Texture2D rankSilber;
		public Texture2D rankGold;
		public Texture2D rankPurple;
		public Texture2D rankRaibow;

		public Texture2D iconSwordBoss;
		public Texture2D iconSpearBoss;
		public Texture2D iconBowBoss;
		public Texture2D iconAxeBoss;
		public Texture2D iconMagicBoss;
		public Texture2D iconHealBoss;

		public Texture2D[] iconSoul;

		public Texture2D[] partyBase;
		public Sprite[] partyFrame;
		public Sprite[] partyBG;

		/// <summary>
		/// RequirePlayerLamps uses these two for open slots and occupied slots.
		/// </summary>
		public Texture2D _lampEmptyIcon;
		public Texture2D _lampExistIcon;

		public Texture2D[] _stampBalloon;

		public Texture2D[] _raidDifficultyIcons;	// RAID難易度

		public Texture2D[] _redNum;	// 赤い数値テクスチャ
		public Texture2D[] _yellowNum;	// 黄色い数値テクスチャ

		public Texture2D[] _enterableCounterIcon;	// 入場可能回数アイコン

		public Sprite[] _charMapFrame;

		public Texture2D[] _keyringFrameList;

		public Texture2D _raidMenuModal;
        
    }
}
