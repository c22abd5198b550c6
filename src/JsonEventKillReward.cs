/// <summary>
/// Event data: a kill's reward tied to key; the second constructor sets both.
/// </summary>
public class JsonEventKillReward
{
	public string key;
	public JsonRewardType reward;

	public JsonEventKillReward()
	{
	}

	public JsonEventKillReward(string key, JsonRewardType reward)
	{
		this.key = key;
		this.reward = reward;
	}
}
