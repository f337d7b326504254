// Stand-in for the SimpleJSON library: the reading the scripts do, handed on to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JsonElement element;

		public JSONNode (JsonElement element) => this.element = element;

		/// <summary>
		/// Gives 0 for an object, whereas SimpleJSON's Count gives the number of its keys.
		/// </summary>
		public int Count => element.ValueKind == JsonValueKind.Array ? element.GetArrayLength () : 0;

		public JSONNode this [int i] => new JSONNode (element [i]);

		public JSONNode this [string key] => new JSONNode (element.TryGetProperty (key, out var v) ? v : default);

		public static explicit operator string (JSONNode n) => n.element.ValueKind switch {
			JsonValueKind.String => n.element.GetString (),
			JsonValueKind.Undefined or JsonValueKind.Null => null,
			_ => n.element.GetRawText ()
		};
	}

	public static class JSON
	{
		public static JSONNode Parse (string json) => new JSONNode (JsonDocument.Parse (json).RootElement);
	}
}
