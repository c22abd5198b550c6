/// <summary>
/// One combat log entry: turn, mode and action, with a target position.
/// </summary>
public class JsonCombatLog
{
	public string turn;
	public string mode;
	public string action;
	public JsonPosition target;
}
