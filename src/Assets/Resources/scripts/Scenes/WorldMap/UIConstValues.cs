using UnityEngine;

/// <summary>
/// UI の定数（パーティ番号の表示、パーティ戦力枠の色、職業ごとの枠の色）
/// </summary>
public static class UIConstValues
{
	/// <summary>パーティ番号（PartyVO.index 0..4）の表示</summary>
	public static readonly string[] PARTY_NUM_TEXT = { "1", "2", "3", "4", "5" };

	/// <summary>パーティ戦力枠の色（PartyVO.index 0..4, HTMLカラー）</summary>
	public static readonly string[] PARTY_POWR_COLOR_TABLE = { "#E83A3A", "#3A7BE8", "#3AB84A", "#E8C13A", "#A04AE8" };

	/// <summary>職業（job_kind 1:剣 2:槍 3:斧 4:弓 5:魔 6:癒）ごとの枠の色</summary>
	public static readonly Color[] COLOR_JOB = {
		Color.white, new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.5f, 0.9f), new Color(0.9f, 0.5f, 0.1f),
		new Color(0.2f, 0.7f, 0.3f), new Color(0.6f, 0.3f, 0.9f), new Color(0.9f, 0.8f, 0.2f),
	};
}
