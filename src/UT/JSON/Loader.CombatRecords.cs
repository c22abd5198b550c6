/*
 * Converts decoded JSON objects, held as Hashtable trees keyed by field name, into typed combat,
 * event, ranking, invasion and defense records, with one Parse overload per record type. Each
 * overload returns null for a null table. Otherwise it creates the record and fills each field
 * from the key of the same name, using null, 0 or false when the key is absent or holds null.
 * Nested objects and arrays are handled by calling Parse again with an out reference to the field
 * or array slot, so the compiler picks the overload from that slot's declared type and the
 * recursion follows the shape of the data. The methods read no shared state. They need objects
 * decoded as Hashtable and arrays decoded as object[].
 */
using System;
using System.Collections;

namespace UT.JSON
{
	public partial class Loader
	{
		/// <summary>
		/// Reads a combat summary. String fields are cast directly, so a value that is not a string
		/// throws InvalidCastException. Counters go through ToString and Int32.Parse, so either a
		/// boxed integer or a numeric string works: a decoded double 3 prints as "3" and gives 3,
		/// but 3.5 throws FormatException, and a number past Int32.MaxValue throws
		/// OverflowException.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonCombat obj )
		{
			// A null table gives a null record, not an empty one. The array loops below rely on
			// this: a null element casts to Hashtable without error and comes back as a null slot.
			if( _h == null )
			{
				obj = null;
				return;
			}

			// The instance is assigned to the out reference before any field is read. If a later
			// parse throws, the caller's variable or array slot already holds this partly filled
			// record.
			obj = new JsonCombat();
			obj.id = (_h[ "id" ] != null) ? (string)_h[ "id" ] : null;
			obj.category = (_h[ "category" ] != null) ? (string)_h[ "category" ] : null;
			obj.status = (_h[ "status" ] != null) ? (string)_h[ "status" ] : null;
			// Hashtable returns null for a missing key, so an absent counter and an explicit JSON
			// null both read as 0 and cannot be told apart afterwards.
			obj.win_count = (_h[ "win_count" ] != null) ? Int32.Parse( _h[ "win_count" ].ToString() ) : 0;
			obj.lose_count = (_h[ "lose_count" ] != null) ? Int32.Parse( _h[ "lose_count" ].ToString() ) : 0;
			obj.retreat_count = (_h[ "retreat_count" ] != null) ? Int32.Parse( _h[ "retreat_count" ].ToString() ) : 0;
			obj.cooltime = (_h[ "cooltime" ] != null) ? Int32.Parse( _h[ "cooltime" ].ToString() ) : 0;
			obj.last_status = (_h[ "last_status" ] != null) ? (string)_h[ "last_status" ] : null;
			obj.last_difficulty = (_h[ "last_difficulty" ] != null) ? (string)_h[ "last_difficulty" ] : null;
			obj.difficulty = (_h[ "difficulty" ] != null) ? (string)_h[ "difficulty" ] : null;
			obj.win_general = (_h[ "win_general" ] != null) ? Int32.Parse( _h[ "win_general" ].ToString() ) : 0;
			obj.win_elite = (_h[ "win_elite" ] != null) ? Int32.Parse( _h[ "win_elite" ].ToString() ) : 0;
		}

		/// <summary>
		/// In this log entry, turn is kept as text and copied without numeric parsing, unlike the
		/// integer turn of the status, tactic and history records.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonCombatLog obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonCombatLog();
			obj.turn = (_h[ "turn" ] != null) ? (string)_h[ "turn" ] : null;
			obj.mode = (_h[ "mode" ] != null) ? (string)_h[ "mode" ] : null;
			obj.action = (_h[ "action" ] != null) ? (string)_h[ "action" ] : null;
			// The target child is parsed by the overload matching the declared type of the target
			// field. An absent target stays null instead of becoming an empty record.
			if( _h[ "target" ] == null ) { obj.target = null; } else { Parse( (Hashtable)_h[ "target" ], out obj.target ); };
		}

