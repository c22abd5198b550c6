/// <summary>
/// Tile states of the ground map, as MapHelper keeps them.
/// </summary>
public static class MapGround
{
	public enum Status
	{
		Open = 0,
	}
}
