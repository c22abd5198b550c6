// An aide level.
public class JsonAideLevelInfo
{
	public int level;

	public JsonAideLevelInfo()
	{
	}

	/// <summary>
	/// The level itself serves as the row's key.
	/// </summary>
	public static int GetID(JsonAideLevelInfo m)
	{
		return m.level;
	}

	/// <summary>
	/// Reads the level column; a missing or blank cell gives 0.
	/// </summary>
	public static JsonAideLevelInfo Parse(DictReader r)
	{
		var result = new JsonAideLevelInfo();
		r.Read("level", out result.level);
		return result;
	}
}
