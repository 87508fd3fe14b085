using UnityEngine;

namespace Jalriren.Util
{
	/// <summary>
	/// string のフィールドを Sorting Layer 名として inspector で選ばせる印 (エディタ拡張が読む。実行時の処理はない)
	/// </summary>
	public class SortingLayerNameAttribute : PropertyAttribute
	{
		public SortingLayerNameAttribute(bool includeDefault)
		{
		}
	}
}
