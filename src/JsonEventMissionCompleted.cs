/// <summary>
/// Event data: the id of the mission just completed.
/// </summary>
public class JsonEventMissionCompleted
{
	public string id;
}
