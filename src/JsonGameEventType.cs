// A kind of game event, keyed by the event category.
public class JsonGameEventType
{
	public string id;

	public JsonGameEventType()
	{
	}

	public static string GetID(JsonGameEventType m)
	{
		return m.id;
	}

	public static JsonGameEventType Parse(DictReader r)
	{
		var result = new JsonGameEventType();
		r.Read("id", out result.id);
		return result;
	}
}
