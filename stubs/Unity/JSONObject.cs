// Stand-in for the JSONObject library: the reading the scripts do, handed on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type;
	public List<JSONObject> list = new List<JSONObject> ();
	public string str;
	readonly JsonElement element;

	public JSONObject (string json) : this (JsonDocument.Parse (json).RootElement)
	{
	}

	JSONObject (JsonElement element)
	{
		this.element = element;
		type = element.ValueKind switch {
			JsonValueKind.String => Type.STRING,
			JsonValueKind.Number => Type.NUMBER,
			JsonValueKind.Object => Type.OBJECT,
			JsonValueKind.Array => Type.ARRAY,
			JsonValueKind.True or JsonValueKind.False => Type.BOOL,
			_ => Type.NULL
		};
		if (type == Type.ARRAY)
			list = element.EnumerateArray ().Select (e => new JSONObject (e)).ToList ();
		if (type == Type.STRING)
			str = element.GetString ();
	}

	/// <summary>
	/// Throws on a value that is not an object, whereas the JSONObject library returns null.
	/// </summary>
	public JSONObject GetField (string name) => element.TryGetProperty (name, out var v) ? new JSONObject (v) : null;
}
