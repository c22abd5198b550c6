/// <summary>
/// The names that combat types and results carry in the game tables and server replies.
/// </summary>
public class Defines
{
	/// <summary>
	/// Combat difficulties, from the easiest; GameConfig.Difficulties keeps them in this order.
	/// </summary>
	public class Difficulty
	{
		public const string COWARD = "coward";
		public const string EASY = "easy";
		public const string NORMAL = "normal";
		public const string HARD = "hard";
		public const string INSANE = "insane";
		public const string SUICIDE = "suicide";
		public const string ELITE = "elite";
	}

	/// <summary>
	/// How a combat ended.
	/// </summary>
	public class Status
	{
		public const string WIN = "win";
		public const string LOSE = "lose";
		public const string RETREAT = "retreat";
	}
}
