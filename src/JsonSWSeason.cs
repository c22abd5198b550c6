using System;

public class JsonSWSeason
{
	public string id;
	public int hp;
	public int damage;
	public int unit_hp;
	public int hide_hp;
	public JsonSeason season;

	DateTime mReadTime = DateTime.Now;

	// A received season stays fresh in the cache for the server's cache time, in seconds.
	public bool IsExpired()
	{
		return DateTime.Now > mReadTime.AddSeconds(Util_ServerValue.SecretWeapon.GetSeasonCacheTime());
	}

	public bool is_season_closed { get { return season == null || !season.active; } }
}
