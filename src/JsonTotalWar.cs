/// <summary>
/// A total war result with its last wave, leftover supply and fuel, turns and score parts.
/// </summary>
public class JsonTotalWar
{
	public string last_wave;
	public int remain_supply;
	public int remain_fuel;
	public int total_turn;
	public int score_combat;
	public int score_survival;
	public int score_turn;
	public int score_extra;
	public int score_non_deploy;
}
