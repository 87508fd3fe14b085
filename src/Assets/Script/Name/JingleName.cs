namespace Jalriren.Messaging
{
	/// <summary>ジングル名の一覧（BGMName / SEName と同じ形）。src にジングル名の指定はない</summary>
	public class JingleName {
		public static readonly string[] names = new string[] { };
	}
}
