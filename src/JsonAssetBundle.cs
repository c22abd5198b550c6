// An asset bundle the client can download.
public class JsonAssetBundle
{
	public string id;

	public JsonAssetBundle()
	{
	}

	public static string GetID(JsonAssetBundle m)
	{
		return m.id;
	}

	public static JsonAssetBundle Parse(DictReader r)
	{
		var result = new JsonAssetBundle();
		r.Read("id", out result.id);
		return result;
	}
}
