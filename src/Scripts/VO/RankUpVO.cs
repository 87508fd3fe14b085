/*
 * Records rank, maximum AP and maximum job level before and after a rank-up.
 */
namespace Jalriren.VO {
	public class RankUpVO {
		public int before_rank;
		public int before_max_ap;
		public int before_max_job_level;
		public int after_rank;
		public int after_max_ap;
		public int after_max_job_level;
	}
}
