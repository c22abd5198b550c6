// A nation a player can play.
public class JsonNationType
{
	public string id;

	public JsonNationType()
	{
	}

	public static string GetID(JsonNationType m)
	{
		return m.id;
	}

	public static JsonNationType Parse(DictReader r)
	{
		var result = new JsonNationType();
		r.Read("id", out result.id);
		return result;
	}
}
