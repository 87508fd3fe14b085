/*
 * Instance loads lazily from PlayerPrefs under the type's name, deserializing the JSON or creating
 * a default when nothing is stored. Save writes the JsonUtility output back and flushes it. Reset
 * deletes the key and replaces the cached instance.
 */
using UnityEngine;

namespace Jalriren.Core
{
	/// <summary>
	/// PlayerPrefs に JSON で保存されるシングルトン（キーはクラス名）
	/// </summary>
	public class SavableSingleton<T> where T : SavableSingleton<T>, new()
	{
		private static T _instance;

		public static T Instance {
			get {
				if (_instance == null) {
					var json = PlayerPrefs.GetString(typeof(T).Name, string.Empty);
					_instance = string.IsNullOrEmpty(json) ? new T() : JsonUtility.FromJson<T>(json);
				}
				return _instance;
			}
		}

		public void Save() {
			PlayerPrefs.SetString(typeof(T).Name, JsonUtility.ToJson(this));
			PlayerPrefs.Save();
		}

		/// <summary>保存内容を消して初期値に戻す</summary>
		public void Reset() {
			PlayerPrefs.DeleteKey(typeof(T).Name);
			_instance = new T();
		}
	}
}
