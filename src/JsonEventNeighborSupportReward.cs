/// <summary>
/// Event data: the reward for supporting a neighbour.
/// </summary>
public class JsonEventNeighborSupportReward
{
	public JsonRewardType reward;
}
