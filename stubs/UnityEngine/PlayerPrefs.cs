// Stand-in for the Unity engine: PlayerPrefs, persisted to PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> cache;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (cache != null) return cache;
				cache = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
						cache[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
							: p.Value.TryGetInt32(out var i) && p.Value.GetRawText().All(c => c == '-' || char.IsDigit(c)) ? (object)i : p.Value.GetSingle();
				return cache;
			}
		}

		static T Get<T>(string key, T defaultValue) { return Prefs.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
		/// <summary>
		/// Every set writes the whole file at once in this stub, while Unity keeps changes in
		/// memory until Save or the application quits.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }

		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out var v) && v is int i ? i : Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }
	}
}
