using System.Collections.Generic;

// A mission: its conditions, its reward and the arrows that point the player to it. Conditions
// are read from columns numbered from 1, such as "condition1 category".
public class JsonAchievementType
{
	public string id;
	public string name_default;
	public string description_default;
	public string sprite;
	public string daily;					// not empty for a daily mission
	public string[] view_arrow;				// tags to point at; "*" entries switch contents
	public JsonAchievementConditionType[] conditions;
	public JsonRewardType reward;

	public JsonAchievementType()
	{
	}

	public JsonAchievementType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("description", out description_default, string.Empty);
		r.Read("sprite", out sprite);
		r.Read("daily", out daily, string.Empty);
		r.Read("view_arrow", out view_arrow);
		if (view_arrow == null)
			view_arrow = new string[0];

		var list = new List<JsonAchievementConditionType>();
		for (int i = 1; r.ContainsKey("condition" + i + " category"); i++)
			list.Add(JsonAchievementConditionType.Parse(r, "condition" + i + " "));
		conditions = list.ToArray();

		reward = JsonRewardType.Parse(r, "reward ");
	}

	public string name
	{
		get {
			return LangConf.GetText("AchievementType["+id+"].name", name_default);
		}
	}

	public string description
	{
		get {
			return LangConf.GetText("AchievementType["+id+"].description", description_default);
		}
	}

	public static string GetID(JsonAchievementType m)
	{
		return m.id;
	}

	public static JsonAchievementType Parse(DictReader r)
	{
		return new JsonAchievementType(r);
	}
}
