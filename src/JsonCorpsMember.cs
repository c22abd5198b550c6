/// <summary>
/// A corps member with nickname, user id, level and an npc flag.
/// </summary>
public class JsonCorpsMember
{
	public string id;
	public string nickname;
	public string user_id;
	public bool is_npc;
	public int level;
}
