/// <summary>
/// One side of a corps battle: its members, defence list, the ladder force each player brings, and
/// its tactic. combat_type puts JsonCombatType.CorpsPrefix before the id. GetForceByID and
/// GetForceByUserID scan forces in order, skip null entries and return the first force whose id or
/// user_id matches. Either returns null when forces is null or nothing matches.
/// </summary>
public class JsonCorpsForce
{
	public string id;
	public string name;
	public string nationality;
	public string[] members;
	public string[] defense_list;
	public JsonLadderForce[] forces;
	public int tactic_order;
	public string tactic_id;

	public string combat_type { get { return JsonCombatType.CorpsPrefix + id; } }

	public JsonLadderForce GetForceByID(string forceID)
	{
		if (forces != null) {
			foreach (JsonLadderForce force in forces) {
				if (force != null && force.id == forceID)
					return force;
			}
		}
		return null;
	}

	public JsonLadderForce GetForceByUserID(string userID)
	{
		if (forces != null) {
			foreach (JsonLadderForce force in forces) {
				if (force != null && force.user_id == userID)
					return force;
			}
		}
		return null;
	}
}
