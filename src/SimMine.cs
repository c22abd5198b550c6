/// <summary>
/// A mine going off: it attacks the cell it lies in on behalf of the given force. It has no cells
/// of its own, so its damage area is centred on the target.
/// </summary>
public class SimMine : SimTarget
{
	JsonCombatObstacleType type_;
	SimForce force_;
	public JsonPosition position;

	public SimMine(JsonCombatObstacleType type, SimForce force, JsonPosition pos)
	{
		type_ = type;
		force_ = force;
		position = pos;
	}

	public override string Key
	{
		get { return type_.id; }
	}
	public override string Name
	{
		get { return type_.name; }
	}
	public override string Power
	{
		get { return force_.power; }
	}
	public override string Category
	{
		get { return type_.category; }
	}
	public override string DamageType
	{
		get { return type_.category; }
	}
	public override int Attack
	{
		get { return type_.damage; }
	}
	public override int[,] DamagePattern
	{
		get { return type_.damage_pattern; }
	}
}
