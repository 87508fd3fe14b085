// Replacement for LitJson: JsonMapper, parsing JSON text into JsonData (System.Text.Json's reader) and writing it back.
using System.Text.Json;

namespace LitJson
{
	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (var doc = JsonDocument.Parse(json, options))
				return Read(doc.RootElement);
		}

		public static string ToJson(JsonData data)
		{
			return data == null ? "null" : data.ToJson();
		}

		// Numbers as LitJson reads them: with a fraction or exponent a double, else an int if it fits, else a long.
		static JsonData Read(JsonElement e)
		{
			JsonData d = new JsonData();
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				d.SetJsonType(JsonType.Object);
				foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
				return d;
			case JsonValueKind.Array:
				d.SetJsonType(JsonType.Array);
				foreach (var x in e.EnumerateArray()) d.Add(Read(x));
				return d;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			case JsonValueKind.Number:
				int i; long l;
				if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0) {
					if (e.TryGetInt32(out i)) return i;
					if (e.TryGetInt64(out l)) return l;
				}
				return e.GetDouble();
			default: return null;
			}
		}
	}
}
