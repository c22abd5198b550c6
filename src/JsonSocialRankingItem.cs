public class JsonSocialRankingItem
{
	public int rank;
	public int? prev_rank;
	public int score;
	public string user_id;

	// Places gained since the previous ranking; 0 without one.
	public int Change { get { return prev_rank.HasValue ? prev_rank.Value - rank : 0; } }
}
