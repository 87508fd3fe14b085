// Stand-in for Twitter Kit for Unity (TwitterKit.Unity.Twitter, TwitterSession, ApiError): nobody is signed in and every login fails as cancelled.
using System;

namespace TwitterKit.Unity
{
	public class TwitterSession
	{
	}

	public class ApiError
	{
		public int code;
		public string message;
	}

	public static class Twitter
	{
		public static TwitterSession Session { get { return null; } }

		public static void Init()
		{
		}

		public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
		{
			if (failureCallback != null) failureCallback(new ApiError { code = 1, message = "User cancelled the login." });
		}
	}
}
