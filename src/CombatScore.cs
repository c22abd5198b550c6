/*
 * Holds a rank string and one integer score per Score enum entry, sized by Max.
 */
using UI;
public class CombatScore
{
    public string rank;

	public enum Score
	{
		Combat = 0,
		Survival,
		Time,
		Extra,
		ExtraRight,

		TotalWarSeriesCombat,
		TotalWarResourceBonus,
		
		Total,
		TotalScoreOfTotalWar,

		Max
	};

	public int[] scores = new int[(int)Score.Max];
}
