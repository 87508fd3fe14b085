// Stand-in for the Unity engine: Debug (prints to the console), Application, SystemInfo, Screen, Input (no input arrives).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	// Unity 5's Debug.logger.
	public interface ILogger
	{
		void Log(object message);
		void LogWarning(string tag, object message);
		void LogError(string tag, object message);
	}

	public static class Debug
	{
		sealed class UnityLogger : ILogger
		{
			public void Log(object message) { Debug.Log(message); }
			public void LogWarning(string tag, object message) { Write(LogType.Warning, tag + ": " + message, ""); }
			public void LogError(string tag, object message) { Write(LogType.Error, tag + ": " + message, ""); }
		}
		public static ILogger logger { get; } = new UnityLogger();
#if DEBUG
		public static bool isDebugBuild { get { return true; } }
#else
		public static bool isDebugBuild { get { return false; } }
#endif

		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), ""); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? ""); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		static void Write(LogType type, string message, string stackTrace)
		{
			Console.WriteLine(type == LogType.Log ? message : type + ": " + message + (stackTrace == "" ? "" : "\n" + stackTrace));
			Application.Raise(message, stackTrace, type);
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceivedThreaded;
		internal static void Raise(string condition, string stackTrace, LogType type) { logMessageReceivedThreaded?.Invoke(condition, stackTrace, type); }

		internal static string dataPath;
		// Setting UNITY_PERSISTENT_DATA_PATH (default: <temp>/Jalriren).
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					dataPath = string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), "Jalriren") : p;
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
		}
		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; } }
	}

	public static class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return new Vector3(0, 0, 0); } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
