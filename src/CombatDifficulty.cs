/// <summary>
/// Holds enemy stat multipliers for one difficulty and turns a score into a rank letter: a win
/// takes the letter of the first threshold met (else C), a loss D, a retreat E.
/// </summary>
public class CombatDifficulty
{
	public float enemyHP { get; set; }
	public float enemyAttack { get; set; }
	public float enemyCritical { get; set; }
	public float enemyEvade { get; set; }
	
	public float[] rankTable { get; set; }
	
	public string GetRank(float score, string status)
	{
		string rankType = "SABCDE";
		string result = "C";
		
		if( status == Defines.Status.WIN ) {
			for( int i = 0; i < rankTable.Length; ++i ) {
				if( score >= rankTable[i] ) {
					result = rankType[i].ToString();
					break;
				}
			}
		}
		else if( status == Defines.Status.LOSE ) {
			result = "D";
		}
		else if( status == Defines.Status.RETREAT ) {
			result = "E";
		}
		return result;
	}
}
