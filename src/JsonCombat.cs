/*
 * Holds the protobuf-serialised state of one combat, its forces and units, plus a simpler
 * per-combat record of results and cooldown. JsonCombatStatus works out the category from the
 * first character of the id and rebuilds the turn order by sorting living units on combat speed.
 * Its Snapshot property packs the player's units and the reward into an encrypted JSON string.
 * JsonCombatUnit stores most numeric stats and its key, type and nickname only in VerifyHelper
 * form, so all reads and writes go through the paired properties. It builds units from a JsonUnit,
 * another JsonCombatUnit or a meta entry plus difficulty, and grows stats level by level.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract()]
public class JsonCombatStatus
{
    [ProtoMember(1, IsRequired = true)]
    public string id;  // ex) m2-1-1

    [ProtoMember(3)]
    public string status; // enum: intro, press_fight, fight, win, lose

    /// <summary>
    /// Starts as the VerifyHelper form of 0, not a raw 0, because the turn property always passes
    /// this field through VerifyHelper.Decrypt.
    /// </summary>
    [ProtoMember(5)]
    public int __turn = VerifyHelper.Encrypt(0);

    /// <summary>
    /// Unit keys in acting order, rebuilt by ResetBattleOrder; a key can appear more than once
    /// because the sorted unit list is repeated to fill the array.
    /// </summary>
    [ProtoMember(7)]
    public string[] battle_order;

    /// <summary>
    /// forces[0] is where Snapshot looks for player units, and forces[1] is what defense_leadership
    /// sums over.
    /// </summary>
    [ProtoMember(9)]
    public JsonCombatForce[] forces;

    [ProtoMember(11)]
    public JsonCombatObstacle[] obstacles;

    [ProtoMember(12)]
    public JsonCombatStat stat;

    [ProtoMember(13)]
    public JsonTactic[] tactics;

    [NonSerialized]
    [ProtoMember(14)]
    public CombatReward reward;

    [ProtoMember(15)]
    public string token;

    [ProtoMember(16)]
    public JsonCombatObstacle[] groundObstacles;

    [ProtoMember(17)]
    public string difficulty;

    [ProtoMember(18)]
    public bool is_neighbor;
	
	[ProtoMember(19)]
	public JsonPosition[] removedGroundObstacles;

    [ProtoMember(20)]
    public JsonAide[] aides;

    [ProtoMember(21)]
    public int random_seed;

    [ProtoMember(22)]
    public string version;

    /// <summary>
    /// Overwritten from the server copy by UpdateServerCombat.
    /// </summary>
    [ProtoMember(23)]
    public int checksum;

    [ProtoMember(24)]
    public int max_turn;

    [ProtoMember(25)]
    public string defender_tactic_id;

    [ProtoMember(26)]
    public int defender_tactic_order;

    [ProtoMember(27)]
    public string attacker_tactic_id;

    [ProtoMember(28)]
    public int attacker_tactic_order;

    [ProtoMember(29)]
    public int secretweapon_hp;

    [ProtoMember(30)]
    public string secretweapon_season;

    [ProtoMember(31)]
    public int secretweapon_hide_hp;

    /// <summary>
    /// Read and write the turn only through this property so that __turn always holds the
    /// VerifyHelper form.
    /// </summary>
    public int turn
    {
        get { return VerifyHelper.Decrypt(__turn); }
        set { __turn = VerifyHelper.Encrypt(value); }
    }

    // ------------------------------------------------------------
    public string Token
    {
        // An empty or null token falls back to the RPC session id, so Snapshot always has a
        // non-null value to pass to the cipher.
        get
        {
            if (string.IsNullOrEmpty(token))
            {
                if (DebugHelper.enableLog)
                    Debug.LogWarning("missing token");
                return Util.RPC.SessionID;
            }
            return token;
        }
    }

    // ------------------------------------------------------------
    public string combat_type { get { return id; } }

    // ------------------------------------------------------------
    public bool isDefense { get { return id.StartsWith("#"); } }

    // ------------------------------------------------------------
    public bool isInvasion { get { return category == "invasion"; } }

    // ------------------------------------------------------------
    public bool isTotalWar { get { return category == "totalwar"; } }

    // ------------------------------------------------------------
    public bool isCorpsCombat { get { return category == "corps"; } }

    // ------------------------------------------------------------
    public bool isSecretWeapon { get { return category == "secretweapon"; } }

    // ------------------------------------------------------------
    public string category
    {
        // The first character of the id picks the category: "@" gives invasion, "#" defense, "!"
        // totalwar, "+" corps and "-" secretweapon. Anything else is campaign, so "m2-1-1" is a
        // campaign. The is* properties compare against these strings.
        get
        {
            if (id.StartsWith("@"))  return "invasion";
            if (id.StartsWith("#"))   return "defense";
            if (id.StartsWith("!"))  return "totalwar";
            if (id.StartsWith("+"))  return "corps";
            if (id.StartsWith("-")) return "secretweapon";
            return "campaign";
        }
    }

	// ------------------------------------------------------------
	public JsonCombatStat Stat
	{
		get
		{
			// Creates the stat object on first use, so callers of Stat never get null. The stat
			// field itself can still be null, and Snapshot copies that field directly.
			if (stat == null)
				stat = new JsonCombatStat();

			return stat;
		}
	}

	// ------------------------------------------------------------
	public bool is_player_first
	{
		get
		{
			// An empty order gives an empty key, which starts with neither "e" nor "n", so
			// is_player_first is true and is_enemy_first false when no order is set.
			var unit = FirstUnit;
			return !unit.StartsWith("e") && !unit.StartsWith("n");
		}
	}

	// ------------------------------------------------------------
	public bool is_enemy_first { get { return FirstUnit.StartsWith("e"); } }

	// ------------------------------------------------------------
	public string FirstUnit
	{
		get
		{
			return GetFirstUnit(battle_order);
		}
	}

	// ------------------------------------------------------------
	public static string GetFirstUnit(string[] battle_order)
	{
		// Skips null or empty entries and returns the first real key, or an empty string when the
		// array is null or holds no keys.
		if (battle_order != null) {
			foreach (var key in battle_order) {
				if (!string.IsNullOrEmpty(key))
					return key; 
			}
		}
		return string.Empty;
	}

	// ------------------------------------------------------------
	public string Snapshot
	{
		get
		{
			// Only the fields copied here reach the snapshot; tactics, obstacles and aides are not
			// included.
			CombatSnapshot snapshot = new CombatSnapshot();

			snapshot.version = version;
			snapshot.status = status;
			snapshot.stat = stat;
			snapshot.turn = turn;
			snapshot.random_seed = random_seed;
			snapshot.max_turn = max_turn;

			snapshot.defender_tactic_id = defender_tactic_id;
			snapshot.defender_tactic_order = defender_tactic_order;
			snapshot.attacker_tactic_id = attacker_tactic_id;
			snapshot.attacker_tactic_order = attacker_tactic_order;

			var list = new List<CombatUnitSnapshot>();
			// Of the first force, only units whose key starts with "p" are recorded, with their
			// original, level, exp and hp.
			if (forces[0].units != null)
			{
				foreach (var unit in forces[0].units)
				{
					if ( unit.IsPlayerUnit )
						list.Add(new CombatUnitSnapshot(unit.original, unit.level, unit.exp, unit.hp));
				}
			}
			snapshot.units = list.ToArray();
			// Without a reward the snapshot carries an all-zero CombatReward, so the serialised
			// reward is never null.
			snapshot.reward = new CombatReward() { exp = 0, fame = 0, coin = 0, supply = 0, fuel = 0, energy = 0 };
			if (reward != null)
			{
				snapshot.reward = reward;
			}
			

			// The JSON is encrypted with Token and the combat id as arguments, so a missing token
			// changes the output to depend on the session id.
			return CipherHelper.EncryptAES(snapshot.ToJson(), Token, combat_type);
		}
	}

	// ------------------------------------------------------------
	public int GetBattleOrder(string key)
	{
		return GetBattleOrder(battle_order, key);
	}

	// ------------------------------------------------------------
	public static int GetBattleOrder(string[] battle_order, string key)
	{
		// Returns a 1-based position: with order ["p1","e1","p1"], "e1" gives 2, and "p1" gives 1
		// because the first match wins. A null array or an absent key throws KeyNotFoundException.
		if ( battle_order != null ) {
			for (int i = 0 ; i < battle_order.Length ; ++i) {
				if (battle_order[i] == key)
					return i + 1;
			}
		}

		throw new KeyNotFoundException(key);
	}

	// ------------------------------------------------------------
	public bool isLadder { get { return id.StartsWith(JsonCombatType.LadderPrefix); } }

	// ------------------------------------------------------------
	public bool isReplay { get { return id.StartsWith(JsonCombatType.ReplayPrefix); } }

	// ------------------------------------------------------------
	public bool givePlayerCombatAdvantage
	{
		// Ladder, replay and corps combats give no advantage; every other combat does, which
		// ResetBattleOrder applies to non-enemy units.
		get
		{
			if (isLadder || isReplay || isCorpsCombat)
				return false;
			return true;
		}
	}

	// ------------------------------------------------------------
	public void ResetBattleOrder()
	{
		// Only units with hp above 0 enter the order, but dead units still advance the tie-break
		// offset below.
		List<JsonCombatUnit> list = new List<JsonCombatUnit>();

		int total_units = 0;
		foreach (var force in forces)
			total_units += force.units.Length;

		int i = 0;
		foreach (var force in forces)
		{
			// Each force starts at its own offset, 0.00025 times its index, and each unit adds
			// 0.0005. With two forces of two units at equal speed 10, force 0 gets 10.0 and
			// 10.0005, and force 1 gets 10.00025 and 10.00075. After sorting, the sides take
			// turns.
			float t = 0.00025f * i;
            foreach (var unit in force.units)
            {
                if (unit.hp > 0)
                {
                    // Player and NPC units alike get the advantage when the combat allows it; only
                    // keys starting with "e" are excluded.
                    bool applyCombatAdvantage = !unit.IsEnemyUnit && givePlayerCombatAdvantage;  //npc에게도 이득 적용 변경
                    unit.combat_speed = GameConfig.CombatSpeed(unit.speed, applyCombatAdvantage) + t;
                    list.Add(unit);
                }

                // 후공하는 편은 해당 편 제일 마지막 유닛이 전투전진시행을 하지 않았을 경우 오히려 제일 선공할 가능성 생김
                // 후공하는 편은 제일 마지막 유닛이 무조건 후공하도록 보정.
                t += 0.0005f;

            }
			i++;
		}

        // Sorts by ascending combat_speed, so the lowest value acts first, and equal values fall
        // back to ordinal key comparison.
        list.Sort(delegate(JsonCombatUnit l, JsonCombatUnit r)
		{
			var v = l.combat_speed.CompareTo(r.combat_speed);
			if (v == 0)
				return l.key.CompareTo(r.key);
			return v;
		}
		);

		List<string> added = new List<string>();
		// Appends the whole sorted list repeatedly until the count is reached. For example, with
		// four living units and a count of 6, eight keys are added and the first six kept, so the
		// order wraps around.
		while (added.Count < GameConfig.BATTLE_ORDER_COUNT)
		{
			foreach (var unit in list)
				added.Add(unit.key);
		}

		battle_order = added.GetRange(0, GameConfig.BATTLE_ORDER_COUNT).ToArray();
	}

	// ------------------------------------------------------------
	public float GetMaxCombatSpeed()
	{
		// Starts at 0 and includes dead units, so the result is never below 0 and is 0 when there
		// are no units.
		var combat_speed = 0.0f;
		foreach (var force in forces) {
			foreach (var unit in force.units) {
				combat_speed = Mathf.Max(combat_speed, unit.combat_speed);
			}
		}
		return combat_speed;
	}

	// ------------------------------------------------------------
	public float GetMinCombatSpeed()
	{
		// Starts at 1000, so no units, or all speeds at or above 1000, give 1000.
		var combat_speed = 1000f;
		foreach (var force in forces) {
			foreach (var unit in force.units) {
				combat_speed = Mathf.Min(combat_speed, unit.combat_speed);
			}
		}
		return combat_speed;
	}

	// ------------------------------------------------------------
	public int GetEnemyUnitCount()
	{
        // The first force whose nationality differs from the player's force gives the count; later
        // forces are not looked at, and 0 means no such force was found.
        int count = 0;

		foreach (var force in forces)
		{
			var nationality = force.nationality;
			if ( nationality == null && force.units != null && force.units.Length > 0 )
			{
				// A force without its own nationality takes it from the meta type of its first
				// unit; this indexer lookup has no fallback for an unknown type.
				JsonUnitType unit_type_info = Mode.meta.unitTypes[force.units[0].unit_type];
				nationality = unit_type_info.nationality;
			}

			if (nationality != null && nationality != Mode.abs_me.force.nationality ) {
				count = force.units != null ? force.units.Length : 0;
				break;
			}
		}

		return count;
	}

	// ------------------------------------------------------------
	public int defense_leadership
	{
		get
		{
			// Sums the meta leadership of every unit in the second force, dead or alive. Unit
			// types missing from meta add nothing, and fewer than two forces give 0.
			int result = 0;
			if (forces != null && forces.Length > 1 )
			{
				JsonCombatForce force = forces[1]; // 수비가

				foreach ( JsonCombatUnit unit in force.units )
				{
					JsonUnitType unit_type_info;
					if (Mode.meta.unitTypes.TryGetValue(unit.unit_type, out unit_type_info))
						result += unit_type_info.leadership;
				}
			}
			return result;
		}
	}

	// ------------------------------------------------------------
	public void UpdateServerCombat(JsonCombatStatus serverCombat)
	{
		// Only these three server values replace local ones; the rest of the local combat state is
		// kept.
		token = serverCombat.token;
		is_neighbor = serverCombat.is_neighbor;
		checksum = serverCombat.checksum;
	}
}

// ------------------------------------------------------------
[ProtoContract()]
public class JsonCombatForce
{
	[ProtoMember(1)]
	public string category;

	[ProtoMember(2)]
	public string name;

	[ProtoMember(3)]
	public string nationality;

	/// <summary>
	/// Units of this side in the order they are listed; ResetBattleOrder's offsets depend on this
	/// order.
	/// </summary>
	[ProtoMember(4)]
	public JsonCombatUnit[] units;
}

// ------------------------------------------------------------
[ProtoContract()]
public class JsonCombatUnit
{
	/// <summary>
	/// Numeric id; the factory methods build the key from a prefix plus this id.
	/// </summary>
	[ProtoMember(1)]
	public int id;

	[ProtoMember(2)]
	public string __key;

	[ProtoMember(3)]
	public string kind;

	[ProtoMember(4)]
	public string __unit_type;

	[ProtoMember(5)]
	public string __nickname;

	[ProtoMember(6)]
	public string stance;

	[ProtoMember(8)]
	public JsonBuff[] buffs;

	[ProtoMember(9)]
	public int x;

	[ProtoMember(10)]
	public int y;

	[ProtoMember(11)]
	public int __level = VerifyHelper.Encrypt(0);

	[ProtoMember(12)]
	public int __exp = VerifyHelper.Encrypt(0);

	[ProtoMember(13)]
	public int __exp_max = VerifyHelper.Encrypt(0);

	[ProtoMember(14)]
	public int __hp = VerifyHelper.Encrypt(0);

	[ProtoMember(15)]
	public int __hp_max = VerifyHelper.Encrypt(0);

	[ProtoMember(16)]
	public int __attack = VerifyHelper.Encrypt(0);

	[ProtoMember(17)]
	public int __attack_max = VerifyHelper.Encrypt(0);

	[ProtoMember(18)]
	public int __armor = VerifyHelper.Encrypt(0);

	[ProtoMember(19)]
	public int __armor_max = VerifyHelper.Encrypt(0);

	[ProtoMember(20)]
	public int __accuracy = VerifyHelper.Encrypt(0);

	[ProtoMember(21)]
	public int __accuracy_max = VerifyHelper.Encrypt(0);

	[ProtoMember(22)]
	public int __evade = VerifyHelper.Encrypt(0);

	[ProtoMember(23)]
	public int __evade_max = VerifyHelper.Encrypt(0);

	[ProtoMember(24)]
	public int __counter = VerifyHelper.Encrypt(0);

	[ProtoMember(25)]
	public int __counter_max = VerifyHelper.Encrypt(0);

	[ProtoMember(26)]
	public int __speed = VerifyHelper.Encrypt(0);

	[ProtoMember(27)]
	public int __speed_max = VerifyHelper.Encrypt(0);

	[ProtoMember(28)]
	public int range;

	[ProtoMember(29)]
	public int range_max;

	[ProtoMember(30)]
	public int __critical = VerifyHelper.Encrypt(0);

	[ProtoMember(31)]
	public int __critical_max = VerifyHelper.Encrypt(0);

	[ProtoMember(32)]
	public int __original = VerifyHelper.Encrypt(0);

	[ProtoMember(33)]
	public float combat_speed;

	[ProtoMember(34)]
	public string _action;

	[ProtoMember(35)]
	public string _hit;

	[NonSerialized]
	public List<Vector2> positions;

	[ProtoMember(37)]
	public int _exp_taken;

	[ProtoMember(38)]
	public int _damage_taken;

	[ProtoMember(39)]
	public float _delay;

	[ProtoMember(40)]
	public string ai_type;

	[ProtoMember(41)]
	public string[] extraAbility;

	[ProtoMember(42)]
	public string[] extraVisual;

	[ProtoMember(43)]
	public int __fury = VerifyHelper.Encrypt(0);

	[ProtoMember(44)]
	public int __fury_max = VerifyHelper.Encrypt(0);

	[ProtoMember(45)]
	public string target_weight;

	[ProtoMember(47)]
	public string[] abilities;

	[ProtoMember(48)]
	public string[] medals;

	[ProtoMember(49)]
	public int turn;

	[ProtoMember(50)]
	public bool wasSpawned;


	/// <summary>
	/// The key's first letter marks the side: "p" player, "e" enemy and "n" NPC, as used by
	/// IsPlayerUnit, IsEnemyUnit, IsNpcUnit and battle-order checks.
	/// </summary>
	public string key
	{
		get { return VerifyHelper.Decrypt(__key); }
		set { __key = VerifyHelper.Encrypt(value); }
	}

	public string unit_type
	{
		get { return VerifyHelper.Decrypt(__unit_type); }
		set { __unit_type = VerifyHelper.Encrypt(value); }
	}

	public string nickname
	{
		get
		{
			// The stored nickname is decrypted first and then passed through
			// JsonCombatUnitType.local_nickname, so the getter does not return the value that was
			// set.
			var __nickname = VerifyHelper.Decrypt(this.__nickname);
			return JsonCombatUnitType.local_nickname(__nickname);
		}
		set { __nickname = VerifyHelper.Encrypt(value); }
	}

	public int level
	{
		get { return VerifyHelper.Decrypt(__level); }
		set { __level = VerifyHelper.Encrypt(value); }
	}

	public int exp
	{
		get { return VerifyHelper.Decrypt(__exp); }
		set { __exp = VerifyHelper.Encrypt(value); }
	}


	//---[ 수정될 수 있는 부분은 수정시 반드시 암호화 해줍니다 ]------------------------------

	public int exp_max
	{
		get { return VerifyHelper.Decrypt(__exp_max); }
		set { __exp_max = VerifyHelper.Encrypt(value); }
	}
	public int hp
	{
		get { return VerifyHelper.Decrypt(__hp); }
		set { __hp = VerifyHelper.Encrypt(value); }
	}

	public int hp_max
	{
		get { return VerifyHelper.Decrypt(__hp_max); }
		set { __hp_max = VerifyHelper.Encrypt(value); }
	}

	public int attack
	{
		get { return VerifyHelper.Decrypt(__attack); }
		set { __attack = VerifyHelper.Encrypt(value); }
	}
	public int attack_max
	{
		get { return VerifyHelper.Decrypt(__attack_max); }
		set { __attack_max = VerifyHelper.Encrypt(value); }
	}

	public int armor
	{
		get { return VerifyHelper.Decrypt(__armor); }
		set { __armor = VerifyHelper.Encrypt(value); }
	}
	public int armor_max
	{
		get { return VerifyHelper.Decrypt(__armor_max); }
		set { __armor_max = VerifyHelper.Encrypt(value); }
	}
	
	public int accuracy
	{
		get { return VerifyHelper.Decrypt(__accuracy); }
		set { __accuracy = VerifyHelper.Encrypt(value); }
	}
	public int accuracy_max
	{
		get { return VerifyHelper.Decrypt(__accuracy_max); }
		set { __accuracy_max = VerifyHelper.Encrypt(value); }
	}
	
	public int evade
	{
		get { return VerifyHelper.Decrypt(__evade); }
		set { __evade = VerifyHelper.Encrypt(value); }
	}
	public int evade_max
	{
		get { return VerifyHelper.Decrypt(__evade_max); }
		set { __evade_max = VerifyHelper.Encrypt(value); }
	}
	
	public int counter
	{
		get { return VerifyHelper.Decrypt(__counter); }
		set { __counter = VerifyHelper.Encrypt(value); }
	}
	public int counter_max
	{ 
		get { return VerifyHelper.Decrypt(__counter_max); }
		set { __counter_max = VerifyHelper.Encrypt(value); }
	}
	
	public int speed
	{
		get { return VerifyHelper.Decrypt(__speed); }
		set { __speed = VerifyHelper.Encrypt(value); }
	}
	public int speed_max
	{
		get { return VerifyHelper.Decrypt(__speed_max); }
		set { __speed_max = VerifyHelper.Encrypt(value); }
	}

	public int critical
	{
		get { return VerifyHelper.Decrypt(__critical); }
		set { __critical = VerifyHelper.Encrypt(value); }
	}
	public int critical_max
	{
		get { return VerifyHelper.Decrypt(__critical_max); }
		set { __critical_max = VerifyHelper.Encrypt(value); }
	}
	public int original
	{
		get { return VerifyHelper.Decrypt(__original); }
		set { __original = VerifyHelper.Encrypt(value); }
	}

	public int fury
	{
		get { return VerifyHelper.Decrypt(__fury); }
		set { __fury = VerifyHelper.Encrypt(value); }
	}
    public int fury_max
    {
        get { return VerifyHelper.Decrypt(__fury_max); }
        set { __fury_max = VerifyHelper.Encrypt(value); }
    }


    // -----------------------------

    public bool IsPlayerUnit { get { return key.StartsWith("p"); } }

	// firstTutorialBattle 용은 유저가 선공이다.
	public bool IsNpcUnit
	{
		get
		{
			// While the first tutorial battle is on, no unit counts as an NPC, whatever its key.
			if (ContentsConfig.firstTutorialBattle) return false;
			return key.StartsWith("n");
		}
	}

	public bool IsEnemyUnit { get { return key.StartsWith("e"); } }

	// ------------------------------------------------------------
	public bool wasPromote { get { return level > GameConfig.MAX_UNIT_LEVEL; } }

	// ------------------------------------------------------------
	public bool availableRest
	{
		get
		{
			// The hp limit is truncated: with hp_max 100 and the default ratio 0.3 the limit is
			// 30, so hp 29 allows a rest and hp 30 does not. Fury counts only for units with
			// fury_max above 0.
			bool hpAvailable = hp < (int)(hp_max * Util_ServerValue.GetConfigFloat("pass_heal_ratio_max", 0.3f));
			bool furyAvailable = has_fury ? fury < GameConfig.FURY_MAX : false;
			return hpAvailable || furyAvailable;
		}
	}

	// ------------------------------------------------------------
	public bool has_buff(string category)
	{
		// A linear scan that returns on the first buff of the category; null buffs means false.
		if (buffs != null)
		{
			foreach (JsonBuff buff in buffs)
			{
				if (buff.category == category)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 전투에서 지휘관 유닛 이름 색상 처리를 위해 (전투화면, 전투보고서)
	/// </summary>
	public bool isUnique
	{
		get
		{
			return JsonUnit.HasUniqueAbility( abilities );
		}
	}
	/// <summary>
	/// Returns Util.ColorGameUniqueStr in square brackets for unique units, and an empty string for
	/// others.
	/// </summary>
	public string nameColorStr
	{
		get
		{
			return isUnique ? "[" + Util.ColorGameUniqueStr + "]" : string.Empty;
		}
	}
	/// <summary>
	/// Only maxima are changed, apart from hp, so ResetAbility must run afterwards for current
	/// stats to pick up the bonus, as the difficulty-based Create does.
	/// </summary>
	public void ApplyExtraAbility()
	{
		if (extraAbility != null)
		{
			foreach (string exAbility in extraAbility)
			{
				// Entries whose value parses to 0, or that match none of the prefixes below, are
				// skipped.
				int adjustValue = parseAbility(exAbility);
				if (adjustValue != 0)
				{
					if (exAbility.StartsWith("hp"))
					{
						// hp_max is set to the clamped total, as with the other stats. With
						// hp_max 100 and a bonus of 10 it becomes 110. hp works the same way.
						hp_max = Mathf.Max(0, hp_max + adjustValue);
						hp = Mathf.Max(0, hp + adjustValue);
					}
					else if (exAbility.StartsWith("attack"))
						attack_max = Mathf.Max(0, attack_max + adjustValue);
					else if (exAbility.StartsWith("armor"))
						armor_max = Mathf.Max(0, armor_max + adjustValue);
					else if (exAbility.StartsWith("accuracy"))
						accuracy_max = Mathf.Max(0, accuracy_max + adjustValue);
					else if (exAbility.StartsWith("evade"))
						evade_max = Mathf.Max(0, evade_max + adjustValue);
					else if (exAbility.StartsWith("counter"))
						counter_max = Mathf.Max(0, counter_max + adjustValue);
					else if (exAbility.StartsWith("speed"))
						speed_max = Mathf.Max(0, speed_max + adjustValue);
					else if (exAbility.StartsWith("critical"))
						critical_max = Mathf.Max(0, critical_max + adjustValue);
				}
			}
		}
	}
	/// <summary>
	/// Reads the integer between the first "(" and the first ")". For "attack(15)" the brackets sit
	/// at 6 and 9, so "15" is parsed.
	/// </summary>
	public static int parseAbility(string ability)
	{
		int value = 0;
		try
		{
			int pos1 = ability.IndexOf("(");
			int pos2 = ability.IndexOf(")");
			// A "(" at index 0, empty brackets, or a ")" before the "(" give 0. Non-numeric text
			// or a null string throws inside the try, is logged when enabled, and also gives 0.
			if (pos1 > 0 && pos2 > 0 && pos1 + 1 < pos2)
			{
				string stat = ability.Substring(pos1 + 1, pos2 - pos1 - 1);
				value = int.Parse(stat);
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogWarning(e);
		}
		return value;
	}
	/// <summary>
	/// Copies each maximum into its current value. hp, exp and fury are left as they are.
	/// </summary>
	public void ResetAbility()
	{
		attack = attack_max;
		armor = armor_max;
		accuracy = accuracy_max;
		evade = evade_max;
		counter = counter_max;
		speed = speed_max;
		range = range_max;

		critical = critical_max;
	}

	/// <summary>
	/// Shares its storage with _damage_taken, so writing one changes the other.
	/// </summary>
	public int editor_incoming_turn { get { return _damage_taken; } set { _damage_taken = value; } }


	/// <summary>
	/// Copies a JsonUnit's stats into the maxima; the current values come from ResetAbility at the
	/// end, and fury_max is taken from the unit's fury.
	/// </summary>
	public static JsonCombatUnit Create(JsonUnit unit, string prefix, int id, int x, int y)
	{
		JsonCombatUnit result = new JsonCombatUnit();

		result.id = id;
		// With prefix "p" and id 3 the key is "p3", which makes IsPlayerUnit true.
		result.key = prefix + result.id;
		result.kind = "CombatUnit";

		result.unit_type = unit.unit_type;
		result.nickname = unit.nickname;

		result.stance = "normal";
		result.buffs = null;

		result.x = x;
		result.y = y;

		result.level = unit.level;
		result.exp = unit.exp;
		result.exp_max = unit.exp_max;

		result.hp = unit.hp;
		result.hp_max = unit.hp_max;

		result.attack_max = unit.attack;
		result.armor_max = unit.armor;
		result.accuracy_max = unit.accuracy;
		result.evade_max = unit.evade;
		result.counter_max = unit.counter;
		result.speed_max = unit.speed;
		result.range_max = unit.range;
		result.critical_max = unit.critical;
		result.fury = unit.fury;
		result.fury_max = unit.fury;
		result.target_weight = unit.target_weight;

		result.abilities = unit.abilities;
		
		// In the battle editor the unit restarts at level 1 and is grown back to the unit's level.
		// The growth is added on top of the stats already copied, and hp is then filled to the new
		// maximum.
		if (DebugConfig.isBattleEditor)
		{
			result.level = 1;
			result.exp = 0;

			if (TypeUtil.isSovietUnionUnit(unit.unit_type))
				ProcessLevelUpSoviet(result, unit.level);
			else
				ProcessLevelUp(result, unit.level);

			result.hp = result.hp_max;
		}

		result.ResetAbility();
		return result;
	}

	// prestige 용으로 JsonCombatUnit으로 생성
	public static JsonCombatUnit Create(JsonCombatUnit unit, string prefix, int id, int x, int y)
	{
		// Builds a copy of an existing combat unit under a new key and position.
		JsonCombatUnit result = new JsonCombatUnit();

		result.id = id;
		result.key = prefix + result.id;
		result.kind = "CombatUnit";
        result.unit_type = unit.unit_type;
		result.nickname = unit.nickname;

		result.stance = "normal";
		result.buffs = null;

		result.x = x;
		result.y = y;

		result.level = unit.level;
		result.exp = unit.exp;
		result.exp_max = unit.exp_max;

		result.hp = unit.hp;
		result.hp_max = unit.hp_max;

        // 기존 스텟 클라이언트 재계산 버그
        if (!CombatSimulator.IsVersionUsable(CombatSimulator.VERSION_FIX_FURY_BUG))
        {
            // When the fix version is not usable, the source's current stats become the new maxima
            // and fury_max is the source's current fury.
            result.attack_max = unit.attack;
            result.armor_max = unit.armor;
            result.accuracy_max = unit.accuracy;
            result.evade_max = unit.evade;
            result.counter_max = unit.counter;
            result.speed_max = unit.speed;
            result.range_max = unit.range;
            result.critical_max = unit.critical;
            result.fury = unit.fury;
            result.fury_max = unit.fury;
        }
        else
        {
            // When the fix version is usable, the source's maxima and current values are copied
            // separately, including fury_max.
            result.attack_max = unit.attack_max;
            result.armor_max = unit.armor_max;
            result.accuracy_max = unit.accuracy_max;
            result.evade_max = unit.evade_max;
            result.counter_max = unit.counter_max;
            result.speed_max = unit.speed_max;
            result.range_max = unit.range_max;
            result.critical_max = unit.critical_max;
            result.fury_max = unit.fury_max;

            result.attack = unit.attack;
            result.armor = unit.armor;
            result.accuracy = unit.accuracy;
            result.evade = unit.evade;
            result.counter = unit.counter;
            result.speed = unit.speed;
            result.range = unit.range;
            result.critical = unit.critical;
            result.fury = unit.fury;
        }
        
		result.target_weight = unit.target_weight;

		result.abilities = unit.abilities;

		if (DebugConfig.isBattleEditor)
		{
			result.level = 1;
			result.exp = 0;

			if (TypeUtil.isSovietUnionUnit(unit.unit_type))
				ProcessLevelUpSoviet(result, unit.level);
			else
				ProcessLevelUp(result, unit.level);

			result.hp = result.hp_max;
		}

        result.ResetAbility();
		return result;
	}

	// ------------------------------------------------------------
	public static JsonCombatUnit Create(JsonCombatUnitType combatUnitType, string prefix, int id, CombatDifficulty difficulty)
	{
		// Same as the full overload with no extra levels.
		return Create(combatUnitType, prefix, id, difficulty, 0, 0);
	}
	/// <summary>
	/// Builds an enemy-style unit from meta: level-1 base stats are grown to the configured level,
	/// scaled by difficulty, and then given extra abilities.
	/// </summary>
	public static JsonCombatUnit Create(JsonCombatUnitType combatUnitType, string prefix, int id, CombatDifficulty difficulty, int extraUnitLevel, int extraUnitLevelMax)
	{
		// Both lookups use the indexer, so a unit type or level missing from meta is not handled
		// here.
		JsonUnitType unitType = Mode.meta.unitTypes[combatUnitType.unit_type];
		JsonUnitLevelInfo unitLevelInfo = Mode.meta.unitLevelInfo[combatUnitType.level];

		JsonCombatUnit result = new JsonCombatUnit();
		result.id = id;
		result.key = prefix + result.id;
		result.kind = "CombatUnit";

		result.unit_type = combatUnitType.unit_type;
		result.nickname = !string.IsNullOrEmpty(combatUnitType.nickname) ? combatUnitType.nickname : combatUnitType.Nickname;

		result.stance = "normal";
		result.buffs = null;

		result.x = combatUnitType.x;
		result.y = combatUnitType.y;

		result.level = 1;
		result.exp = 0;
		result.exp_max = unitLevelInfo.exp;

		// Starts from full hp at the base type's value before growth and difficulty change hp_max.
		result.hp = result.hp_max = unitType.hp;

		result.attack_max = unitType.attack;
		result.armor_max = unitType.armor;
		result.accuracy_max = unitType.accuracy;
		result.evade_max = unitType.evade;
		result.counter_max = unitType.counter;
		result.speed_max = unitType.speed;
		result.range_max = unitType.range;
		result.critical_max = unitType.critical;
		result.fury = unitType.fury;
		result.fury_max = unitType.fury;

		result.target_weight = unitType.target_weight;

		// The target level is the configured level plus extraUnitLevel; for example, level 5 with
		// 2 extra grows from 1 to 7, which is six steps.
		if (TypeUtil.isSovietUnionUnit(unitType.id))
			ProcessLevelUpSoviet(result, combatUnitType.level + extraUnitLevel);
		else
			ProcessLevelUp(result, combatUnitType.level + extraUnitLevel);

		// Difficulty scales only hp, attack, evade and critical, rounded to whole numbers. For
		// example, hp_max 100 with enemyHP 1.2 gives 120, and hp is set to the same value.
		result.hp = result.hp_max = Mathf.RoundToInt(result.hp_max * difficulty.enemyHP);
		result.attack_max = Mathf.RoundToInt(result.attack_max * difficulty.enemyAttack);
		result.evade_max = Mathf.RoundToInt(result.evade_max * difficulty.enemyEvade);
		result.critical_max = Mathf.RoundToInt(result.critical_max * difficulty.enemyCritical);

		// Extra abilities are applied after the difficulty scaling, so their bonuses are added
		// unscaled.
		result.extraAbility = combatUnitType.extraAbility;
		result.extraVisual = combatUnitType.extraVisual;
		// ApplyExtraAbility raises the maxima first, so that ResetAbility can copy the final
		// maxima into the current stats.
		result.ApplyExtraAbility();
		result.ResetAbility();
		return result;
	}

	// ------------------------------------------------------------
	private static void ProcessLevelUp(JsonCombatUnit u, int max_level)
	{
		// Runs one step per missing level, and nothing when max_level is at or below the current
		// level. From 1 to 5 that is 4 steps: hp_max, attack_max and armor_max each gain 8, and
		// accuracy, counter and speed maxima gain 4. Evade and critical never grow.
		while (u.level < max_level)
		{
			u.level += 1;

			u.hp_max += 2;
			u.attack_max += 2;
			u.armor_max += 2;
			u.accuracy_max += 1;
			u.counter_max += 1;
			u.speed_max += 1;
		}
	}

    // ------------------------------------------------------------
    private static void ProcessLevelUpSoviet(JsonCombatUnit u, int max_level)
    {
        // Without the stronger_soviet_npc setting, Soviet units grow like any other unit.
        if (!ContentsConfig.stronger_soviet_npc)
        {
            ProcessLevelUp(u, max_level);
            return;
        }

        // Each step adds 3 hp, 3 attack, 2 armor, 1 accuracy, 1 counter and 3 speed, so growing
        // from level 1 to 5 adds 12 to hp_max and speed_max.
        while (u.level < max_level)
        {
            u.level += 1;

            u.hp_max += 3;
            u.attack_max += 3;
            u.armor_max += 2;
            u.accuracy_max += 1;
            u.counter_max += 1;
            u.speed_max += 3;
        }
    }

	// ------------------------------------------------------------
	public bool has_fury { get { return fury_max > 0; } }

	/// <summary>
	/// Only units with a fury maximum can use fury, and GameConfig decides whether the current
	/// amount is enough.
	/// </summary>
	public bool canUseFury { get { return has_fury && GameConfig.CanUseFury(fury); } }

	/// <summary>
	/// Compares against the global FURY_MAX, not this unit's fury_max.
	/// </summary>
	public bool isFuryMax { get { return fury >= GameConfig.FURY_MAX; } }
	
	// ------------------------------------------------------------
	public int GetUnitScore()
	{
		// Each extra ability and ability is worth 15 and each medal 1. To this are added level,
		// current hp, the attack, armor and accuracy maxima, and the current evade, counter,
		// speed, critical and fury.
		int score = (extraAbility != null ? extraAbility.Length*15 : 0) + 
			(abilities != null ? abilities.Length * 15 : 0) + 
			(medals != null ? medals.Length : 0) + 
			level + hp + attack_max + armor_max + accuracy_max + evade + counter + speed + critical + fury;

		return score;
	}
	
	// ------------------------------------------------------------
	public void ApplyAllStatusFrom(JsonCombatUnit jcu)
	{
		// Growth is applied up to jcu's level, then the level is taken from jcu. hp is then
		// refilled to full.
		if (TypeUtil.isSovietUnionUnit(unit_type))
		    ProcessLevelUpSoviet(this, jcu.level);
		else
		    ProcessLevelUp(this, jcu.level);
		// The level is copied even when no growth ran, so a unit above jcu's level is set down
		// without losing stats.
		level = jcu.level;
		hp = hp_max;
		ResetAbility();

		// Clone gives this unit arrays of its own, so later changes to jcu's arrays do not reach
		// it; null stays null.
		extraAbility = jcu.extraAbility != null? (string[])jcu.extraAbility.Clone():null;
		extraVisual = jcu.extraVisual != null ? (string[])jcu.extraVisual.Clone() : null;
	}
}

// ------------------------------------------------------------
// A combat of the player: how often it was won, lost or left, and its state.
public class JsonCombat
{
	/// <summary>
	/// The combat id; combat_type returns the same value.
	/// </summary>
	public string id;
	public string category;
	public string status;
	public int win_count;
	public int lose_count;
	public int retreat_count;
	public int cooltime;
	public string last_status;
	public string last_difficulty;
	public string difficulty;
	public int win_general;
	public int win_elite;

	public string combat_type { get { return id; } }

	/// <summary>
	/// Every finished attempt counts once, whether won, lost or retreated.
	/// </summary>
	public int play_count { get { return win_count + lose_count + retreat_count; } }

	/// <summary>
	/// A single win is enough to count as cleared.
	/// </summary>
	public bool clear { get { return win_count > 0; } }

	// When the record was read, the base for cooltime.
	float mReadTime = Time.realtimeSinceStartup;

	// A combat can be played again once its cooltime has passed.
	public bool available
	{
		// Both times are in seconds since startup. With a cooltime of 60 and a read at 100, the
		// combat becomes available from 160.
		get {
			return mReadTime + cooltime <= Time.realtimeSinceStartup;
		}
	}
}
