using UnityEngine;

// A raid on a base: "#" ids are raids on the player, "@" ids the player's own raids. A raid in
// progress is played as its own combat type.
public class JsonInvasion : JsonCombatType
{
	public string kind;
	public string nickname;
	public int level;
	public string nationality;
	public string message;
	public bool is_neighbor;
	public string status;
	public new JsonCombatUnit[] enemy_units;
	public new JsonCombatObstacle[] obstacles;
	public JsonAide[] enemy_aides;
	public int coin_taken;
	public int supply_taken;
	public int fuel_taken;

	public new string category
	{
		get {
			if (id.StartsWith("#")) return "defense";
			if (id.StartsWith("@")) return "invasion";
			return string.Empty;
		}
	}

	// The other player's id, which follows the prefix in the raid id.
	public string enemy_user_id { get { return id.Substring(1); } }

	// The raider's obstacles, which carry what was taken.
	public JsonCombatObstacle[] enemy_obstacles { get { return obstacles; } }

	public string local_nickname { get { return JsonCombatUnitType.local_nickname(nickname); } }

	// A raider that is no player but one of the game's npcs.
	public bool isNPC
	{
		get {
			NPC npc;
			return NPCConfig.Instance.TryGetValue(enemy_user_id, out npc);
		}
	}

	public bool isTakenAnything { get { return coin_taken > 0 || supply_taken > 0 || fuel_taken > 0; } }

	// Only a raid by a player can be paid back.
	public bool canRevenge { get { return isDefense && !isNPC; } }

	/// <summary>
	/// What winning the defence gives back: the resources the raider took.
	/// </summary>
	public JsonRewardType DefenseReward
	{
		get {
			var reward = new JsonRewardType();
			reward.coin = coin_taken;
			reward.supply = supply_taken;
			reward.fuel = fuel_taken;
			return reward;
		}
	}

	/// <summary>
	/// DefenseReward plus everything the raider's obstacles carry ("c" coin, "s" supply, "f" fuel).
	/// </summary>
	public JsonRewardType DefenseAllReward
	{
		get {
			var reward = DefenseReward;
			if (obstacles != null) {
				foreach (JsonCombatObstacle obstacle in obstacles) {
					if (obstacle == null)
						continue;
					if (obstacle.resource == "c")
						reward.coin += obstacle.amount;
					else if (obstacle.resource == "s")
						reward.supply += obstacle.amount;
					else if (obstacle.resource == "f")
						reward.fuel += obstacle.amount;
				}
			}
			return reward;
		}
	}

	/// <summary>
	/// The bonus the game adds for a won defence: coin for the defender's level, more for a heavier
	/// defence, half when the raider was a neighbour.
	/// </summary>
	public static JsonRewardType GetSystemBonus(int level, bool is_neighbor, Util_ServerValue.PVP.DefenseLevel def_level)
	{
		float ratio = 1f;
		if (def_level == Util_ServerValue.PVP.DefenseLevel.Light)
			ratio = Util_ServerValue.GetConfigFloat("pvp_defense_bonus_light_ratio", 0.5f);
		else if (def_level == Util_ServerValue.PVP.DefenseLevel.Heavy)
			ratio = Util_ServerValue.GetConfigFloat("pvp_defense_bonus_heavy_ratio", 1.5f);
		if (is_neighbor)
			ratio *= 0.5f;

		var reward = new JsonRewardType();
		reward.coin = Mathf.FloorToInt(level * Util_ServerValue.GetConfigInt("pvp_defense_bonus_coin_per_level", 10) * ratio);
		return reward;
	}
}
