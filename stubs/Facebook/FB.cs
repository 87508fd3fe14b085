// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB, ILoginResult): nobody is signed in and every login is cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface ILoginResult
	{
		bool Cancelled { get; }
	}

	public static class FB
	{
		class LoginResult : ILoginResult
		{
			public bool Cancelled { get { return true; } }
		}

		public static bool IsLoggedIn { get { return false; } }

		public static void Init(Action onInitComplete)
		{
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			// Cancelled at once; the SDK prompts the user.
			if (callback != null) callback(new LoginResult());
		}
	}
}
