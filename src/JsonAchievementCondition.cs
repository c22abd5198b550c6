/// <summary>
/// Counts progress on one mission condition, complete once current reaches max.
/// </summary>
public class JsonAchievementCondition
{
	public int current;
	public int max;

	public bool is_completed { get { return current >= max; } }
}
