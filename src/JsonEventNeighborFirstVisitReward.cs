/// <summary>
/// Event data: the reward for a first visit to a neighbour.
/// </summary>
public class JsonEventNeighborFirstVisitReward
{
	public JsonRewardType reward;
}
