// What the attendance check gives on a day in the row.
public class JsonAttendRewardType
{
	public int id;						// the day
	public JsonRewardType reward;

	public JsonAttendRewardType()
	{
	}

	public static int GetID(JsonAttendRewardType m)
	{
		return m.id;
	}

	public static JsonAttendRewardType Parse(DictReader r)
	{
		var result = new JsonAttendRewardType();
		r.Read("id", out result.id);
		result.reward = JsonRewardType.Parse(r, "reward ");
		return result;
	}
}
