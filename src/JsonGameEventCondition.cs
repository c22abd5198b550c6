/// <summary>
/// One step of a game event: met once current reaches count, then waits until received is set.
/// </summary>
public class JsonGameEventCondition
{
	public string id;
	public int count;
	public bool received;
	public JsonRewardType reward;
}
