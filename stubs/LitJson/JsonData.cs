// Replacement for LitJson: JsonType and JsonData, the JSON document (object, array, string, number, bool) that src reads and builds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
	public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

	/// <summary>
	/// This stub implements only IDictionary. LitJson's JsonData is also an IList and an
	/// IOrderedDictionary through IJsonWrapper, so code that casts it to those interfaces works
	/// only there.
	/// </summary>
	public class JsonData : IDictionary
	{
		JsonType type;
		object inst;
		List<JsonData> list;
		OrderedDictionary<string, JsonData> dict;

		public JsonData() { }
		JsonData(JsonType t, object v) { type = t; inst = v; }

		public static implicit operator JsonData(int v) { return new JsonData(JsonType.Int, v); }
		public static implicit operator JsonData(long v) { return new JsonData(JsonType.Long, v); }
		public static implicit operator JsonData(double v) { return new JsonData(JsonType.Double, v); }
		public static implicit operator JsonData(bool v) { return new JsonData(JsonType.Boolean, v); }
		public static implicit operator JsonData(string v) { return new JsonData(JsonType.String, v); }

		public static explicit operator int(JsonData d) { return (int)d.Get(JsonType.Int); }
		public static explicit operator double(JsonData d) { return (double)d.Get(JsonType.Double); }
		public static explicit operator bool(JsonData d) { return (bool)d.Get(JsonType.Boolean); }
		/// <summary>
		/// In this stub, casting a null JsonData to string gives null. LitJson's operator checks
		/// the instance's type first, so there a null throws NullReferenceException.
		/// </summary>
		public static explicit operator string(JsonData d) { return d == null ? null : (string)d.Get(JsonType.String); }

		object Get(JsonType t)
		{
			if (type != t) throw new InvalidCastException("Instance of JsonData doesn't hold a " + t);
			return inst;
		}

		/// <summary>
		/// This stub has only these four type tests. LitJson also offers IsString, IsBoolean and
		/// IsLong.
		/// </summary>
		public bool IsArray { get { return type == JsonType.Array; } }
		public bool IsObject { get { return type == JsonType.Object; } }
		public bool IsInt { get { return type == JsonType.Int; } }
		public bool IsDouble { get { return type == JsonType.Double; } }

		public JsonType GetJsonType() { return type; }

		public void SetJsonType(JsonType t)
		{
			if (type == t) return;
			list = t == JsonType.Array ? new List<JsonData>() : null;
			dict = t == JsonType.Object ? new OrderedDictionary<string, JsonData>() : null;
			inst = t switch { JsonType.Int => 0, JsonType.Long => 0L, JsonType.Double => 0.0, JsonType.Boolean => false, _ => null };
			type = t;
		}

		OrderedDictionary<string, JsonData> EnsureDictionary()
		{
			if (type == JsonType.None) SetJsonType(JsonType.Object);
			if (type != JsonType.Object) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
			return dict;
		}

		void EnsureCollection()
		{
			if (type != JsonType.Array && type != JsonType.Object) throw new InvalidOperationException("The JsonData instance has to be initialized first");
		}

		public int Count { get { EnsureCollection(); return IsArray ? list.Count : dict.Count; } }

		public ICollection<string> Keys { get { return EnsureDictionary().Keys; } }

		public JsonData this[string key]
		{
			get { return EnsureDictionary()[key]; }
			set { EnsureDictionary()[key] = value; }
		}

		public JsonData this[int index]
		{
			get { EnsureCollection(); return IsArray ? list[index] : dict.GetAt(index).Value; }
		}

		/// <summary>
		/// In this stub, Add returns nothing. LitJson's Add returns the new item's index, as
		/// IList.Add does.
		/// </summary>
		public void Add(object value)
		{
			if (type == JsonType.None) SetJsonType(JsonType.Array);
			if (type != JsonType.Array) throw new InvalidOperationException("Instance of JsonData is not a list");
			list.Add(value switch {
				null => null, JsonData d => d, int i => i, long l => l, double f => f, bool b => b, string s => s,
				_ => throw new ArgumentException("Unable to wrap the given object with JsonData") });
		}

		public override string ToString()
		{
			switch (type) {
			case JsonType.Array: return "JsonData array";
			case JsonType.Object: return "JsonData object";
			case JsonType.None: return "Uninitialized JsonData";
			default: return inst == null ? null : inst.ToString();
			}
		}

		public string ToJson()
		{
			var sb = new StringBuilder();
			Write(this, sb);
			return sb.ToString();
		}

		static void Write(JsonData d, StringBuilder sb)
		{
			switch (d == null || d.type == JsonType.String && d.inst == null ? JsonType.None : d.type) {
			case JsonType.None: sb.Append("null"); break;
			case JsonType.Object:
				sb.Append('{');
				bool first = true;
				foreach (var kv in d.dict) {
					if (!first) sb.Append(',');
					first = false;
					WriteString(kv.Key, sb);
					sb.Append(':');
					Write(kv.Value, sb);
				}
				sb.Append('}');
				break;
			case JsonType.Array:
				sb.Append('[');
				for (int i = 0; i < d.list.Count; i++) {
					if (i > 0) sb.Append(',');
					Write(d.list[i], sb);
				}
				sb.Append(']');
				break;
			case JsonType.String: WriteString((string)d.inst, sb); break;
			case JsonType.Boolean: sb.Append((bool)d.inst ? "true" : "false"); break;
			case JsonType.Double:
				string s = Convert.ToString((double)d.inst, CultureInfo.InvariantCulture);
				sb.Append(s);
				if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0) sb.Append(".0");
				break;
			default: sb.Append(Convert.ToString(d.inst, CultureInfo.InvariantCulture)); break;
			}
		}

		static void WriteString(string s, StringBuilder sb)
		{
			sb.Append('"');
			foreach (char c in s) {
				switch (c) {
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				case '"': case '\\': sb.Append('\\').Append(c); break;
				default:
					if (c >= 32 && c <= 126) sb.Append(c);
					else sb.Append("\\u").Append(((int)c).ToString("X4"));
					break;
				}
			}
			sb.Append('"');
		}

		// The non-generic views: an array enumerates its items, an object its KeyValuePair<string, JsonData> entries.
		IEnumerator IEnumerable.GetEnumerator()
		{
			EnsureCollection();
			return IsArray ? list.GetEnumerator() : ((IEnumerable<KeyValuePair<string, JsonData>>)dict).GetEnumerator();
		}
		IDictionary NonGenericDictionary { get { return EnsureDictionary(); } }
		bool IDictionary.Contains(object key) { return NonGenericDictionary.Contains(key); }
		object IDictionary.this[object key] { get { return NonGenericDictionary[key]; } set { NonGenericDictionary[key] = value; } }
		ICollection IDictionary.Keys { get { return NonGenericDictionary.Keys; } }
		ICollection IDictionary.Values { get { return NonGenericDictionary.Values; } }
		bool IDictionary.IsReadOnly { get { return false; } }
		bool IDictionary.IsFixedSize { get { return false; } }
		void IDictionary.Add(object key, object value) { NonGenericDictionary.Add(key, value); }
		void IDictionary.Clear() { NonGenericDictionary.Clear(); }
		void IDictionary.Remove(object key) { NonGenericDictionary.Remove(key); }
		IDictionaryEnumerator IDictionary.GetEnumerator() { return NonGenericDictionary.GetEnumerator(); }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }
		void ICollection.CopyTo(Array array, int index) { NonGenericDictionary.CopyTo(array, index); }
	}
}
