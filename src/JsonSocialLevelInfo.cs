// A social level.
public class JsonSocialLevelInfo
{
	public string id;

	public JsonSocialLevelInfo()
	{
	}

	public static string GetID(JsonSocialLevelInfo m)
	{
		return m.id;
	}

	/// <summary>
	/// Builds a social level from one table row, reading only its id column.
	/// </summary>
	public static JsonSocialLevelInfo Parse(DictReader r)
	{
		var result = new JsonSocialLevelInfo();
		r.Read("id", out result.id);
		return result;
	}
}
