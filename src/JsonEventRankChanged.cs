/// <summary>
/// Event data: the rank before the change and the one after.
/// </summary>
public class JsonEventRankChanged
{
	public string prev;
	public string next;
}
