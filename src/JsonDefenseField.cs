public class JsonDefenseField
{
	public int id;
	public JsonDefenseUnit[] units;
	public JsonDefenseObstacle[] obstacles;
	public string[] config;
	public string message;

	// A field with no units leaves the defence to the automatic layout.
	public bool isActive { get { return units != null && units.Length > 0; } }
}
