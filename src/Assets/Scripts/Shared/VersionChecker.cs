/*
 * Reports Application.version and an inspector-set build number, 1 by default, as strings.
 */
using UnityEngine;

namespace Jalriren.SceneController
{
	/// <summary>アプリのバージョンとビルド番号（アクセスポイント取得とタイトル表示に使う）</summary>
	public class VersionChecker : MonoBehaviour
	{
		[SerializeField] int _buildNumber = 1;

		public string GetVersion()
		{
			return Application.version;
		}

		public string GetBuildNumber()
		{
			return _buildNumber.ToString();
		}
	}
}
