/// <summary>
/// A tile's x, y and status, plus an Empty constant of 0.
/// </summary>
public class TilePosition
{
	public const int Empty = 0;

	public int x;
	public int y;
	public int status;

	public TilePosition(int _x, int _y, int _status)
	{
		x = _x;
		y = _y;
		status = _status;
	}
}
