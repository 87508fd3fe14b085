namespace Jalriren.VO
{
	/// <summary>
	/// 面の種類 (RegionMasterVO.kind と比べる。値は RegionMasterVO.KIND)
	/// </summary>
	public enum REGION_KIND
	{
		NORMAL = (int)RegionMasterVO.KIND.MAIN,
		UNIT = (int)RegionMasterVO.KIND.CHAR,
		TOWER = (int)RegionMasterVO.KIND.TOWER,
	}
}
