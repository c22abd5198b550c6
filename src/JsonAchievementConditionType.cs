// One condition of a mission: do category to target, count times.
public class JsonAchievementConditionType
{
	public string category;
	public string target;				// space separated, such as a building type and level
	public string arg;					// "hidden" keeps the mission out of the list
	public int count;
	public string name_default;
	public string sprite;

	public JsonAchievementConditionType()
	{
	}

	/// <summary>
	/// Reads columns named prefix plus field, for example "condition1 category".
	/// </summary>
	public static JsonAchievementConditionType Parse(DictReader r, string prefix)
	{
		var result = new JsonAchievementConditionType();
		r.Read(prefix + "category", out result.category);
		r.Read(prefix + "target", out result.target, string.Empty);
		r.Read(prefix + "arg", out result.arg, string.Empty);
		r.Read(prefix + "count", out result.count, 0);
		r.Read(prefix + "name", out result.name_default, string.Empty);
		r.Read(prefix + "sprite", out result.sprite, string.Empty);
		return result;
	}

	public string name
	{
		get {
			return LangConf.GetText("AchievementConditionType["+category+" "+target+"].name", name_default);
		}
	}
}
