namespace Scenes.WorldMap
{
	/// <summary>
	/// ワールドマップで出すチュートリアルの種類 (TutorialProxy.Show / PlayerVO.IsUnlockTutorial に渡す)
	/// </summary>
	public static class TutorialManager
	{
		public const int TutorialKind_First_EVENT_EXP = 102;	// 初めてのイベントエリアの報酬を受け取った後
	}
}
