/*
 * Describes an evolution: the ItemVO list and soul counts it requires, plus two parallel sets of
 * job values, one prefixed success_ and one accident_. Each set gives a name, star count, kind,
 * cap flag, level, experience, next experience, rarity and code. itemVOs starts as an empty list.
 */
using System.Collections.Generic;
using LitJson;

namespace Jalriren.VO
{
	public class EvolveVO
	{
    	public List<ItemVO> itemVOs = new List<ItemVO>();
	    public int require_soul_code;
	    public int require_soul_num;
        public int require_almighty_soul_num;
        public string success_job_name;
        public int success_job_star_num;
        public int success_job_kind;
        public bool success_job_over_cap;
        public int success_job_level;
        public int success_job_exp;
        public int success_job_next_exp;
        public int success_job_rarity;
        public int success_job_code;
        public string accident_job_name;
        public int accident_job_star_num;
        public int accident_job_kind;
        public bool accident_job_over_cap;
        public int accident_job_level;
        public int accident_job_exp;
        public int accident_job_next_exp;
        public int accident_job_rarity;
        public int accident_job_code;
	}
}
