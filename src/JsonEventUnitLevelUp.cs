/// <summary>
/// Event data for a unit gaining a level: its key, the new level, attributes and reward, all set by
/// the four-value constructor.
/// </summary>
public class JsonEventUnitLevelUp
{
	public string key;
	public int level;
	public JsonUnitAttributes attributes;
	public JsonRewardType reward;

	public JsonEventUnitLevelUp()
	{
	}

	public JsonEventUnitLevelUp(string key, int level, JsonUnitAttributes attributes, JsonRewardType reward)
	{
		this.key = key;
		this.level = level;
		this.attributes = attributes;
		this.reward = reward;
	}
}
