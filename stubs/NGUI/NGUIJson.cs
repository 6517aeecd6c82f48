// Stands in for NGUI 3.x: NGUIJson. Decodes JSON into Hashtable (objects), ArrayList (arrays), double
// (numbers), string, bool or null, read with System.Text.Json. Text that is not JSON gives null.
using System.Collections;
using System.Text.Json;

public class NGUIJson
{
	public static object jsonDecode (string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return ToValue(doc.RootElement);
		}
		catch (JsonException) { return null; }
	}

	static object ToValue (JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = ToValue(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(ToValue(item));
				return list;
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
