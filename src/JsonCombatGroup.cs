/// <summary>
/// A combat group with a clear flag; its id doubles as combat_group_type.
/// </summary>
public class JsonCombatGroup
{
	public string id;
	public bool clear;
	public JsonTotalWar totalwar;

	public string combat_group_type { get { return id; } }
}
