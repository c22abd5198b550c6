/// <summary>
/// A corps battle record: attacker and defender, random seed, turn limit and status.
/// </summary>
public class JsonCorpsHistory
{
	public string id;
	public string status;
	public int random_seed;
	public int created;
	public string version;
	public int max_turn;
	public JsonCorpsForce attacker;
	public JsonCorpsForce defender;
}
