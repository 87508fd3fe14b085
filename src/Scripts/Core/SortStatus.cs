/*
 * Saved sort type and direction for units, key rings and regions; all default to 0 and false.
 */
namespace Jalriren.Core
{
	/// <summary>一覧の並び替え設定</summary>
	public class SortStatus : SavableSingleton<SortStatus> {
		public int unit_sort_type;
		public bool unit_sort_is_ascending;
		public int keyRing_sort_type;
		public bool keyRing_sort_is_ascending;
		public int region_sort_type;
		public bool region_sort_is_ascending;
	}
}
