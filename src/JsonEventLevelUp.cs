/// <summary>
/// Event data: the level reached and the reward it gives.
/// </summary>
public class JsonEventLevelUp
{
	public int level;
	public JsonRewardType reward;
}
