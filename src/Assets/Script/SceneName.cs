/// <summary>
/// Holds a small fixed set of string keys as constants, each equal to its identifier, and repeats
/// them in the names array for run-time enumeration or lookup. Unlike SEName, the list follows
/// declaration order rather than text order.
/// </summary>
public class SceneName {

	public const string Initialize = "Initialize";

	public const string PlayerCreate = "PlayerCreate";

	public const string SoundTest = "SoundTest";

	public const string EffectTest = "EffectTest";

	public const string AssetBundleDownload = "AssetBundleDownload";

	public const string AssetBundleCheck = "AssetBundleCheck";

	public const string OtherMenu = "OtherMenu";

	public const string UnitMenu = "UnitMenu";

	public const string SoloBattle = "SoloBattle";

	public const string RaidBattle = "RaidBattle";

	public const string ShopMenu = "ShopMenu";

	public const string PowerShop = "PowerShop";

	public const string PowerConfirm = "PowerConfirm";

	public const string AssetBundleFirstDownload = "AssetBundleFirstDownload";

	public const string BuyInformation = "BuyInformation";

	public const string Garden = "Garden";

	public const string WorldMap = "WorldMap";

	public const string GachaMenu = "GachaMenu";

	public const string Dummy = "Dummy";

	public const string CharMap = "CharMap";

	public const string Produce = "Produce";

	public const string TowerMap = "TowerMap";

	public const string Shop = "Shop";

	public const string TapStart = "TapStart";

	/// <summary>
	/// The index follows declaration order: names[0] is "Initialize" and names[23] is "TapStart".
	/// Because Shop and ShopMenu share a prefix, a prefix test on "Shop" matches both, so exact
	/// comparison is needed.
	/// </summary>
	public static readonly string[] names = new string[] { Initialize, PlayerCreate, SoundTest, EffectTest, AssetBundleDownload, AssetBundleCheck, OtherMenu, UnitMenu, SoloBattle, RaidBattle, ShopMenu, PowerShop, PowerConfirm, AssetBundleFirstDownload, BuyInformation, Garden, WorldMap, GachaMenu, Dummy, CharMap, Produce, TowerMap, Shop, TapStart };

}
