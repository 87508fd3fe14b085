namespace Jalriren.VO
{
	/// <summary>
	/// ハイネモの集い紹介用画像VO
	/// </summary>
	public class IntroduceImageVO
	{
		/// <summary>
		/// 区分
		/// </summary>
		public int type;
		/// <summary>
		/// 画像パス
		/// </summary>
		public string path;
		/// <summary>
		/// リンク先（サイトUrl部分を除いた相対パス）
		/// </summary>
		public string site_url;
	}
}
