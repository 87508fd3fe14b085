using UnityEngine;

namespace Jalriren.Util
{
	/// <summary>
	/// 3次ベジェ曲線 (p0 から p3 へ、p1・p2 を制御点にして進む)
	/// </summary>
	public class Bezier
	{
		public Vector3 p0;
		public Vector3 p1;
		public Vector3 p2;
		public Vector3 p3;

		public Bezier(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
		{
			p0 = v0;
			p1 = v1;
			p2 = v2;
			p3 = v3;
		}

		/// <summary>
		/// t (0〜1) の位置
		/// </summary>
		public Vector3 GetPointAtTime(float t)
		{
			float u = 1.0f - t;
			return p0 * (u * u * u) + p1 * (3.0f * u * u * t) + p2 * (3.0f * u * t * t) + p3 * (t * t * t);
		}
	}
}