        /// <summary>
        /// Builds the whole battle state from one table, recursing into forces, obstacles, tactics,
        /// aides and the stat block. Each list keeps the source order and length. The fields do not
        /// depend on each other, so statement order only decides which fields are already filled
        /// when a failing field throws.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonCombatStatus obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonCombatStatus();
            obj.id = (_h["id"] != null) ? (string)_h["id"] : null;
            obj.status = (_h["status"] != null) ? (string)_h["status"] : null;
            // An absent battle_order gives null, while an empty JSON array gives a zero-length
            // array. Elements are cast one by one, so a non-string element throws and a null
            // element stays null.
            if (_h["battle_order"] == null) { obj.battle_order = null; } else { object[] array = (object[])_h["battle_order"]; obj.battle_order = new string[array.Length]; for (int p = 0; p < array.Length; p++) { obj.battle_order[p] = (string)array[p]; }; };
            // Each element is cast to Hashtable and parsed straight into its slot through the out
            // argument. Slots start null from the array allocation, and a null element leaves its
            // slot null.
            if (_h["forces"] == null) { obj.forces = null; } else { object[] array = (object[])_h["forces"]; obj.forces = new JsonCombatForce[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.forces[p]); }; };
            if (_h["obstacles"] == null) { obj.obstacles = null; } else { object[] array = (object[])_h["obstacles"]; obj.obstacles = new JsonCombatObstacle[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.obstacles[p]); }; };
            if (_h["stat"] == null) { obj.stat = null; } else { Parse((Hashtable)_h["stat"], out obj.stat); };
            if (_h["tactics"] == null) { obj.tactics = null; } else { object[] array = (object[])_h["tactics"]; obj.tactics = new JsonTactic[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.tactics[p]); }; };
            obj.token = (_h["token"] != null) ? (string)_h["token"] : null;
            // groundObstacles reuses the obstacle overload, so its entries are read with the same
            // keys as the obstacles list.
            if (_h["groundObstacles"] == null) { obj.groundObstacles = null; } else { object[] array = (object[])_h["groundObstacles"]; obj.groundObstacles = new JsonCombatObstacle[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.groundObstacles[p]); }; };
            obj.difficulty = (_h["difficulty"] != null) ? (string)_h["difficulty"] : null;
            // Boolean.Parse reads the text form, which for a decoded bool is "True" or "False" and
            // is matched case-insensitively. A number such as 1 throws FormatException rather than
            // mapping to true.
            obj.is_neighbor = (_h["is_neighbor"] != null) ? Boolean.Parse(_h["is_neighbor"].ToString()) : false;
            // Removed ground obstacles are read with the JsonPosition overload, so only x and y
            // are kept from each entry.
            if (_h["removedGroundObstacles"] == null) { obj.removedGroundObstacles = null; } else { object[] array = (object[])_h["removedGroundObstacles"]; obj.removedGroundObstacles = new JsonPosition[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.removedGroundObstacles[p]); }; };
            if (_h["aides"] == null) { obj.aides = null; } else { object[] array = (object[])_h["aides"]; obj.aides = new JsonAide[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.aides[p]); }; };
            // random_seed, checksum and max_turn all fall back to 0 when absent, so a stored 0 and
            // a missing value look the same to the caller.
            obj.random_seed = (_h["random_seed"] != null) ? Int32.Parse(_h["random_seed"].ToString()) : 0;
            obj.version = (_h["version"] != null) ? (string)_h["version"] : null;
            obj.checksum = (_h["checksum"] != null) ? Int32.Parse(_h["checksum"].ToString()) : 0;
            obj.max_turn = (_h["max_turn"] != null) ? Int32.Parse(_h["max_turn"].ToString()) : 0;
            obj.defender_tactic_id = (_h["defender_tactic_id"] != null) ? (string)_h["defender_tactic_id"] : null;
            obj.defender_tactic_order = (_h["defender_tactic_order"] != null) ? Int32.Parse(_h["defender_tactic_order"].ToString()) : 0;
            obj.attacker_tactic_id = (_h["attacker_tactic_id"] != null) ? (string)_h["attacker_tactic_id"] : null;
            obj.attacker_tactic_order = (_h["attacker_tactic_order"] != null) ? Int32.Parse(_h["attacker_tactic_order"].ToString()) : 0;
            obj.secretweapon_hp = (_h["secretweapon_hp"] != null) ? Int32.Parse(_h["secretweapon_hp"].ToString()) : 0;
            obj.secretweapon_season = (_h["secretweapon_season"] != null) ? (string)_h["secretweapon_season"] : null;
            obj.turn = (_h["turn"] != null) ? Int32.Parse(_h["turn"].ToString()) : 0;
        }

        /// <summary>
        /// Reads one combat obstacle. Here id is parsed as an integer, whereas the defense obstacle
        /// overload keeps its id as a string.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonCombatObstacle obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonCombatObstacle();
            obj.id = (_h["id"] != null) ? Int32.Parse(_h["id"].ToString()) : 0;
            obj.kind = (_h["kind"] != null) ? (string)_h["kind"] : null;
            obj.key = (_h["key"] != null) ? (string)_h["key"] : null;
            obj.obstacle_type = (_h["obstacle_type"] != null) ? (string)_h["obstacle_type"] : null;
            obj.x = (_h["x"] != null) ? Int32.Parse(_h["x"].ToString()) : 0;
            obj.y = (_h["y"] != null) ? Int32.Parse(_h["y"].ToString()) : 0;
            obj.hp = (_h["hp"] != null) ? Int32.Parse(_h["hp"].ToString()) : 0;
            obj.hp_max = (_h["hp_max"] != null) ? Int32.Parse(_h["hp_max"].ToString()) : 0;
            obj._hit = (_h["_hit"] != null) ? (string)_h["_hit"] : null;
            int p;
            // Unlike the other integers, _hit_weapon is nullable and read with TryParse. A missing
            // key, a null value, or text that is not an integer or overflows Int32 all give null
            // instead of throwing. For example "7" gives 7 and "none" gives null.
            if (_h["_hit_weapon"] == null) { obj._hit_weapon = null; } else if (Int32.TryParse(_h["_hit_weapon"].ToString(), out p)) { obj._hit_weapon = p; } else { obj._hit_weapon = null; };
            obj._damage_taken = (_h["_damage_taken"] != null) ? Int32.Parse(_h["_damage_taken"].ToString()) : 0;
            // _delay is parsed as Single using the current culture's number format. For example
            // "0.25" gives 0.25f under a culture with a dot separator, and an absent key gives 0f.
            obj._delay = (_h["_delay"] != null) ? Single.Parse(_h["_delay"].ToString()) : 0f;
            obj.resource = (_h["resource"] != null) ? (string)_h["resource"] : null;
            obj.amount = (_h["amount"] != null) ? Int32.Parse(_h["amount"].ToString()) : 0;
        }

        /// <summary>
        /// Reads an event's type and keeps data uninterpreted. To turn data into one of the typed
        /// event records below, the caller must cast it to Hashtable and choose the overload from
        /// type.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEvent obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEvent();
            obj.type = (_h["type"] != null) ? (string)_h["type"] : null;
            // Both branches yield the stored value or null, so data is whatever object the decoder
            // produced, including a string, number or array.
            obj.data = (_h["data"] != null) ? _h["data"] : null;
        }

        /// <summary>
        /// Level is an integer that becomes 0 when absent. Reward is parsed by the overload
        /// matching the reward field's type, or left null when the key is missing.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventLevelUp obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventLevelUp();
            obj.level = (_h["level"] != null) ? Int32.Parse(_h["level"].ToString()) : 0;
            if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); };
        }

        /// <summary>
        /// Copies only the category string. Any other key in the table is ignored.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventRankChanging obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventRankChanging();
            obj.category = (_h["category"] != null) ? (string)_h["category"] : null;
        }

        /// <summary>
        /// prev and next are copied as strings, with no check that they are present or that they
        /// differ.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventRankChanged obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventRankChanged();
            obj.prev = (_h["prev"] != null) ? (string)_h["prev"] : null;
            obj.next = (_h["next"] != null) ? (string)_h["next"] : null;
        }

        /// <summary>
        /// Same reading as the level-up event: an integer level plus an optional nested reward
        /// table.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventFameLevelUp obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventFameLevelUp();
            obj.level = (_h["level"] != null) ? Int32.Parse(_h["level"].ToString()) : 0;
            if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); };
        }

        /// <summary>
        /// The unit is kept as a string key, and the buff child is parsed by the overload for the
        /// buff field's type. A missing buff leaves it null.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventApplyBuff obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventApplyBuff();
            obj.unit = (_h["unit"] != null) ? (string)_h["unit"] : null;
            if (_h["buff"] == null) { obj.buff = null; } else { Parse((Hashtable)_h["buff"], out obj.buff); };
        }

        /// <summary>
        /// Each of the five attributes must print as a whole number; a fractional value throws
        /// FormatException, and a missing one becomes 0.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonUnitAttributes obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonUnitAttributes();
            obj.hp = (_h["hp"] != null) ? Int32.Parse(_h["hp"].ToString()) : 0;
            obj.attack = (_h["attack"] != null) ? Int32.Parse(_h["attack"].ToString()) : 0;
            obj.defense = (_h["defense"] != null) ? Int32.Parse(_h["defense"].ToString()) : 0;
            obj.hit = (_h["hit"] != null) ? Int32.Parse(_h["hit"].ToString()) : 0;
            obj.speed = (_h["speed"] != null) ? Int32.Parse(_h["speed"].ToString()) : 0;
        }

        /// <summary>
        /// Combines a unit key and level with two nested tables. Attributes and reward are parsed
        /// independently, so either may be null while the other is filled.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventUnitLevelUp obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventUnitLevelUp();
            obj.key = (_h["key"] != null) ? (string)_h["key"] : null;
            obj.level = (_h["level"] != null) ? Int32.Parse(_h["level"].ToString()) : 0;
            if (_h["attributes"] == null) { obj.attributes = null; } else { Parse((Hashtable)_h["attributes"], out obj.attributes); };
            if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); };
        }

        /// <summary>
        /// Both unit and weapon are copied as plain strings, so a missing weapon key gives null
        /// rather than an empty string.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventDropWeapon obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventDropWeapon();
            obj.unit = (_h["unit"] != null) ? (string)_h["unit"] : null;
            obj.weapon = (_h["weapon"] != null) ? (string)_h["weapon"] : null;
        }

        /// <summary>
        /// The key string and the nested reward are read independently; a table with only a key
        /// still yields a record with a null reward.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventKillReward obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventKillReward();
            obj.key = (_h["key"] != null) ? (string)_h["key"] : null;
            if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); };
        }

        /// <summary>
        /// Only the id is read; an empty table yields a record whose id is null.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventMissionCompleted obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventMissionCompleted();
            obj.id = (_h["id"] != null) ? (string)_h["id"] : null;
        }

        /// <summary>
        /// Only the reward child is read. A table without reward gives a record whose reward is
        /// null, not a null record.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventNeighborFirstVisitReward obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventNeighborFirstVisitReward();
            if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); };
        }

        /// <summary>
        /// Reads the same single reward field as the first-visit reward above.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonEventNeighborSupportReward obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonEventNeighborSupportReward();
            if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); };
        }

		/// <summary>
		/// code becomes 0 when absent, the same value as an explicit 0, while the text fields
		/// become null.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonError obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonError();
			obj.type = (_h[ "type" ] != null) ? (string)_h[ "type" ] : null;
			obj.message = (_h[ "message" ] != null) ? (string)_h[ "message" ] : null;
			obj.code = (_h[ "code" ] != null) ? Int32.Parse( _h[ "code" ].ToString() ) : 0;
			obj.redirect = (_h[ "redirect" ] != null) ? (string)_h[ "redirect" ] : null;
		}

        /// <summary>
        /// Reads only id and status, both as strings.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonOrder obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonOrder();
            obj.id = (_h["id"] != null) ? (string)_h["id"] : null;
            obj.status = (_h["status"] != null) ? (string)_h["status"] : null;
        }

		/// <summary>
		/// rank and score must parse as integers or the call throws. prev_rank goes through
		/// TryParse instead and stays null when absent or not an integer, which keeps a missing
		/// previous rank apart from rank 0.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonSocialRankingItem obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonSocialRankingItem();
			obj.rank = (_h[ "rank" ] != null) ? Int32.Parse( _h[ "rank" ].ToString() ) : 0;
			int p;
			if( _h[ "prev_rank" ] == null ) { obj.prev_rank = null; } else if( Int32.TryParse( _h[ "prev_rank" ].ToString(), out p ) ) { obj.prev_rank = p; } else { obj.prev_rank = null; };
			obj.score = (_h[ "score" ] != null) ? Int32.Parse( _h[ "score" ].ToString() ) : 0;
			obj.user_id = (_h[ "user_id" ] != null) ? (string)_h[ "user_id" ] : null;
		}

		/// <summary>
		/// rankings keeps the source order, and each entry is parsed by the item overload above.
		/// updated is kept as text, not converted to a time value.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonSocialRanking obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonSocialRanking();
			obj.id = (_h[ "id" ] != null) ? (string)_h[ "id" ] : null;
			if( _h[ "rankings" ] == null ) { obj.rankings = null; } else { object[] array = (object[])_h[ "rankings" ]; obj.rankings = new JsonSocialRankingItem[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { Parse( (Hashtable)array[ p ], out obj.rankings[ p ] ); }; };
			obj.updated = (_h[ "updated" ] != null) ? (string)_h[ "updated" ] : null;
			obj.cooltime = (_h[ "cooltime" ] != null) ? Int32.Parse( _h[ "cooltime" ].ToString() ) : 0;
			obj.message = (_h[ "message" ] != null) ? (string)_h[ "message" ] : null;
		}

		/// <summary>
		/// Every counter and score part is an integer that defaults to 0, and rank is the only text
		/// field. Score parts are read as given; nothing here sums them or compares them with
		/// score.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonCombatStat obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonCombatStat();
			obj.damage = (_h[ "damage" ] != null) ? Int32.Parse( _h[ "damage" ].ToString() ) : 0;
			obj.damageTaken = (_h[ "damageTaken" ] != null) ? Int32.Parse( _h[ "damageTaken" ].ToString() ) : 0;
			obj.critical = (_h[ "critical" ] != null) ? Int32.Parse( _h[ "critical" ].ToString() ) : 0;
			obj.tactic = (_h[ "tactic" ] != null) ? Int32.Parse( _h[ "tactic" ].ToString() ) : 0;
			obj.score = (_h[ "score" ] != null) ? Int32.Parse( _h[ "score" ].ToString() ) : 0;
			obj.rank = (_h[ "rank" ] != null) ? (string)_h[ "rank" ] : null;
			obj.auto = (_h[ "auto" ] != null) ? Int32.Parse( _h[ "auto" ].ToString() ) : 0;
			obj.manual = (_h[ "manual" ] != null) ? Int32.Parse( _h[ "manual" ].ToString() ) : 0;
			obj.nondeployCount = (_h[ "nondeployCount" ] != null) ? Int32.Parse( _h[ "nondeployCount" ].ToString() ) : 0;
			obj.score_combat = (_h[ "score_combat" ] != null) ? Int32.Parse( _h[ "score_combat" ].ToString() ) : 0;
			obj.score_survival = (_h[ "score_survival" ] != null) ? Int32.Parse( _h[ "score_survival" ].ToString() ) : 0;
			obj.score_turn = (_h[ "score_turn" ] != null) ? Int32.Parse( _h[ "score_turn" ].ToString() ) : 0;
			obj.score_extra = (_h[ "score_extra" ] != null) ? Int32.Parse( _h[ "score_extra" ].ToString() ) : 0;
			obj.score_non_deploy = (_h[ "score_non_deploy" ] != null) ? Int32.Parse( _h[ "score_non_deploy" ].ToString() ) : 0;
			obj.score_multi_kill = (_h[ "score_multi_kill" ] != null) ? Int32.Parse( _h[ "score_multi_kill" ].ToString() ) : 0;
		}

		/// <summary>
		/// Missing coordinates become 0, so an absent x or y reads as the coordinate 0 rather than
		/// as no position.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonPosition obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonPosition();
			obj.x = (_h[ "x" ] != null) ? Int32.Parse( _h[ "x" ].ToString() ) : 0;
			obj.y = (_h[ "y" ] != null) ? Int32.Parse( _h[ "y" ].ToString() ) : 0;
		}

		/// <summary>
		/// Enemy units, obstacles and aides are three separate lists, each null when absent and
		/// empty when the array is empty. The three taken amounts default to 0.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonInvasion obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonInvasion();
			obj.id = (_h[ "id" ] != null) ? (string)_h[ "id" ] : null;
			obj.kind = (_h[ "kind" ] != null) ? (string)_h[ "kind" ] : null;
			obj.nickname = (_h[ "nickname" ] != null) ? (string)_h[ "nickname" ] : null;
			obj.level = (_h[ "level" ] != null) ? Int32.Parse( _h[ "level" ].ToString() ) : 0;
			obj.nationality = (_h[ "nationality" ] != null) ? (string)_h[ "nationality" ] : null;
			obj.message = (_h[ "message" ] != null) ? (string)_h[ "message" ] : null;
			obj.is_neighbor = (_h[ "is_neighbor" ] != null) ? Boolean.Parse( _h[ "is_neighbor" ].ToString() ) : false;
			obj.status = (_h[ "status" ] != null) ? (string)_h[ "status" ] : null;
			if( _h[ "enemy_units" ] == null ) { obj.enemy_units = null; } else { object[] array = (object[])_h[ "enemy_units" ]; obj.enemy_units = new JsonCombatUnit[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { Parse( (Hashtable)array[ p ], out obj.enemy_units[ p ] ); }; };
			if( _h[ "obstacles" ] == null ) { obj.obstacles = null; } else { object[] array = (object[])_h[ "obstacles" ]; obj.obstacles = new JsonCombatObstacle[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { Parse( (Hashtable)array[ p ], out obj.obstacles[ p ] ); }; };
			if( _h[ "enemy_aides" ] == null ) { obj.enemy_aides = null; } else { object[] array = (object[])_h[ "enemy_aides" ]; obj.enemy_aides = new JsonAide[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { Parse( (Hashtable)array[ p ], out obj.enemy_aides[ p ] ); }; };
			obj.coin_taken = (_h[ "coin_taken" ] != null) ? Int32.Parse( _h[ "coin_taken" ].ToString() ) : 0;
			obj.supply_taken = (_h[ "supply_taken" ] != null) ? Int32.Parse( _h[ "supply_taken" ].ToString() ) : 0;
			obj.fuel_taken = (_h[ "fuel_taken" ] != null) ? Int32.Parse( _h[ "fuel_taken" ].ToString() ) : 0;
		}

		/// <summary>
		/// Reads a tactic id as text and its turn as an integer; the tactics list of the combat
		/// status is filled through this overload.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonTactic obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonTactic();
			obj.id = (_h[ "id" ] != null) ? (string)_h[ "id" ] : null;
			obj.turn = (_h[ "turn" ] != null) ? Int32.Parse( _h[ "turn" ].ToString() ) : 0;
		}

		/// <summary>
		/// cooltime is nullable here and read with TryParse, unlike the plain integer cooltime of
		/// the combat and ranking records. A missing or non-numeric value gives null instead of 0.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonInvitation obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonInvitation();
			obj.user_id = (_h[ "user_id" ] != null) ? (string)_h[ "user_id" ] : null;
			int p;
			if( _h[ "cooltime" ] == null ) { obj.cooltime = null; } else if( Int32.TryParse( _h[ "cooltime" ].ToString(), out p ) ) { obj.cooltime = p; } else { obj.cooltime = null; };
		}

		/// <summary>
		/// A defense unit's id is an integer, while a defense obstacle's id below is a string. Both
		/// read x and y with 0 as the default.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonDefenseUnit obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonDefenseUnit();
			obj.id = (_h[ "id" ] != null) ? Int32.Parse( _h[ "id" ].ToString() ) : 0;
			obj.x = (_h[ "x" ] != null) ? Int32.Parse( _h[ "x" ].ToString() ) : 0;
			obj.y = (_h[ "y" ] != null) ? Int32.Parse( _h[ "y" ].ToString() ) : 0;
		}

		/// <summary>
		/// Same layout as the defense unit, except that id is copied as a string cast, so a numeric
		/// id in the source throws InvalidCastException.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonDefenseObstacle obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonDefenseObstacle();
			obj.id = (_h[ "id" ] != null) ? (string)_h[ "id" ] : null;
			obj.x = (_h[ "x" ] != null) ? Int32.Parse( _h[ "x" ].ToString() ) : 0;
			obj.y = (_h[ "y" ] != null) ? Int32.Parse( _h[ "y" ].ToString() ) : 0;
		}

		/// <summary>
		/// units and obstacles use the two defense overloads above. config is a string array copied
		/// element by element with casts, so its order and nulls are kept.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonDefenseField obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonDefenseField();
			obj.id = (_h[ "id" ] != null) ? Int32.Parse( _h[ "id" ].ToString() ) : 0;
			if( _h[ "units" ] == null ) { obj.units = null; } else { object[] array = (object[])_h[ "units" ]; obj.units = new JsonDefenseUnit[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { Parse( (Hashtable)array[ p ], out obj.units[ p ] ); }; };
			if( _h[ "obstacles" ] == null ) { obj.obstacles = null; } else { object[] array = (object[])_h[ "obstacles" ]; obj.obstacles = new JsonDefenseObstacle[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { Parse( (Hashtable)array[ p ], out obj.obstacles[ p ] ); }; };
			if( _h[ "config" ] == null ) { obj.config = null; } else { object[] array = (object[])_h[ "config" ]; obj.config = new string[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { obj.config[ p ] = (string)array[ p ]; }; };
			obj.message = (_h[ "message" ] != null) ? (string)_h[ "message" ] : null;
		}

		/// <summary>
		/// Reads the same units and obstacles lists as the defense field, but id is a string and
		/// there is no config or message.
		/// </summary>
		public static void Parse( Hashtable _h, out JsonLadderField obj )
		{
			if( _h == null )
			{
				obj = null;
				return;
			}

			obj = new JsonLadderField();
			obj.id = (_h[ "id" ] != null) ? (string)_h[ "id" ] : null;
			if( _h[ "units" ] == null ) { obj.units = null; } else { object[] array = (object[])_h[ "units" ]; obj.units = new JsonDefenseUnit[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { Parse( (Hashtable)array[ p ], out obj.units[ p ] ); }; };
			if( _h[ "obstacles" ] == null ) { obj.obstacles = null; } else { object[] array = (object[])_h[ "obstacles" ]; obj.obstacles = new JsonDefenseObstacle[ array.Length ]; for( int p = 0; p < array.Length; p++ ) { Parse( (Hashtable)array[ p ], out obj.obstacles[ p ] ); }; };
		}

        /// <summary>
        /// Reads one turn of combat history: the acting unit, the units hit, the obstacles
        /// affected, the turn order and any events. Each child is parsed only when its key is
        /// present.
        /// </summary>
        public static void Parse(Hashtable _h, out JsonCombatHistory obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonCombatHistory();
            obj.turn = (_h["turn"] != null) ? Int32.Parse(_h["turn"].ToString()) : 0;
            obj.tactic = (_h["tactic"] != null) ? (string)_h["tactic"] : null;
            obj.mine = (_h["mine"] != null) ? (string)_h["mine"] : null;
            // attackerFury uses Boolean.Parse on the text form, so only values printing as true or
            // false in any case are accepted.
            obj.attackerFury = (_h["attackerFury"] != null) ? Boolean.Parse(_h["attackerFury"].ToString()) : false;
            // target_pos and hit_pos are read independently, so a record can hold one position
            // while the other stays null.
            if (_h["target_pos"] == null) { obj.target_pos = null; } else { Parse((Hashtable)_h["target_pos"], out obj.target_pos); };
            if (_h["hit_pos"] == null) { obj.hit_pos = null; } else { Parse((Hashtable)_h["hit_pos"], out obj.hit_pos); };
            if (_h["attacker"] == null) { obj.attacker = null; } else { Parse((Hashtable)_h["attacker"], out obj.attacker); };
            if (_h["defenders"] == null) { obj.defenders = null; } else { object[] array = (object[])_h["defenders"]; obj.defenders = new JsonCombatUnit[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.defenders[p]); }; };
            if (_h["obstacles"] == null) { obj.obstacles = null; } else { object[] array = (object[])_h["obstacles"]; obj.obstacles = new JsonCombatObstacle[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.obstacles[p]); }; };
            if (_h["battle_order"] == null) { obj.battle_order = null; } else { object[] array = (object[])_h["battle_order"]; obj.battle_order = new string[array.Length]; for (int p = 0; p < array.Length; p++) { obj.battle_order[p] = (string)array[p]; }; };
            // Each event is read with the JsonEvent overload, so its data stays in raw decoded
            // form inside the history record.
            if (_h["events"] == null) { obj.events = null; } else { object[] array = (object[])_h["events"]; obj.events = new JsonEvent[array.Length]; for (int p = 0; p < array.Length; p++) { Parse((Hashtable)array[p], out obj.events[p]); }; };
        }
	}
}
