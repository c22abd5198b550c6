public class JsonAchievement
{
	public string id;
	public string kind;
	public bool is_completed;
	public bool is_checked;
	public bool is_rewarded;
	public JsonAchievementCondition[] conditions;

	public string achievement_type { get { return id; } }

	/// <summary>
	/// True for a mission not yet completed that has made a start on any of its conditions.
	/// </summary>
	public bool isProgress(JsonAchievementType jat)
	{
		if (is_completed || conditions == null)
			return false;
		foreach (JsonAchievementCondition condition in conditions) {
			if (condition != null && condition.current > 0)
				return true;
		}
		return false;
	}
}
