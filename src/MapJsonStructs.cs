/// <summary>
/// Flat copies of units and buildings for the map editor file formats. Each class converts from and
/// to the game's JSON records, writes a comma-separated row under a matching header, reads itself
/// back from a DictReader by column name, and formats a one-line server entry. GetID and Parse are
/// the key selector and row factory that LoadFromFile passes to JsonCollection.FromString.
/// MapDataCollection groups the parsed version, expansions and both collections.
/// </summary>
public class MapJsonUnit {

	public static string GetID(MapJsonUnit m) {
		return m.id.ToString();
	}
	public static MapJsonUnit Parse(DictReader r) {
		return new MapJsonUnit(r);
	}
	public static string GetDictHeader() {
		// The column order must match ToDict so each row lines up with its header.
		return "id, unit_type, nickname, x, y, level, hp, hp_max";
	}
	
	public int id;
	public string nickname;
	public string unit_type;
	public int x;
	public int y;
	public int level;
	public int hp;
	public int hp_max;
	
	public MapJsonUnit(JsonUnit ju) {
		id = ju.id;
		nickname = ju.nickname;
		unit_type = ju.unit_type;
		// The unit must have a position, since reading Value from an unset nullable throws
		// InvalidOperationException.
		x = ju.x.Value;
		y = ju.y.Value;
		level = ju.level;
		hp = ju.hp;
		hp_max = ju.hp_max;
	}
	
	public MapJsonUnit(DictReader r) {
		r.Read("id", out id);
		r.Read("nickname", out nickname);
		r.Read("unit_type", out unit_type);
		r.Read("x", out x);
		r.Read("y", out y);
		r.Read("level", out level);
		r.Read("hp", out hp);
		r.Read("hp_max", out hp_max);
	}
	
	public string ToDict() {
		string str = string.Empty;
		str += id;
		str += ", " + unit_type;
		str += ", " + nickname;
		str += ", " + x;
		str += ", " + y;
		str += ", " + level;
		str += ", " + hp;
		str += ", " + hp_max;
		return str;
	}
	
	public string ToServerData() {
		// The direction is always written as "L" for units, because no direction is kept in this
		// class.
		return string.Format("unit {0} ({1},{2}) {3} lv{4}", unit_type, x, y, "L", level);
	}
	
	public JsonUnit ToJsonUnit() {
		JsonUnit ju = new JsonUnit();
		ju.id = id;
		ju.nickname = nickname;
		ju.unit_type = unit_type;
		ju.x = x;
		ju.y = y;
		ju.level = level;
		ju.hp = hp;
		ju.hp_max = hp_max;
		ju.key = "Key_" + id;
		// Stats outside the map format, such as attack and armor, stay at their defaults.
		ju.kind = "UnitType";
		return ju;
	}
}

public class MapJsonBuilding {

	public static string GetID(MapJsonBuilding m) {
		return m.id.ToString();
	}
	public static MapJsonBuilding Parse(DictReader r) {
		return new MapJsonBuilding(r);
	}
	public static string GetDictHeader() {
		return "id, category, x, y, direction, level";
	}
	
	public int id;
	public string category;
	public int x;
	public int y;
	public string direction;
	public int level;
	
	public MapJsonBuilding(JsonBuilding jb) {
		id = jb.id;
		category = jb.category;
		x = jb.x;
		y = jb.y;
		direction = jb.direction;
		level = jb.level;
	}
	
	public MapJsonBuilding(DictReader r) {
		r.Read("id", out id);
		r.Read("category", out category);
		r.Read("x", out x);
		r.Read("y", out y);
		r.Read("direction", out direction);
		r.Read("level", out level);
	}
	
	public string ToDict() {
		// Uses the same column order as GetDictHeader.
		return string.Format("{0}, {1}, {2}, {3}, {4}, {5}", id, category, x, y, direction, level);
	}
	
	public string ToServerData() {
		return string.Format("building {0} ({1},{2}) {3} lv{4}", category, x, y, direction, level);
	}
		
	public JsonBuilding ToJsonBuilding() {
		JsonBuilding jb = new JsonBuilding();
		jb.level = level;
		jb.id = id;
		jb.category = category;
		jb.x = x;
		jb.y = y;
		jb.direction = direction;
		jb.kind = "Building";
		return jb;
	}
}

public class MapDataCollection {
	public string version = string.Empty;
	/// <summary>
	/// Stays null until an expansions line is read.
	/// </summary>
	public int[] expansions;
	/// <summary>
	/// Keyed by the string form of each item's id, as returned by GetID.
	/// </summary>
	public JsonCollection<string, MapJsonBuilding> buildings = new JsonCollection<string, MapJsonBuilding>();
	public JsonCollection<string, MapJsonUnit> units = new JsonCollection<string, MapJsonUnit>();
}
