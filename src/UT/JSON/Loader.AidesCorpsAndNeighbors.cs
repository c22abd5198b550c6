/*
 * Turns JSON that has already been decoded into Hashtable objects, with arrays arriving as
 * object[], into typed response and data objects. There is one static Parse overload per target
 * type, and the compiler picks it from the static type of the out argument. Each overload sets its
 * result to null for a null table. Scalar keys are copied with a default of null, 0 or false when
 * the key is missing, and each array is rebuilt element by element. Nested objects and array
 * elements go to the overload for their own type, so a large response such as the neighbor
 * response is decoded by recursing through the force, unit, event and aide overloads. The
 * overloads keep no shared state and can be called in any order.
 */
namespace UT.JSON
{
    public partial class Loader
    {
        /// <summary>
        /// Fills a JsonTotalWar from a table of its fields. A null table yields null rather than an
        /// empty object, so callers must check the result. Every number goes through ToString and
        /// int.Parse, so a boxed double 120 prints as "120" and parses to 120. A value like 12.5
        /// makes int.Parse throw FormatException, and anything above int.MaxValue throws
        /// OverflowException.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonTotalWar obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            // obj is assigned before any field is read, and since it is an out parameter the
            // caller's variable already refers to this object. If a later parse throws, a caller
            // that catches the exception holds a partly filled object.
            obj = new JsonTotalWar();
            // The Hashtable indexer returns null for a missing key, so an absent key and a key
            // holding null both leave the string null. A non-string value such as a number makes
            // the cast throw InvalidCastException rather than converting.
            obj.last_wave = _h["last_wave"] != null ? (string)_h["last_wave"] : null;
            // A missing counter defaults to 0, so a zero here cannot be told apart from an absent
            // key. A string "42" and a boxed 42 both end up as 42.
            obj.remain_supply = _h["remain_supply"] != null ? int.Parse(_h["remain_supply"].ToString()) : 0;
            obj.remain_fuel = _h["remain_fuel"] != null ? int.Parse(_h["remain_fuel"].ToString()) : 0;
            obj.total_turn = _h["total_turn"] != null ? int.Parse(_h["total_turn"].ToString()) : 0;
            obj.score_combat = _h["score_combat"] != null ? int.Parse(_h["score_combat"].ToString()) : 0;
            obj.score_survival = _h["score_survival"] != null ? int.Parse(_h["score_survival"].ToString()) : 0;
            obj.score_turn = _h["score_turn"] != null ? int.Parse(_h["score_turn"].ToString()) : 0;
            obj.score_extra = _h["score_extra"] != null ? int.Parse(_h["score_extra"].ToString()) : 0;
            obj.score_non_deploy = _h["score_non_deploy"] != null ? int.Parse(_h["score_non_deploy"].ToString()) : 0;
        }
        /// <summary>
        /// Fills a JsonAide. medals and next_medals are separate string arrays, each null when its
        /// key is absent and empty when the JSON array is empty.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonAide obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonAide();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.level = _h["level"] != null ? int.Parse(_h["level"].ToString()) : 0;
            // The null check is on the key's value, not on a length, so an empty JSON array yields
            // a zero-length array and stays distinguishable from a missing key.
            if (_h["medals"] == null)
                obj.medals = null;
            else
            {
                // The decoder must deliver arrays as object[]; a list type such as ArrayList would
                // make this cast throw InvalidCastException. The copy keeps the source length and
                // order, so three entries give medals[0] to medals[2].
                object[] _tmp = (object[])_h["medals"];
                obj.medals = new string[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    // A null entry passes through the string cast unchanged, so ["a", null] keeps
                    // its null slot rather than being compacted.
                    obj.medals[i] = (string)_tmp[i];
                }
            }
            if (_h["next_medals"] == null)
                obj.next_medals = null;
            else
            {
                object[] _tmp = (object[])_h["next_medals"];
                obj.next_medals = new string[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    obj.next_medals[i] = (string)_tmp[i];
                }
            }
        }
        /// <summary>
        /// Flat copy of a JsonAideType: seven string keys and three integer keys, with no nested
        /// objects or arrays.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonAideType obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonAideType();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.nationality = _h["nationality"] != null ? (string)_h["nationality"] : null;
            obj.sprite = _h["sprite"] != null ? (string)_h["sprite"] : null;
            obj.name_default = _h["name_default"] != null ? (string)_h["name_default"] : null;
            obj.description_default = _h["description_default"] != null ? (string)_h["description_default"] : null;
            obj.deploy_leadership = _h["deploy_leadership"] != null ? int.Parse(_h["deploy_leadership"].ToString()) : 0;
            // exp_bonus is read as a string rather than parsed as a number, so its text is kept
            // exactly as sent, and a numeric JSON value here would fail the cast.
            obj.exp_bonus = _h["exp_bonus"] != null ? (string)_h["exp_bonus"] : null;
            obj.coin = _h["coin"] != null ? int.Parse(_h["coin"].ToString()) : 0;
            obj.cash = _h["cash"] != null ? int.Parse(_h["cash"].ToString()) : 0;
            obj.category = _h["category"] != null ? (string)_h["category"] : null;
        }
        /// <summary>
        /// Fills a JsonLadderForce, including three nested arrays. Each element goes to the
        /// overload the compiler selects from the element type of the out argument: JsonCombatUnit,
        /// JsonCombatObstacle or JsonAide.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonLadderForce obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonLadderForce();
            obj.user_id = _h["user_id"] != null ? (string)_h["user_id"] : null;
            obj.nationality = _h["nationality"] != null ? (string)_h["nationality"] : null;
            obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
            obj.level = _h["level"] != null ? int.Parse(_h["level"].ToString()) : 0;
            obj.rank = _h["rank"] != null ? (string)_h["rank"] : null;
            if (_h["units"] == null)
                obj.units = null;
            else
            {
                object[] _tmp = (object[])_h["units"];
                // The array is allocated at full length first and each slot is then filled in
                // place. Passing obj.units[i] as the out argument writes the parsed element
                // straight into that slot.
                obj.units = new JsonCombatUnit[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    // The cast assumes every element is an object table. A null element passes the
                    // cast and goes to the element overload as a null table, while a string or
                    // number element throws InvalidCastException.
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.units[i]);
                }
            }
            if (_h["obstacles"] == null)
                obj.obstacles = null;
            else
            {
                object[] _tmp = (object[])_h["obstacles"];
                obj.obstacles = new JsonCombatObstacle[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.obstacles[i]);
                }
            }
            if (_h["aides"] == null)
                obj.aides = null;
            else
            {
                object[] _tmp = (object[])_h["aides"];
                obj.aides = new JsonAide[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    // Aides reuse the JsonAide overload, so ladder forces and neighbor responses
                    // get the same medal and next-medal handling.
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.aides[i]);
                }
            }
            // win and serial_win default to 0 when missing, and id is read last; the order of
            // reads matters only for how far a failing parse gets.
            obj.win = _h["win"] != null ? int.Parse(_h["win"].ToString()) : 0;
            obj.serial_win = _h["serial_win"] != null ? int.Parse(_h["serial_win"].ToString()) : 0;
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
        }
        /// <summary>
        /// Fills a JsonCorpsField with JsonDefenseUnit and JsonDefenseObstacle arrays.
        /// JsonLadderForce reads the same "units" and "obstacles" keys into combat types, so the
        /// element type depends on which overload is reached.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCorpsField obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonCorpsField();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            if (_h["units"] == null)
                obj.units = null;
            else
            {
                object[] _tmp = (object[])_h["units"];
                obj.units = new JsonDefenseUnit[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.units[i]);
                }
            }
            if (_h["obstacles"] == null)
                obj.obstacles = null;
            else
            {
                object[] _tmp = (object[])_h["obstacles"];
                obj.obstacles = new JsonDefenseObstacle[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.obstacles[i]);
                }
            }
        }
        /// <summary>
        /// Fills a JsonCorpsForce. members and defense_list are plain string arrays, while forces
        /// holds full ladder forces, so one corps force brings in the units, obstacles and aides of
        /// every entry.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCorpsForce obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonCorpsForce();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.name = _h["name"] != null ? (string)_h["name"] : null;
            obj.nationality = _h["nationality"] != null ? (string)_h["nationality"] : null;
            if (_h["members"] == null)
                obj.members = null;
            else
            {
                object[] _tmp = (object[])_h["members"];
                obj.members = new string[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    obj.members[i] = (string)_tmp[i];
                }
            }
            if (_h["defense_list"] == null)
                obj.defense_list = null;
            else
            {
                object[] _tmp = (object[])_h["defense_list"];
                obj.defense_list = new string[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    obj.defense_list[i] = (string)_tmp[i];
                }
            }
            if (_h["forces"] == null)
                obj.forces = null;
            else
            {
                object[] _tmp = (object[])_h["forces"];
                obj.forces = new JsonLadderForce[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    // Each force goes through the JsonLadderForce overload, which in turn recurses
                    // into its own unit, obstacle and aide arrays.
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.forces[i]);
                }
            }
            // tactic_order is an integer defaulting to 0 and tactic_id a string defaulting to
            // null; neither depends on the arrays parsed above.
            obj.tactic_order = _h["tactic_order"] != null ? int.Parse(_h["tactic_order"].ToString()) : 0;
            obj.tactic_id = _h["tactic_id"] != null ? (string)_h["tactic_id"] : null;
        }
        /// <summary>
        /// Fills a JsonCorpsMember. bool.Parse works on the value's text, so a boxed true prints as
        /// "True" and parses, and the strings "true" or "false" parse regardless of case. A number
        /// such as 1 throws FormatException.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCorpsMember obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonCorpsMember();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
            obj.user_id = _h["user_id"] != null ? (string)_h["user_id"] : null;
            // A missing is_npc reads as false, the same as an explicit false.
            obj.is_npc = _h["is_npc"] != null ? bool.Parse(_h["is_npc"].ToString()) : false;
            obj.level = _h["level"] != null ? int.Parse(_h["level"].ToString()) : 0;
        }
        /// <summary>
        /// Fills a JsonCorps. Its members array holds JsonCorpsMember objects, whereas
        /// JsonCorpsForce reads "members" as strings, so the same key must carry tables here and
        /// strings there.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCorps obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonCorps();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.name = _h["name"] != null ? (string)_h["name"] : null;
            obj.nationality = _h["nationality"] != null ? (string)_h["nationality"] : null;
            obj.commander = _h["commander"] != null ? (string)_h["commander"] : null;
            obj.description = _h["description"] != null ? (string)_h["description"] : null;
            if (_h["defense_list"] == null)
                obj.defense_list = null;
            else
            {
                object[] _tmp = (object[])_h["defense_list"];
                obj.defense_list = new string[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    obj.defense_list[i] = (string)_tmp[i];
                }
            }
            if (_h["members"] == null)
                obj.members = null;
            else
            {
                object[] _tmp = (object[])_h["members"];
                obj.members = new JsonCorpsMember[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    // Each member table is decoded by the JsonCorpsMember overload; a string
                    // element here would fail the Hashtable cast.
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.members[i]);
                }
            }
            obj.is_npc = _h["is_npc"] != null ? bool.Parse(_h["is_npc"].ToString()) : false;
            obj.tactic_id = _h["tactic_id"] != null ? (string)_h["tactic_id"] : null;
            obj.tactic_order = _h["tactic_order"] != null ? int.Parse(_h["tactic_order"].ToString()) : 0;
            // tactic_cooltime defaults to 0 when absent, which cannot be told apart from a value
            // of zero.
            obj.tactic_cooltime = _h["tactic_cooltime"] != null ? int.Parse(_h["tactic_cooltime"].ToString()) : 0;
        }
        /// <summary>
        /// Fills a JsonCorpsHistory with two single nested objects, attacker and defender, each
        /// decoded by the overload matching its declared type.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCorpsHistory obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonCorpsHistory();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.status = _h["status"] != null ? (string)_h["status"] : null;
            // random_seed goes through int.Parse, so it must fit a signed 32-bit int; 3000000000
            // throws OverflowException rather than wrapping.
            obj.random_seed = _h["random_seed"] != null ? int.Parse(_h["random_seed"].ToString()) : 0;
            if (_h["attacker"] == null)
                obj.attacker = null;
            else
            {
                // Passing obj.attacker as an out argument compiles only because attacker is a
                // field. As a property it would need a local variable and a separate assignment.
                Parse((System.Collections.Hashtable)_h["attacker"], out obj.attacker);
            }
            if (_h["defender"] == null)
                obj.defender = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["defender"], out obj.defender);
            }
            // created is parsed as a 32-bit int like the other counts, so it is capped at
            // 2147483647, and a larger value throws OverflowException.
            obj.created = _h["created"] != null ? int.Parse(_h["created"].ToString()) : 0;
            obj.version = _h["version"] != null ? (string)_h["version"] : null;
            // max_turn defaults to 0 when missing, and version stays a string with no parsing.
            obj.max_turn = _h["max_turn"] != null ? int.Parse(_h["max_turn"].ToString()) : 0;
        }
        /// <summary>
        /// Flat copy of a JsonCorpsRanking. score and ranking are integers defaulting to 0, and the
        /// other four keys are strings defaulting to null.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCorpsRanking obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonCorpsRanking();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.name = _h["name"] != null ? (string)_h["name"] : null;
            obj.nationality = _h["nationality"] != null ? (string)_h["nationality"] : null;
            obj.commander_nickname = _h["commander_nickname"] != null ? (string)_h["commander_nickname"] : null;
            obj.score = _h["score"] != null ? int.Parse(_h["score"].ToString()) : 0;
            obj.ranking = _h["ranking"] != null ? int.Parse(_h["ranking"].ToString()) : 0;
        }
        /// <summary>
        /// Flat copy of a JsonChatObj with three string keys; msg is stored exactly as received,
        /// with no trimming or length check.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonChatObj obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonChatObj();
            obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
            obj.msg = _h["msg"] != null ? (string)_h["msg"] : null;
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
        }
        /// <summary>
        /// Fills a JsonSWSeason. season is a nested object decoded by the overload for its declared
        /// type, and hp, damage, unit_hp and hide_hp are 32-bit integers defaulting to 0.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonSWSeason obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonSWSeason();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            if (_h["season"] == null)
                obj.season = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["season"], out obj.season);
            }
            obj.hp = _h["hp"] != null ? int.Parse(_h["hp"].ToString()) : 0;
            obj.damage = _h["damage"] != null ? int.Parse(_h["damage"].ToString()) : 0;
            obj.unit_hp = _h["unit_hp"] != null ? int.Parse(_h["unit_hp"].ToString()) : 0;
            obj.hide_hp = _h["hide_hp"] != null ? int.Parse(_h["hide_hp"].ToString()) : 0;
        }
        /// <summary>
        /// Flat copy of a JsonSeason; active defaults to false when missing, so an absent flag
        /// reads the same as false.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonSeason obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonSeason();
            obj.current_season = _h["current_season"] != null ? (string)_h["current_season"] : null;
            obj.active = _h["active"] != null ? bool.Parse(_h["active"].ToString()) : false;
        }
        /// <summary>
        /// Flat copy of a JsonEventInGameNotice with two string keys, id and notice.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonEventInGameNotice obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonEventInGameNotice();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.notice = _h["notice"] != null ? (string)_h["notice"] : null;
        }
        public static void Parse(System.Collections.Hashtable _h, out JsonPlay168Charge obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonPlay168Charge();
            // When the key is missing, the empty branch assigns nothing, so amounts keeps whatever
            // value the newly constructed object starts with. Most other overloads set a missing
            // array to null explicitly.
            if (_h["amounts"] == null)
            {
            }
            else
            {
                object[] _tmp = (object[])_h["amounts"];
                obj.amounts = new string[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    obj.amounts[i] = (string)_tmp[i];
                }
            }
        }
        /// <summary>
        /// Flat copy of a JsonSales. start_time and end_time stay strings with no date parsing,
        /// options is kept as raw text, and disabled defaults to false.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonSales obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new JsonSales();
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.start_time = _h["start_time"] != null ? (string)_h["start_time"] : null;
            obj.end_time = _h["end_time"] != null ? (string)_h["end_time"] : null;
            obj.options = _h["options"] != null ? (string)_h["options"] : null;
            obj.disabled = _h["disabled"] != null ? bool.Parse(_h["disabled"].ToString()) : false;
        }
        /// <summary>
        /// Flat copy of a GetVersion.VersionInfo with two string keys, kind and version.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out GetVersion.VersionInfo obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new GetVersion.VersionInfo();
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.version = _h["version"] != null ? (string)_h["version"] : null;
        }
        /// <summary>
        /// Builds a GetVersion.Response whose data array holds one VersionInfo per element, each
        /// decoded by the overload directly above.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out GetVersion.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new GetVersion.Response();
            if (_h["data"] == null)
                obj.data = null;
            else
            {
                object[] _tmp = (object[])_h["data"];
                obj.data = new GetVersion.VersionInfo[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.data[i]);
                }
            }
        }
        /// <summary>
        /// Fills a BuyProduct.Response from a single nested force object and an events array. Each
        /// is checked on its own, so either may be null in the result.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out BuyProduct.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new BuyProduct.Response();
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                // Each event table becomes one JsonEvent at the same index; an empty JSON array
                // gives a zero-length array, not null.
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
        /// <summary>
        /// Fills an InAppPurchase.Response from up to five keys: force and account as single
        /// objects, and orders, events and apprequests as arrays. Each key is handled
        /// independently, so any subset may be present.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out InAppPurchase.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new InAppPurchase.Response();
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
            if (_h["orders"] == null)
                obj.orders = null;
            else
            {
                object[] _tmp = (object[])_h["orders"];
                obj.orders = new JsonOrder[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.orders[i]);
                }
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
            if (_h["account"] == null)
                obj.account = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["account"], out obj.account);
            }
            if (_h["apprequests"] == null)
                obj.apprequests = null;
            else
            {
                object[] _tmp = (object[])_h["apprequests"];
                obj.apprequests = new JsonAppRequest[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.apprequests[i]);
                }
            }
        }
        /// <summary>
        /// Fills an Expand.Response from force, reward and events. The dismiss response below reads
        /// the same three keys, and the promote and demote responses add a unit.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out Expand.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new Expand.Response();
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
            if (_h["reward"] == null)
                obj.reward = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["reward"], out obj.reward);
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
        /// <summary>
        /// Fills a GetFriends.Response. Friends are decoded as JsonNeighbor objects, the same
        /// element type used by the neighbors, find and add responses.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out GetFriends.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new GetFriends.Response();
            if (_h["friends"] == null)
                obj.friends = null;
            else
            {
                object[] _tmp = (object[])_h["friends"];
                obj.friends = new JsonNeighbor[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.friends[i]);
                }
            }
        }
        /// <summary>
        /// Fills a GetNeighbor.Response from three single objects (my_force, my_neighbor and force)
        /// and seven arrays. Each key is checked on its own, so a missing one leaves only that
        /// member null.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out GetNeighbor.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new GetNeighbor.Response();
            if (_h["my_force"] == null)
                obj.my_force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["my_force"], out obj.my_force);
            }
            if (_h["my_neighbor"] == null)
                obj.my_neighbor = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["my_neighbor"], out obj.my_neighbor);
            }
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
            if (_h["buildings"] == null)
                obj.buildings = null;
            else
            {
                object[] _tmp = (object[])_h["buildings"];
                obj.buildings = new JsonBuilding[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.buildings[i]);
                }
            }
            if (_h["units"] == null)
                obj.units = null;
            else
            {
                object[] _tmp = (object[])_h["units"];
                // These units are JsonUnit elements, a different type from the JsonCombatUnit and
                // JsonDefenseUnit arrays read under the same "units" key in other overloads.
                obj.units = new JsonUnit[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.units[i]);
                }
            }
            if (_h["supports"] == null)
                obj.supports = null;
            else
            {
                object[] _tmp = (object[])_h["supports"];
                obj.supports = new JsonNeighborSupport[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.supports[i]);
                }
            }
            if (_h["invasions"] == null)
                obj.invasions = null;
            else
            {
                object[] _tmp = (object[])_h["invasions"];
                obj.invasions = new JsonInvasion[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.invasions[i]);
                }
            }
            if (_h["defense_fields"] == null)
                obj.defense_fields = null;
            else
            {
                object[] _tmp = (object[])_h["defense_fields"];
                obj.defense_fields = new JsonDefenseField[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.defense_fields[i]);
                }
            }
            if (_h["aides"] == null)
                obj.aides = null;
            else
            {
                object[] _tmp = (object[])_h["aides"];
                // Aides go through the JsonAide overload, so each one has its medals and
                // next_medals arrays rebuilt as well.
                obj.aides = new JsonAide[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.aides[i]);
                }
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
        /// <summary>
        /// Fills a GetNeighbors.Response from a neighbors array of JsonNeighbor and an events
        /// array, each null when its key is missing.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out GetNeighbors.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new GetNeighbors.Response();
            if (_h["neighbors"] == null)
                obj.neighbors = null;
            else
            {
                object[] _tmp = (object[])_h["neighbors"];
                obj.neighbors = new JsonNeighbor[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.neighbors[i]);
                }
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
        /// <summary>
        /// Fills a BorrowUnits.Response from a JsonUnit array and an events array; nothing else in
        /// the table is read.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out BorrowUnits.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new BorrowUnits.Response();
            if (_h["units"] == null)
                obj.units = null;
            else
            {
                object[] _tmp = (object[])_h["units"];
                obj.units = new JsonUnit[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.units[i]);
                }
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
        /// <summary>
        /// Fills a FindNeighbor.Response. Its "data" key holds JsonNeighbor elements, while
        /// GetVersion.Response reads the same key as VersionInfo elements.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out FindNeighbor.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new FindNeighbor.Response();
            if (_h["data"] == null)
                obj.data = null;
            else
            {
                object[] _tmp = (object[])_h["data"];
                obj.data = new JsonNeighbor[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.data[i]);
                }
            }
        }
        /// <summary>
        /// Fills an AddNeighbor.Response from the neighbors array only; an events key in the table
        /// is not read.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out AddNeighbor.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new AddNeighbor.Response();
            if (_h["neighbors"] == null)
                obj.neighbors = null;
            else
            {
                object[] _tmp = (object[])_h["neighbors"];
                obj.neighbors = new JsonNeighbor[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.neighbors[i]);
                }
            }
        }
        /// <summary>
        /// Fills a RemoveNeighbor.Response from force alone; every other key in the table is
        /// ignored.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out RemoveNeighbor.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new RemoveNeighbor.Response();
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
        }
        /// <summary>
        /// Fills a DismissUnit.Response from force, reward and events, the same three keys read for
        /// Expand.Response.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out DismissUnit.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new DismissUnit.Response();
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
            if (_h["reward"] == null)
                obj.reward = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["reward"], out obj.reward);
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
        /// <summary>
        /// Fills a GetUnitAbility.Response from force, unit and events; unlike the promote and
        /// demote responses, no reward is read.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out GetUnitAbility.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new GetUnitAbility.Response();
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
            if (_h["unit"] == null)
                obj.unit = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["unit"], out obj.unit);
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
        /// <summary>
        /// Fills a PromoteUnit.Response from force, unit, reward and events, the same four keys the
        /// DemoteUnit overload reads.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out PromoteUnit.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new PromoteUnit.Response();
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
            if (_h["unit"] == null)
                obj.unit = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["unit"], out obj.unit);
            }
            if (_h["reward"] == null)
                obj.reward = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["reward"], out obj.reward);
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
        /// <summary>
        /// Fills a DemoteUnit.Response from force, unit, reward and events, each independent, so a
        /// missing reward leaves only reward null.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out DemoteUnit.Response obj)
        {
            if (_h == null)
            {
                obj = null;
                return;
            }
            obj = new DemoteUnit.Response();
            if (_h["force"] == null)
                obj.force = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["force"], out obj.force);
            }
            if (_h["unit"] == null)
                obj.unit = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["unit"], out obj.unit);
            }
            if (_h["reward"] == null)
                obj.reward = null;
            else
            {
                Parse((System.Collections.Hashtable)_h["reward"], out obj.reward);
            }
            if (_h["events"] == null)
                obj.events = null;
            else
            {
                object[] _tmp = (object[])_h["events"];
                obj.events = new JsonEvent[_tmp.Length];
                for (int i = 0; i < _tmp.Length; i++)
                {
                    Parse((System.Collections.Hashtable)_tmp[i], out obj.events[i]);
                }
            }
        }
    }
}
