using Jalriren.VO;

namespace Scenes.Gacha
{
	/// <summary>
	/// ガチャ景品のアイテム種別 (ItemMasterVO.kind と比べる)
	/// </summary>
	public static class GachaKinds
	{
		public const int ShikihimeExp = (int)ItemMasterVO.ITEM_KIND.KATAGAMI;	// 式姫 (型紙)
	}
}
