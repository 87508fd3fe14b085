/*
 * Describes up to three mission conditions for a quest, each given as a kind, a value and a job
 * kind. It turns each condition into display text.
 */
using System;

namespace Jalriren.VO
{
	[Serializable]
	public class MissionMasterVO
	{

		#region public members
		public const int DEATH_COUNT = 1;
		public const int CLEAR_TIME = 2;
		public const int UNIT_JOB = 3;
		public int code;
		public int first_kind;
		public int first_value;
		public int first_job_kind;
		public int second_kind;
		public int second_value;
		public int second_job_kind;
		public int last_kind;
		public int last_value;
		public int last_job_kind;

		public string first_text {
			get {
				return MissionText (first_kind, first_value, first_job_kind);
			}
		}

		public string second_text {
			get {
				return MissionText (second_kind, second_value, second_job_kind);
			}
		}

		public string last_text {
			get {
				return MissionText (last_kind, last_value, last_job_kind);
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// The kind selects the template. For example, kind CLEAR_TIME with value 90 gives
		/// "合計90秒以内でクリア". Only UNIT_JOB reads job_kind, using it as an index into
		/// GameInfoVO.JOB_KIND_LABEL. An unknown kind gives an empty string.
		/// </summary>
		public string MissionText(int kind, int value, int job_kind)
		{
			switch (kind) {
			case MissionMasterVO.DEATH_COUNT:
				return "倒された式姫が" + value + "体以内でクリア";
			case MissionMasterVO.CLEAR_TIME:
				return "合計" + value + "秒以内でクリア";
			case MissionMasterVO.UNIT_JOB:
				return GameInfoVO.JOB_KIND_LABEL[job_kind] + "系式姫を" + value + "体以上編成してクリア";
			}
			return string.Empty;
		}

		/// <summary>
		/// Indexes are 1-based: 1, 2 and 3 map to the first, second and last conditions, and any
		/// other value gives an empty string.
		/// </summary>
		public string MissionText(int index)
		{
			switch (index) {
			case 1:
				return first_text;
			case 2:
				return second_text;
			case 3:
				return last_text;
			}
			return string.Empty;
		}
		#endregion
	}
}
