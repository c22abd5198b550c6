// A building placed in a base.
public class JsonBuilding
{
	public int id;
	public string kind;
	public string category;
	public int x;
	public int y;
	public string direction;
	public int level;
	public JsonBuildingItem current_item;
	public int? construct_remain_time;
	public float? ConstructCompleteTime;
	public float? BuildItemCompleteTime;

	public JsonBuilding()
	{
	}

	// The server names a building's type in category.
	public string building_type { get { return category; } }

	public int Level { get { return level; } }

	/// <summary>
	/// True for a building whose type is the id_up of another type, that is one made by mixing.
	/// </summary>
	public bool isUpBuilding
	{
		get {
			foreach (JsonBuildingType jbt in Mode.meta.buildingTypes.Values) {
				if (!string.IsNullOrEmpty(jbt.id_up) && jbt.id_up == building_type)
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Turns the remaining times the server sent into completion times on the realtimeSinceStartup
	/// clock, now being that clock's current value.
	/// </summary>
	public void OnUpdate(float now)
	{
		if (construct_remain_time != null)
			ConstructCompleteTime = now + construct_remain_time.Value;
		else
			ConstructCompleteTime = null;

		if (current_item != null)
			BuildItemCompleteTime = now + (current_item.build_time - current_item.current_time);
		else
			BuildItemCompleteTime = null;
	}
}
