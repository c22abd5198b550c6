using UnityEngine;

/// <summary>
/// One player's camp as the server last sent it: the logged-in player (client.me) or the base
/// being visited (client.neighbor). Records are kept by their id.
/// </summary>
public class Me
{
	public JsonAccount account;
	public JsonForce force;
	public JsonShield shield;
	public JsonRating rating;

	public JsonCollection<int, JsonBuilding> buildings = new JsonCollection<int, JsonBuilding>();
	public JsonCollection<int, JsonUnit> units = new JsonCollection<int, JsonUnit>();
	public JsonCollection<string, JsonGameItem> items = new JsonCollection<string, JsonGameItem>();
	public JsonCollection<string, JsonNeighbor> neighbors = new JsonCollection<string, JsonNeighbor>();
	public JsonCollection<string, JsonAchievement> missions = new JsonCollection<string, JsonAchievement>();
	public JsonCollection<string, JsonGameEvent> game_events = new JsonCollection<string, JsonGameEvent>();
	public JsonCollection<int, JsonAppRequest> apprequests = new JsonCollection<int, JsonAppRequest>();
	public JsonCollection<string, JsonCombatGroup> combat_groups = new JsonCollection<string, JsonCombatGroup>();
	public JsonCollection<string, JsonCombat> combats = new JsonCollection<string, JsonCombat>();
	public JsonCollection<int, JsonNeighborSupport> supports = new JsonCollection<int, JsonNeighborSupport>();
	public JsonCollection<string, JsonSocialRanking> rankings = new JsonCollection<string, JsonSocialRanking>();
	public JsonCollection<string, JsonInvasion> invasions = new JsonCollection<string, JsonInvasion>();
	public JsonCollection<int, JsonDefenseField> defense_fields = new JsonCollection<int, JsonDefenseField>();
	public JsonCollection<string, JsonAide> aides = new JsonCollection<string, JsonAide>();
	public JsonCollection<string, JsonGooglePayload> google_payloads = new JsonCollection<string, JsonGooglePayload>();
	public JsonCollection<string, JsonCorpsField> corps_fields = new JsonCollection<string, JsonCorpsField>();

	// Replies that the screens keep until they are stale, by the key each screen gives.
	public JsonCollection<string, GetLadderHistory.Response> ladder_histories = new JsonCollection<string, GetLadderHistory.Response>();
	public JsonCollection<string, GetLadderLeaderboard.Response> ladder_rankings = new JsonCollection<string, GetLadderLeaderboard.Response>();
	public JsonCollection<string, GetLeaderboard.Response> totalwar_rankings = new JsonCollection<string, GetLeaderboard.Response>();
	public JsonCollection<string, JsonSWSeason> secretWeaponSeasons = new JsonCollection<string, JsonSWSeason>();

	public void Load(JsonMe _me)
	{
		Load(_me, true);
	}

	/// <summary>
	/// Takes what the reply carries: each record or list in it replaces the one held, and what it
	/// leaves out is kept, so a load of some fields refreshes only those. The first load after
	/// login and a later refresh are read the same way.
	/// </summary>
	public void Load(JsonMe _me, bool firstLoad)
	{
		if (_me.account != null) account = _me.account;
		if (_me.force != null) force = _me.force;
		if (_me.shield != null) shield = _me.shield;
		if (_me.rating != null) rating = _me.rating;

		Fill(buildings, _me.buildings, delegate(JsonBuilding v) { return v.id; });
		Fill(units, _me.units, delegate(JsonUnit v) { return v.id; });
		Fill(items, _me.items, delegate(JsonGameItem v) { return v.id; });
		Fill(neighbors, _me.neighbors, delegate(JsonNeighbor v) { return v.id; });
		Fill(missions, _me.missions, delegate(JsonAchievement v) { return v.id; });
		Fill(game_events, _me.game_events, delegate(JsonGameEvent v) { return v.id; });
		Fill(apprequests, _me.apprequests, delegate(JsonAppRequest v) { return v.id; });
		Fill(combat_groups, _me.combat_groups, delegate(JsonCombatGroup v) { return v.id; });
		Fill(combats, _me.combats, delegate(JsonCombat v) { return v.id; });
		Fill(supports, _me.supports, delegate(JsonNeighborSupport v) { return v.id; });
		Fill(rankings, _me.rankings, delegate(JsonSocialRanking v) { return v.id; });
		Fill(invasions, _me.invasions, delegate(JsonInvasion v) { return v.id; });
		Fill(defense_fields, _me.defense_fields, delegate(JsonDefenseField v) { return v.id; });
		Fill(aides, _me.aides, delegate(JsonAide v) { return v.id; });
		Fill(google_payloads, _me.google_payloads, delegate(JsonGooglePayload v) { return v.id; });
	}

	// A list that the reply carries, even an empty one, replaces the whole collection.
	private static void Fill<K, V>(JsonCollection<K, V> collection, V[] list, JsonCollection<K, V>.GetID getID)
	{
		if (list == null)
			return;

		collection.Clear();
		foreach (V v in list)
			collection.update(getID(v), v);
	}

	/// <summary>
	/// Takes the force of a reply, and reports each resource that it gained or spent under the
	/// source.
	/// </summary>
	public void SetForce(JsonForce _force, StatisticsHelper.SourceType source)
	{
		if (force != null && _force != null)
		{
			string from = source.ToString();

			int coin = _force.coin - force.coin;
			if (coin > 0) StatisticsHelper.FireEvent_Gold_Earn(from, coin.ToString());
			else if (coin < 0) StatisticsHelper.FireEvent_Gold_Spend(from, -coin);

			int cash = _force.cash - force.cash;
			if (cash > 0) StatisticsHelper.FireEvent_WarBonds_Earn(from, cash.ToString());
			else if (cash < 0) StatisticsHelper.FireEvent_WarBonds_Spend(from, -cash);

			int fuel = _force.fuel - force.fuel;
			if (fuel > 0) StatisticsHelper.FireEvent_Fuel_Earn(from, fuel.ToString());
			else if (fuel < 0) StatisticsHelper.FireEvent_Fuel_Spend(from, (-fuel).ToString());

			int supply = _force.supply - force.supply;
			if (supply > 0) StatisticsHelper.FireEvent_Supplies_Earn(from, supply.ToString());
			else if (supply < 0) StatisticsHelper.FireEvent_Supplies_Spend(from, (-supply).ToString());

			if (_force.energy != null && force.energy != null)
			{
				int energy = _force.energy.current - force.energy.current;
				if (energy > 0) StatisticsHelper.FireEvent_Energy_Earn(from, energy.ToString());
				else if (energy < 0) StatisticsHelper.FireEvent_Energy_Spend(from, (-energy).ToString());
			}
		}
		force = _force;
	}

	/// <summary>
	/// Called about once a second. Energy and unit hp come back one point each cooltime below
	/// their max: a point that has fallen due (force.EnRegenTime, unit.HpRegenTime) is added and
	/// the next one set a cooltime later.
	/// </summary>
	public void Update()
	{
		float now = Time.realtimeSinceStartup;

		if (force != null && force.energy != null && force.energy.cooltime > 0)
		{
			JsonEnergy energy = force.energy;
			while (energy.current < energy.max && force.EnRegenTime <= now)
			{
				energy.current++;
				energy.next += energy.cooltime;
			}
		}

		foreach (JsonUnit unit in units.Values)
		{
			if (unit.hp_cooltime <= 0)
				continue;
			while (unit.hp < unit.hp_max && unit.HpRegenTime <= now)
			{
				unit.hp++;
				unit.hp_next += unit.hp_cooltime;
			}
		}
	}
}
