// A medal an aide can wear.
public class JsonAideMedalType
{
	public string id;

	public JsonAideMedalType()
	{
	}

	/// <summary>
	/// Fits JsonCollection's GetID delegate, so a medal table is keyed by id.
	/// </summary>
	public static string GetID(JsonAideMedalType m)
	{
		return m.id;
	}

	public static JsonAideMedalType Parse(DictReader r)
	{
		var result = new JsonAideMedalType();
		// Only the id column is read from the row.
		r.Read("id", out result.id);
		return result;
	}
}
