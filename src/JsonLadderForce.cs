/// <summary>
/// Holds one player's profile, rank, combat units, obstacles, aides and win counts, under its own
/// id.
/// </summary>
public class JsonLadderForce
{
	public string user_id;
	public string nationality;
	public string nickname;
	public int level;
	public string rank;
	public JsonCombatUnit[] units;
	public JsonCombatObstacle[] obstacles;
	public JsonAide[] aides;
	public int win;
	public int serial_win;
	public string id;
}
