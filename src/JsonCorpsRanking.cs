/// <summary>
/// One corps row of a ranking list, with its score and place.
/// </summary>
public class JsonCorpsRanking
{
	public string id;
	public string name;
	public string nationality;
	public string commander_nickname;
	public int score;
	public int ranking;
}
