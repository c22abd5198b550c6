/// <summary>
/// One combat turn: the attacker and defenders, obstacles, battle order, events, and the target and
/// hit positions.
/// </summary>
public class JsonCombatHistory
{
	public int turn;
	public string tactic;
	public string mine;
	public bool attackerFury;
	public JsonCombatUnit[] defenders;
	public JsonCombatObstacle[] obstacles;
	public string[] battle_order;
	public JsonEvent[] events;
	public JsonPosition target_pos;
	public JsonPosition hit_pos;
	public JsonCombatUnit attacker;
}
