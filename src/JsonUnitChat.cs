// A line a unit can say.
public class JsonUnitChat
{
	public string id;

	public JsonUnitChat()
	{
	}

	public static string GetID(JsonUnitChat m)
	{
		return m.id;
	}

	public static JsonUnitChat Parse(DictReader r)
	{
		var result = new JsonUnitChat();
		r.Read("id", out result.id);
		return result;
	}
}
