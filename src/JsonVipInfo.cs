// A VIP level, the points it takes ("vip" + level is the id) and what it adds to battles.
public class JsonVipInfo
{
	public class BattleBonus
	{
		public int challenge;			// extra combats a day
		public int reset;				// combat count resets a day
		public int speed;				// the fastest battle speed allowed
	}

	public string id;
	public int level;
	public int point;
	public BattleBonus battle_bonus;

	public JsonVipInfo()
	{
	}

	public static string GetID(JsonVipInfo m)
	{
		return m.id;
	}

	public static JsonVipInfo Parse(DictReader r)
	{
		var result = new JsonVipInfo();
		r.Read("level", out result.level);
		result.id = "vip" + result.level;
		r.Read("point", out result.point, 0);
		result.battle_bonus = new BattleBonus();
		r.Read("battle challenge", out result.battle_bonus.challenge, 0);
		r.Read("battle reset", out result.battle_bonus.reset, 0);
		r.Read("battle speed", out result.battle_bonus.speed, 1);
		return result;
	}
}
