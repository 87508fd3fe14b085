/*
 * Holds one chat message with its sender, an optional stamp and the sender's favorite appearance
 * code.
 */
using UnityEngine;

namespace Jalriren.VO
{
	public class MessageVO {

		#region public members
		public static int TYPE_WORLD = 1;

		public int id;
		public string content;
		public string time;
		public string player_name;
		public int player_id;
		public string stamp_name;
		public int favorite_appearance_code;

		#endregion
	}
}
