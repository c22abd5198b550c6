// What a unit level needs and how it shows.
public class JsonUnitLevelInfo
{
	public int level;
	public int exp;						// experience to the next level
	public string icon;

	public JsonUnitLevelInfo()
	{
	}

	public static int GetID(JsonUnitLevelInfo m)
	{
		return m.level;
	}

	public static JsonUnitLevelInfo Parse(DictReader r)
	{
		var result = new JsonUnitLevelInfo();
		r.Read("level", out result.level);
		r.Read("exp", out result.exp, 0);
		r.Read("icon", out result.icon, string.Empty);
		return result;
	}
}
