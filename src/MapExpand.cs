/// <summary>
/// Tile states of the map cover of an expansion area, as MapHelper keeps them.
/// </summary>
public static class MapExpand
{
	public enum Status
	{
		Open = 0,
	}
}
