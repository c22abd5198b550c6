using UnityEngine;

// A player's force: resources, level and fame.
public class JsonForce
{
	public string id;
	public string kind;
	public string nickname;
	public string nationality;
	public int coin;
	public int cash;
	public int supply;
	public int supply_max;
	public int fuel;
	public int fuel_max;
	public int leadership;
	public int leadership_max;
	public int[] expansions;
	public JsonGenericType[] unlocks;
	public JsonEnergy energy;
	public int level;
	public int exp;
	public int exp_max;
	public int fame_level;
	public int fame;
	public int fame_max;
	public int campaign_score;
	public int pvp_score;
	public int neighbor_pvp_count;
	public int? neighbor_pvp_cooltime;
	public string[] groups;
	public string[] purchased;
	public JsonFlag[] flags;
	public string sticker;
	public string aide;
	public string rank;
	public string[] prev_ranks;
	public int serial_attendance;
	public int attendance_cooltime;
	public string vip_item;
	public int vip_cooltime;
	public string corps;

	// When the record was read, the base for energy.next.
	float mReadTime = Time.realtimeSinceStartup;

	/// <summary>
	/// The realtimeSinceStartup at which the next energy point comes, or null without energy.
	/// </summary>
	public float? EnRegenTime
	{
		get {
			if (energy == null)
				return null;
			return mReadTime + energy.next;
		}
	}
}
