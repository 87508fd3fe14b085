/*
 * Holds two point balances, free and charged, as plain integers.
 */
namespace Jalriren.VO
{
	public class BuyInformationVO
	{
		public int free_point;
		public int charge_point;
	}
}
