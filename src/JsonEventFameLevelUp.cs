/// <summary>
/// Event data: the fame level reached and the reward it gives.
/// </summary>
public class JsonEventFameLevelUp
{
	public int level;
	public JsonRewardType reward;
}
