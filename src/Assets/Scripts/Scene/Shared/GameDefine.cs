/*
 * Game-wide definitions; TIPS_TYPE names only TEXT, with value 0.
 */
namespace Jalriren.SceneController
{
	public class GameDefine
	{
		/// <summary>Tips の種類（TipsVO.kind）。TEXT 以外は画像だけのTips</summary>
		public enum TIPS_TYPE
		{
			TEXT = 0,
		}
	}
}
