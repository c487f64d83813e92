// Stand-in of MiniJSON: Json.Deserialize on System.Text.Json (objects, arrays, long, double, string, bool, null).
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Parses the first JSON value of the text; null when the text is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null) {
				return null;
			}
			try {
				var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(json), new JsonReaderOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
				using (var doc = JsonDocument.ParseValue(ref reader)) {
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException) {
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (var p in e.EnumerateObject()) {
					dict[p.Name] = ToObject(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (var v in e.EnumerateArray()) {
					list.Add(ToObject(v));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l)) {
					return l;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
