/*
 * Links the segment from from_start_pos to from_end_pos to a destination field given by name and
 * id.
 */
using UnityEngine;

namespace Jalriren.VO
{
	public class FieldMigrationPointVO
	{
		public Vector2 from_start_pos;
		public Vector2 from_end_pos;
		public string to_field_name;
		public int to_field_id;
	}
}
