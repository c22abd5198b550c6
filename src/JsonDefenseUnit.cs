/// <summary>
/// A unit placed at x, y in a defence layout, named by number id.
/// </summary>
public class JsonDefenseUnit
{
	public int id;
	public int x;
	public int y;
}
