using System;

public class JsonSWSeason
{
	public string id;
	public int hp;
	public int damage;
	public int unit_hp;
	public int hide_hp;
	public JsonSeason season;

	// Minutes a received season stays fresh in the cache.
	const int CACHE_MINUTES = 10;

	DateTime mReadTime = DateTime.Now;

	public bool IsExpired()
	{
		return DateTime.Now > mReadTime.AddMinutes(CACHE_MINUTES);
	}

	public bool is_season_closed { get { return season == null || !season.active; } }
}
