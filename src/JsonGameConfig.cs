// One server setting, read with Metadata.GetConfig.
public class JsonGameConfig
{
	public string id;
	public string value;

	public JsonGameConfig()
	{
	}

	/// <summary>
	/// The key under which JsonCollection keeps settings.
	/// </summary>
	public static string GetID(JsonGameConfig m)
	{
		return m.id;
	}

	/// <summary>
	/// Reads one setting row; a missing value column gives an empty string rather than null.
	/// </summary>
	public static JsonGameConfig Parse(DictReader r)
	{
		var result = new JsonGameConfig();
		r.Read("id", out result.id);
		r.Read("value", out result.value, string.Empty);
		return result;
	}
}
