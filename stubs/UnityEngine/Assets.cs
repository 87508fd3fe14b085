// Stand-in for the Unity engine: assets (Resources, ScriptableObject, TextAsset, AssetBundleManifest, Caching, JsonUtility).
// Assets the machine does not have come back as blank placeholders of the asked type.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject)) { var go = new GameObject(path) { isAsset = true, keepOnLoad = true }; EngineHost.MarkPlaceholder(go); return go; }
			var o = (Object)Placeholders.Blank(type);
			o.name = path;
			return o;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	// A blank bundle: its bytes may name its asset's engine type ("Texture2D") and, for a prefab, the components that it
	// carries ("GameObject Namespace.Component"); else the asset is a blank of the asked type.
	public class AssetBundle : Object
	{
		internal Type assetType;
		internal Type[] components = new Type[0];
		internal AssetBundle(string url, string description)
		{
			name = url;
			var words = description.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			assetType = words.Length > 0 ? typeof(Object).Assembly.GetType("UnityEngine." + words[0]) : null;
			components = words.Skip(1).Select(n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).FirstOrDefault(t => t != null)).Where(t => t != null).ToArray();
		}
		public T LoadAsset<T>(string name) where T : Object
		{
			var asset = Resources.Load(name, assetType != null && typeof(T).IsAssignableFrom(assetType) ? assetType : typeof(T));
			if (asset is GameObject go) foreach (var c in components) go.AddComponent(c);
			return (T)asset;
		}
		public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest { isDone = true }; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// The asset's type is not known here: asset is null, callers ask LoadAsset<T> for a blank of their type.
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
	}

	public struct Hash128
	{
		readonly string hex;
		internal Hash128(string hex) { this.hex = hex; }
		public override string ToString() { return hex ?? "00000000000000000000000000000000"; }
	}

	// The asset host's blank bundles differ by their names only: a bundle's hash is made from its name.
	public class AssetBundleManifest : Object
	{
		public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(assetBundleName))).ToLowerInvariant()); }
	}

	// The engine's cache of downloaded bundles (WWW.LoadFromCacheOrDownload): a file per bundle name (the URL's file name)
	// and hash, in UnityCache under Application.persistentDataPath.
	public static class Caching
	{
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		static string folder { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }
		internal static string PathOf(string url, Hash128 hash) { return Path.Combine(folder, Path.GetFileName(url.Split('?')[0]), hash.ToString()); }
		public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(PathOf(url, hash)); }
		public static bool CleanCache()
		{
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			return true;
		}
	}

	// Public fields only, as Unity's JsonUtility, and none of type DateTime, which it cannot serialize; it leaves no
	// [Serializable] class, array, list or string null.
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { ti => {
				foreach (var p in ti.Properties.Where(p => p.AttributeProvider is PropertyInfo || p.PropertyType == typeof(DateTime)).ToList()) ti.Properties.Remove(p);
			} } }
		};
		public static T FromJson<T>(string json)
		{
			var o = string.IsNullOrWhiteSpace(json) ? Activator.CreateInstance<T>() : JsonSerializer.Deserialize<T>(json, options);
			if (o != null && !typeof(T).IsValueType) Placeholders.Fill(o, null, 0);
			return o;
		}
		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
	}
}
