/// <summary>
/// An item a building makes; JsonBuilding.OnUpdate subtracts current_time from build_time for the
/// time left.
/// </summary>
public class JsonBuildingItem
{
	public string id;
	public string kind;
	public int build_time;
	public int current_time;
}
