/*
 * Player-side progress for one quest, with status constants; master looks up the matching
 * QuestMasterVO by quest_code on every read.
 */
using Jalriren.Core;

namespace Jalriren.VO {
	public class QuestVO {
		public const int QUEST_STATUS_RECEIPT = 1;
		public const int QUEST_STATUS_COMPLETE = 2;
		public const int QUEST_STATUS_OVER = 3;
		public const int QUEST_STATUS_EXPIRED = 4;

		public int id;
		public int quest_code;
		public int status;
		public int kind_amount;

		public QuestMasterVO master{
			get {
				return App.core.questMasters[quest_code];
			}
		}
	}
}
