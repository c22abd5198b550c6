/// <summary>
/// A corps defence layout: the units and obstacles on its field.
/// </summary>
public class JsonCorpsField
{
	public string id;
	public JsonDefenseUnit[] units;
	public JsonDefenseObstacle[] obstacles;
}
