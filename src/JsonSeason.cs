/// <summary>
/// Holds the current season's id and whether that season is active.
/// </summary>
public class JsonSeason
{
	public string current_season;
	public bool active;
}
