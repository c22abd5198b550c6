/// <summary>
/// Event data: an in-game notice text with its id.
/// </summary>
public class JsonEventInGameNotice
{
	public string id;
	public string notice;
}
