/*
 * Player progress in one region. master, unitVO and katagami_num are recomputed from application
 * data on each read.
 */
using Jalriren.Core;
using UniLinq;

namespace Jalriren.VO {
	public class RegionVO {
		public int region_code;
		public int current_area_code;
		public int enterable_count;

		public RegionMasterVO master {
			get{
				return App.core.regionMasterDic[region_code];
			}
		}

		public UnitVO unitVO {
			get{
				return App.core.unitVOs.FirstOrDefault((vo) => vo.shikihime_code == master.required_shikihime_code);
			}
		}

		public int katagami_num{
			get {
				var itemVO = App.core.items.FirstOrDefault((vo) => vo.master.kind_code == master.required_shikihime_code);
				// Returns 0 when no held item's master kind_code matches the region's required
				// code.
				return itemVO != null ? itemVO.num : 0;
			}
		}
    }
}
