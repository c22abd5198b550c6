// A row of free-form data, such as a tutorial step.
public class JsonGeneralData
{
	public string id;
	public string content1;

	public JsonGeneralData()
	{
	}

	public static string GetID(JsonGeneralData m)
	{
		return m.id;
	}

	public static JsonGeneralData Parse(DictReader r)
	{
		var result = new JsonGeneralData();
		r.Read("id", out result.id);
		r.Read("content1", out result.content1, string.Empty);
		return result;
	}
}
