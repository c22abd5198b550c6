// A licence text the player agrees to.
public class JsonEULA
{
	public string id;
	public string text;

	public JsonEULA()
	{
	}

	public static string GetID(JsonEULA m)
	{
		return m.id;
	}

	public static JsonEULA Parse(DictReader r)
	{
		var result = new JsonEULA();
		r.Read("id", out result.id);
		r.Read("text", out result.text, string.Empty);
		return result;
	}
}
