/// <summary>
/// Holds a defence field by id, with its placed defence units and obstacles.
/// </summary>
public class JsonLadderField
{
	public string id;
	public JsonDefenseUnit[] units;
	public JsonDefenseObstacle[] obstacles;
}
