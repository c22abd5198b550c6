// The login reply: the player's whole camp.
public class JsonMe
{
	public JsonAccount account;
	public JsonForce force;
	/// <summary>
	/// Stamps its own read time when built, so the remaining shield time counts from that moment.
	/// </summary>
	public JsonShield shield;
	public JsonRating rating;
	public JsonBuilding[] buildings;
	/// <summary>
	/// Each unit stamps its own read time, which is the base for its hp regeneration time.
	/// </summary>
	public JsonUnit[] units;
	public JsonGameItem[] items;
	public JsonNeighbor[] neighbors;
	public JsonAchievement[] missions;
	public JsonGameEvent[] game_events;
	public JsonAppRequest[] apprequests;
	public JsonOperation[] operations;
	public JsonCombatGroup[] combat_groups;
	public JsonCombat[] combats;
	public JsonNeighborSupport[] supports;
	/// <summary>
	/// Each ranking records when it was created, and its cooltime counts from there.
	/// </summary>
	public JsonSocialRanking[] rankings;
	public JsonInvasion[] invasions;
	public JsonDefenseField[] defense_fields;
	public JsonEvent[] events;
	public JsonAide[] aides;
	public JsonGooglePayload[] google_payloads;
}
