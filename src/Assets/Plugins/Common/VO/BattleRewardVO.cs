/*
 * Carries the money, experience and item list that one battle grants.
 */
using System.Collections.Generic;
using UniLinq;
using Jalriren.Core;
using UniRx;

namespace Jalriren.VO
{
	public class BattleRewardVO
	{
		public int money;
		public int exp;
		public List<ItemVO> itemVOs;
	}
}
