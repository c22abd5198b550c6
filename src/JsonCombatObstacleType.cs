using UnityEngine;

// A kind of battle field obstacle: a plain obstacle, a block, a bunker or a mine.
public class JsonCombatObstacleType
{
	public string id;
	public string name_default;
	public string category;				// "obstacle", "block", "bunker" or "mine"
	public string option;				// words such as "wall", "zigzag" or "mirror"
	public string sprite;
	public string spriteBroken;
	public float scale;
	public string size;					// "width x height" in cells, such as "1x1"
	public string fx_hit;
	public string fx_broken;

	public int hp;
	public int damage;
	public int[,] damage_pattern;

	public int install_coin;
	public int install_cash;
	public int install_supply;
	public int install_fuel;

	public JsonCombatObstacleType()
	{
	}

	public JsonCombatObstacleType(DictReader r)
	{
		r.Read("id", out id);
		r.Read("name", out name_default);
		r.Read("category", out category);
		r.Read("option", out option, string.Empty);
		r.Read("sprite", out sprite);
		r.Read("sprite_broken", out spriteBroken, string.Empty);
		r.Read("scale", out scale);
		if (scale <= 0f)
			scale = 1f;
		r.Read("size", out size, "1x1");
		r.Read("fx_hit", out fx_hit, string.Empty);
		r.Read("fx_broken", out fx_broken, string.Empty);

		r.Read("hp", out hp, 0);
		r.Read("damage", out damage, 0);
		damage_pattern = JsonUnitType.ParsePattern(r["damage_pattern"]);

		r.Read("install coin", out install_coin, 0);
		r.Read("install cash", out install_cash, 0);
		r.Read("install supply", out install_supply, 0);
		r.Read("install fuel", out install_fuel, 0);
	}

	public string name
	{
		get {
			return LangConf.GetText("CombatObstacleType["+id+"].name", name_default);
		}
	}

	public static string GetID(JsonCombatObstacleType m)
	{
		return m.id;
	}

	public static JsonCombatObstacleType Parse(DictReader r)
	{
		return new JsonCombatObstacleType(r);
	}

	public bool isMine { get { return category == "mine"; } }

	// Obstacles that lie in the ground rather than stand on it.
	public bool isGroundObstacle { get { return isMine; } }

	public Vector2 GetSize()
	{
		return Util._ParseSize(size);
	}

	// How many cells the obstacle covers.
	public int GetSizeCount()
	{
		Vector2 s = GetSize();
		return (int)s.x * (int)s.y;
	}

	// What the obstacle adds to a force's strength: its hp and its damage.
	public int GetObstacleScore()
	{
		return hp + damage;
	}
}
