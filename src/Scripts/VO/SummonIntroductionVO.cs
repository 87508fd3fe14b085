/*
 * Summon introduction data: images, a select-summon flag, friend gacha and gold ticket counts, and
 * a gacha present.
 */
using System.Collections.Generic;
using Jalriren.Core;

namespace Jalriren.VO {
	public class SummonIntroductionVO {
		public List<IntroduceImageVO> introductionImageVOs;
		public bool is_select_summon;
		public int friend_gacha_num;
		public int gold_ticket_num;
		public GachaPresentVO gachaPresentVO;
	}
}
