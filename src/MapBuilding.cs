/// <summary>
/// Tile states of the building map, as MapHelper keeps them.
/// </summary>
public static class MapBuilding
{
	public enum Status
	{
		Open = 0,
	}
}
