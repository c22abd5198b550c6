/// <summary>
/// An obstacle placed at x, y in a defence layout, named by string id.
/// </summary>
public class JsonDefenseObstacle
{
	public string id;
	public int x;
	public int y;
}
