// A kind of game item: resources, boxes, coupons, medal parts, battle items and the like.
public class JsonGameItemType
{
	public string id;
	public string name_default;
	public string description_default;
	public string category;
	public string sprite;
	public string arg;					// the meaning depends on category, such as a cash amount
	public string target;				// for coupons, one "kind unit_type" line per candidate
	public string regen_accel;			// one "name:value" entry per line
	public string mix_target;			// the item a mix of this part makes
	public JsonBuildCost mix_cost;
	public JsonGenericType[] unlocks;

	public JsonGameItemType()
	{
	}

	public JsonGameItemType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("description", out description_default, string.Empty);
		r.Read("category", out category);
		r.Read("sprite", out sprite);
		r.Read("arg", out arg, string.Empty);
		r.Read("target", out target, string.Empty);
		r.Read("regen_accel", out regen_accel, string.Empty);
		r.Read("mix_target", out mix_target, string.Empty);
		mix_cost = JsonBuildCost.Parse(r, "mix ");

		// Unlocks are written like items; only kind and id count.
		JsonGenericItem[] unlockItems;
		r.Read("unlocks", out unlockItems);
		if (unlockItems != null) {
			unlocks = new JsonGenericType[unlockItems.Length];
			for (int i = 0; i < unlockItems.Length; i++) {
				unlocks[i] = new JsonGenericType();
				unlocks[i].id = unlockItems[i].id;
				unlocks[i].kind = unlockItems[i].kind;
			}
		}
	}

	public string name
	{
		get {
			return LangConf.GetText("GameItemType["+id+"].name", name_default);
		}
	}

	public string description
	{
		get {
			return LangConf.GetText("GameItemType["+id+"].description", description_default);
		}
	}

	public static string GetID(JsonGameItemType m)
	{
		return m.id;
	}

	public static JsonGameItemType Parse(DictReader r)
	{
		return new JsonGameItemType(r);
	}

	// An item that places the mine of the same id.
	public bool isMine
	{
		get {
			JsonCombatObstacleType jcot;
			return Mode.meta.combatObstacleTypes.TryGetValue(id, out jcot) && jcot.isMine;
		}
	}
}
