// A kind of map.
public class JsonMapType
{
	public string id;

	public JsonMapType()
	{
	}

	public static string GetID(JsonMapType m)
	{
		return m.id;
	}

	/// <summary>
	/// Builds a map type from one table row; only the id column is read.
	/// </summary>
	public static JsonMapType Parse(DictReader r)
	{
		var result = new JsonMapType();
		r.Read("id", out result.id);
		return result;
	}
}
