/*
 * Wraps System.Text.Json so callers deal in plain objects. Deserialize turns JSON into nested
 * Dictionary<string, object>, List<object>, string, long, double, bool or null.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Cloud.Analytics
{
	internal static class Json
	{
		public static string Serialize (object value)
		{
			return JsonSerializer.Serialize (value);
		}

		public static object Deserialize (string json)
		{
			// ToObject copies every value out before the document is disposed.
			using (JsonDocument document = JsonDocument.Parse (json))
				return ToObject (document.RootElement);
		}

		static object ToObject (JsonElement element)
		{
			switch (element.ValueKind) {
			case JsonValueKind.Object:
				var values = new Dictionary<string, object> ();
				foreach (JsonProperty property in element.EnumerateObject ())
					values [property.Name] = ToObject (property.Value);
				return values;
			case JsonValueKind.Array:
				var items = new List<object> ();
				foreach (JsonElement item in element.EnumerateArray ())
					items.Add (ToObject (item));
				return items;
			case JsonValueKind.String:
				return element.GetString ();
			case JsonValueKind.Number:
				long number;
				// 42 gives long 42; 1.5, or 1e30 beyond Int64's range, gives double.
				return element.TryGetInt64 (out number) ? (object)number : element.GetDouble ();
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
