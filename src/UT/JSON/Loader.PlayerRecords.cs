/*
 * Converts a decoded JSON tree, with objects as Hashtable and arrays as object[], into typed
 * player-state records rooted at JsonMe. Each Parse overload hands its record back through an out
 * parameter and reads only the keys it names, ignoring any others. Nested objects and arrays are
 * filled by calling the overload whose out type matches the field, so overload resolution drives
 * the descent through the tree. A null table gives a null record, and a missing or null key gives
 * null, 0 or false. A present value of the wrong shape throws and ends the whole parse.
 */
namespace UT.JSON {
    public partial class Loader {
        /// <summary>
        /// Builds a JsonAchievement; JsonMe reads its missions array through this overload. Scalars
        /// are read first, then the conditions array, whose elements go to the overload with a
        /// JsonAchievementCondition out type.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonAchievement obj) {
            // A null table yields a null record, not an empty one. This is what lets a null
            // element inside a parsed array become a null slot instead of throwing.
            if(_h == null) { obj = null; return;}
            obj = new JsonAchievement();
            // The Hashtable indexer returns null for a missing key, so an absent key and a JSON
            // null both give null here. A present value that is not a string makes the cast throw
            // InvalidCastException; numbers are not turned into text.
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            // Booleans go through ToString and bool.Parse. A boxed true becomes "True" and parses
            // back, and the string "true" also works because bool.Parse ignores case. A numeric 1
            // becomes "1", which bool.Parse rejects with FormatException. An absent flag reads as
            // false, the same as an explicit false.
            obj.is_completed = _h["is_completed"] != null ? bool.Parse(_h["is_completed"].ToString()) : false;
            obj.is_checked = _h["is_checked"] != null ? bool.Parse(_h["is_checked"].ToString()) : false;
            obj.is_rewarded = _h["is_rewarded"] != null ? bool.Parse(_h["is_rewarded"].ToString()) : false;
            // Counter and element buffer for the conditions array; they are only used when the key
            // holds an array.
            System.Int32 __cntconditions;
            object[] __ctmpconditions;
            // A missing key leaves conditions null, while an empty JSON array gives a zero-length
            // array. Callers that loop over conditions must therefore check for null.
            if (_h["conditions"] == null) obj.conditions = null;
            else {
                // The cast requires arrays to arrive as object[]. Any other collection type, or a
                // single object under this key, throws InvalidCastException.
                __ctmpconditions = (object[])_h["conditions"];
                // The result is sized to the input length, so slot i always matches JSON element
                // i, and null elements stay null slots.
                obj.conditions = new JsonAchievementCondition[__ctmpconditions.Length];
                // Each element is cast to Hashtable and written straight into its slot through the
                // out argument. With three elements, slots 0, 1 and 2 fill in order. If element 1
                // is a bare number, the cast throws and slot 2 is left null.
                for (__cntconditions = 0; __cntconditions < __ctmpconditions.Length; __cntconditions++) {Parse((System.Collections.Hashtable)__ctmpconditions[__cntconditions], out obj.conditions[__cntconditions]);}
            }
        }
        /// <summary>
        /// Builds a JsonGameEvent, which JsonMe reads from game_events. It uses the achievement
        /// pattern, except that its conditions become JsonGameEventCondition records via the
        /// overload below.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonGameEvent obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonGameEvent();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.title = _h["title"] != null ? (string)_h["title"] : null;
            obj.description = _h["description"] != null ? (string)_h["description"] : null;
            obj.category = _h["category"] != null ? (string)_h["category"] : null;
            // Integers are parsed from the value's text, so 7 and "7" both give 7. A fractional
            // value such as 7.5 throws FormatException, a number beyond the int range throws
            // OverflowException, and an absent key gives 0.
            obj.current = _h["current"] != null ? int.Parse(_h["current"].ToString()) : 0;
            System.Int32 __cntconditions;
            object[] __ctmpconditions;
            // Same null-versus-empty rule as the achievement conditions: a missing key gives null,
            // and [] gives a zero-length array.
            if (_h["conditions"] == null) obj.conditions = null;
            else {
                __ctmpconditions = (object[])_h["conditions"];
                obj.conditions = new JsonGameEventCondition[__ctmpconditions.Length];
                for (__cntconditions = 0; __cntconditions < __ctmpconditions.Length; __cntconditions++) {Parse((System.Collections.Hashtable)__ctmpconditions[__cntconditions], out obj.conditions[__cntconditions]);}
            }
        }
        /// <summary>
        /// Builds one game event condition: an id, a required count, an optional nested reward and
        /// a received flag.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonGameEventCondition obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonGameEventCondition();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            // An absent count reads as 0, so a condition without a count looks the same as one
            // that needs zero.
            obj.count = _h["count"] != null ? int.Parse(_h["count"].ToString()) : 0;
            // The reward is parsed only when present, by the overload matching the reward field's
            // type. A missing key leaves it null rather than an empty reward.
            if (_h["reward"] == null) obj.reward = null;
            else { Parse((System.Collections.Hashtable)_h["reward"], out obj.reward); }
            // Read after the reward, so a reward that throws stops the method before received is
            // set.
            obj.received = _h["received"] != null ? bool.Parse(_h["received"].ToString()) : false;
        }
        /// <summary>
        /// Builds a JsonAppRequest. Unlike the achievement and event records, its id is numeric,
        /// while user_id, name, category and data are taken as strings.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonAppRequest obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonAppRequest();
            // An id sent as a digit string parses the same as a numeric one. A missing id becomes
            // 0, indistinguishable from a sent 0.
            obj.id = _h["id"] != null ? int.Parse(_h["id"].ToString()) : 0;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.user_id = _h["user_id"] != null ? (string)_h["user_id"] : null;
            obj.name = _h["name"] != null ? (string)_h["name"] : null;
            obj.category = _h["category"] != null ? (string)_h["category"] : null;
            // data is kept as raw text and not decoded further. A nested object under this key
            // fails the string cast.
            obj.data = _h["data"] != null ? (string)_h["data"] : null;
        }
        /// <summary>
        /// Builds a JsonOperation from an id and a clear flag; clear defaults to false when absent.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonOperation obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonOperation();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.clear = _h["clear"] != null ? bool.Parse(_h["clear"].ToString()) : false;
        }
        /// <summary>
        /// Builds a JsonCombatGroup: the same id and clear pair as an operation, plus an optional
        /// nested totalwar object parsed by the overload for that field's type.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCombatGroup obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonCombatGroup();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.clear = _h["clear"] != null ? bool.Parse(_h["clear"].ToString()) : false;
            if (_h["totalwar"] == null) obj.totalwar = null;
            else { Parse((System.Collections.Hashtable)_h["totalwar"], out obj.totalwar); }
        }
        /// <summary>
        /// Builds a JsonNeighborSupport with a numeric id and string kind, sender, category, target
        /// and args. args is stored as text without further parsing.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonNeighborSupport obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonNeighborSupport();
            obj.id = _h["id"] != null ? int.Parse(_h["id"].ToString()) : 0;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.sender = _h["sender"] != null ? (string)_h["sender"] : null;
            obj.category = _h["category"] != null ? (string)_h["category"] : null;
            obj.target = _h["target"] != null ? (string)_h["target"] : null;
            obj.args = _h["args"] != null ? (string)_h["args"] : null;
        }
        /// <summary>
        /// Builds the JsonMe root from the top-level table. Four single nested objects are parsed
        /// first, then seventeen arrays, each under its own key with the same null-or-array
        /// handling. Each array's elements go to the overload for that element type. The sections
        /// share no state, so their order only decides which fields are already set when an
        /// exception stops the parse.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonMe obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonMe();
            // Each array section has its own counter and buffer, so one section can be changed
            // without touching the others.
            System.Int32 __cntbuildings;
            object[] __ctmpbuildings;
            System.Int32 __cntunits;
            object[] __ctmpunits;
            System.Int32 __cntitems;
            object[] __ctmpitems;
            System.Int32 __cntneighbors;
            object[] __ctmpneighbors;
            System.Int32 __cntmissions;
            object[] __ctmpmissions;
            System.Int32 __cntgame_events;
            object[] __ctmpgame_events;
            System.Int32 __cntapprequests;
            object[] __ctmpapprequests;
            System.Int32 __cntoperations;
            object[] __ctmpoperations;
            System.Int32 __cntcombat_groups;
            object[] __ctmpcombat_groups;
            System.Int32 __cntcombats;
            object[] __ctmpcombats;
            System.Int32 __cntsupports;
            object[] __ctmpsupports;
            System.Int32 __cntrankings;
            object[] __ctmprankings;
            System.Int32 __cntinvasions;
            object[] __ctmpinvasions;
            System.Int32 __cntdefense_fields;
            object[] __ctmpdefense_fields;
            System.Int32 __cntevents;
            object[] __ctmpevents;
            System.Int32 __cntaides;
            object[] __ctmpaides;
            System.Int32 __cntgoogle_payloads;
            object[] __ctmpgoogle_payloads;
            // account, force, shield and rating each stay null when their key is missing;
            // otherwise the value must be a Hashtable, or the cast throws.
            if (_h["account"] == null) obj.account = null;
            else { Parse((System.Collections.Hashtable)_h["account"], out obj.account); }
            if (_h["force"] == null) obj.force = null;
            else { Parse((System.Collections.Hashtable)_h["force"], out obj.force); }
            if (_h["shield"] == null) obj.shield = null;
            else { Parse((System.Collections.Hashtable)_h["shield"], out obj.shield); }
            if (_h["rating"] == null) obj.rating = null;
            else { Parse((System.Collections.Hashtable)_h["rating"], out obj.rating); }
            // Buildings, units and items follow the shared array pattern: null when missing,
            // zero-length for [], and one slot per element otherwise.
            if (_h["buildings"] == null) obj.buildings = null;
            else {
                __ctmpbuildings = (object[])_h["buildings"];
                obj.buildings = new JsonBuilding[__ctmpbuildings.Length];
                for (__cntbuildings = 0; __cntbuildings < __ctmpbuildings.Length; __cntbuildings++) {Parse((System.Collections.Hashtable)__ctmpbuildings[__cntbuildings], out obj.buildings[__cntbuildings]);}
            }
            if (_h["units"] == null) obj.units = null;
            else {
                __ctmpunits = (object[])_h["units"];
                obj.units = new JsonUnit[__ctmpunits.Length];
                for (__cntunits = 0; __cntunits < __ctmpunits.Length; __cntunits++) {Parse((System.Collections.Hashtable)__ctmpunits[__cntunits], out obj.units[__cntunits]);}
            }
            if (_h["items"] == null) obj.items = null;
            else {
                __ctmpitems = (object[])_h["items"];
                obj.items = new JsonGameItem[__ctmpitems.Length];
                for (__cntitems = 0; __cntitems < __ctmpitems.Length; __cntitems++) {Parse((System.Collections.Hashtable)__ctmpitems[__cntitems], out obj.items[__cntitems]);}
            }
            if (_h["neighbors"] == null) obj.neighbors = null;
            else {
                __ctmpneighbors = (object[])_h["neighbors"];
                obj.neighbors = new JsonNeighbor[__ctmpneighbors.Length];
                for (__cntneighbors = 0; __cntneighbors < __ctmpneighbors.Length; __cntneighbors++) {Parse((System.Collections.Hashtable)__ctmpneighbors[__cntneighbors], out obj.neighbors[__cntneighbors]);}
            }
            // missions is stored as JsonAchievement records, so the achievement overload above
            // parses each element.
            if (_h["missions"] == null) obj.missions = null;
            else {
                __ctmpmissions = (object[])_h["missions"];
                obj.missions = new JsonAchievement[__ctmpmissions.Length];
                for (__cntmissions = 0; __cntmissions < __ctmpmissions.Length; __cntmissions++) {Parse((System.Collections.Hashtable)__ctmpmissions[__cntmissions], out obj.missions[__cntmissions]);}
            }
            // Each game event parses its own conditions, and each condition its reward. This
            // section can therefore descend four levels: root, event, condition and reward.
            if (_h["game_events"] == null) obj.game_events = null;
            else {
                __ctmpgame_events = (object[])_h["game_events"];
                obj.game_events = new JsonGameEvent[__ctmpgame_events.Length];
                for (__cntgame_events = 0; __cntgame_events < __ctmpgame_events.Length; __cntgame_events++) {Parse((System.Collections.Hashtable)__ctmpgame_events[__cntgame_events], out obj.game_events[__cntgame_events]);}
            }
            // apprequests elements go to the JsonAppRequest overload above, each with its numeric
            // id.
            if (_h["apprequests"] == null) obj.apprequests = null;
            else {
                __ctmpapprequests = (object[])_h["apprequests"];
                obj.apprequests = new JsonAppRequest[__ctmpapprequests.Length];
                for (__cntapprequests = 0; __cntapprequests < __ctmpapprequests.Length; __cntapprequests++) {Parse((System.Collections.Hashtable)__ctmpapprequests[__cntapprequests], out obj.apprequests[__cntapprequests]);}
            }
            if (_h["operations"] == null) obj.operations = null;
            else {
                __ctmpoperations = (object[])_h["operations"];
                obj.operations = new JsonOperation[__ctmpoperations.Length];
                for (__cntoperations = 0; __cntoperations < __ctmpoperations.Length; __cntoperations++) {Parse((System.Collections.Hashtable)__ctmpoperations[__cntoperations], out obj.operations[__cntoperations]);}
            }
            // combat_groups uses the JsonCombatGroup overload, which may descend further into
            // totalwar.
            if (_h["combat_groups"] == null) obj.combat_groups = null;
            else {
                __ctmpcombat_groups = (object[])_h["combat_groups"];
                obj.combat_groups = new JsonCombatGroup[__ctmpcombat_groups.Length];
                for (__cntcombat_groups = 0; __cntcombat_groups < __ctmpcombat_groups.Length; __cntcombat_groups++) {Parse((System.Collections.Hashtable)__ctmpcombat_groups[__cntcombat_groups], out obj.combat_groups[__cntcombat_groups]);}
            }
            if (_h["combats"] == null) obj.combats = null;
            else {
                __ctmpcombats = (object[])_h["combats"];
                obj.combats = new JsonCombat[__ctmpcombats.Length];
                for (__cntcombats = 0; __cntcombats < __ctmpcombats.Length; __cntcombats++) {Parse((System.Collections.Hashtable)__ctmpcombats[__cntcombats], out obj.combats[__cntcombats]);}
            }
            // supports are parsed as JsonNeighborSupport records by the overload above, even
            // though the key name differs from the type name.
            if (_h["supports"] == null) obj.supports = null;
            else {
                __ctmpsupports = (object[])_h["supports"];
                obj.supports = new JsonNeighborSupport[__ctmpsupports.Length];
                for (__cntsupports = 0; __cntsupports < __ctmpsupports.Length; __cntsupports++) {Parse((System.Collections.Hashtable)__ctmpsupports[__cntsupports], out obj.supports[__cntsupports]);}
            }
            if (_h["rankings"] == null) obj.rankings = null;
            else {
                __ctmprankings = (object[])_h["rankings"];
                obj.rankings = new JsonSocialRanking[__ctmprankings.Length];
                for (__cntrankings = 0; __cntrankings < __ctmprankings.Length; __cntrankings++) {Parse((System.Collections.Hashtable)__ctmprankings[__cntrankings], out obj.rankings[__cntrankings]);}
            }
            if (_h["invasions"] == null) obj.invasions = null;
            else {
                __ctmpinvasions = (object[])_h["invasions"];
                obj.invasions = new JsonInvasion[__ctmpinvasions.Length];
                for (__cntinvasions = 0; __cntinvasions < __ctmpinvasions.Length; __cntinvasions++) {Parse((System.Collections.Hashtable)__ctmpinvasions[__cntinvasions], out obj.invasions[__cntinvasions]);}
            }
            if (_h["defense_fields"] == null) obj.defense_fields = null;
            else {
                __ctmpdefense_fields = (object[])_h["defense_fields"];
                obj.defense_fields = new JsonDefenseField[__ctmpdefense_fields.Length];
                for (__cntdefense_fields = 0; __cntdefense_fields < __ctmpdefense_fields.Length; __cntdefense_fields++) {Parse((System.Collections.Hashtable)__ctmpdefense_fields[__cntdefense_fields], out obj.defense_fields[__cntdefense_fields]);}
            }
            if (_h["events"] == null) obj.events = null;
            else {
                __ctmpevents = (object[])_h["events"];
                obj.events = new JsonEvent[__ctmpevents.Length];
                for (__cntevents = 0; __cntevents < __ctmpevents.Length; __cntevents++) {Parse((System.Collections.Hashtable)__ctmpevents[__cntevents], out obj.events[__cntevents]);}
            }
            if (_h["aides"] == null) obj.aides = null;
            else {
                __ctmpaides = (object[])_h["aides"];
                obj.aides = new JsonAide[__ctmpaides.Length];
                for (__cntaides = 0; __cntaides < __ctmpaides.Length; __cntaides++) {Parse((System.Collections.Hashtable)__ctmpaides[__cntaides], out obj.aides[__cntaides]);}
            }
            // The last section. The caller already holds obj through the out parameter. If any
            // earlier section throws, the fields after it keep their defaults, which is null for
            // these arrays.
            if (_h["google_payloads"] == null) obj.google_payloads = null;
            else {
                __ctmpgoogle_payloads = (object[])_h["google_payloads"];
                obj.google_payloads = new JsonGooglePayload[__ctmpgoogle_payloads.Length];
                for (__cntgoogle_payloads = 0; __cntgoogle_payloads < __ctmpgoogle_payloads.Length; __cntgoogle_payloads++) {Parse((System.Collections.Hashtable)__ctmpgoogle_payloads[__cntgoogle_payloads], out obj.google_payloads[__cntgoogle_payloads]);}
            }
        }
        /// <summary>
        /// Builds one JsonBuff, reached here through a combat unit's buffs array. Its four numeric
        /// fields default to 0 when absent, and its two strings to null.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonBuff obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonBuff();
            obj.category = _h["category"] != null ? (string)_h["category"] : null;
            obj.duration = _h["duration"] != null ? int.Parse(_h["duration"].ToString()) : 0;
            obj.effect = _h["effect"] != null ? (string)_h["effect"] : null;
            obj.effect_value = _h["effect_value"] != null ? int.Parse(_h["effect_value"].ToString()) : 0;
            obj.active_turn = _h["active_turn"] != null ? int.Parse(_h["active_turn"].ToString()) : 0;
            obj.remain_point = _h["remain_point"] != null ? int.Parse(_h["remain_point"].ToString()) : 0;
        }
        /// <summary>
        /// Builds a JsonCombatUnit, the largest flat record here. It mixes int.Parse for stats and
        /// coordinates, float.Parse for combat_speed and _delay, and direct string casts. It also
        /// copies string arrays element by element and parses one nested array of JsonBuff records.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCombatUnit obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonCombatUnit();
            // The unit id is numeric, parsed from text like the other integers, and defaults to 0.
            obj.id = _h["id"] != null ? int.Parse(_h["id"].ToString()) : 0;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.stance = _h["stance"] != null ? (string)_h["stance"] : null;
            System.Int32 __cntbuffs;
            object[] __ctmpbuffs;
            System.Int32 __cntextraAbility;
            object[] __ctmpextraAbility;
            System.Int32 __cntextraVisual;
            object[] __ctmpextraVisual;
            System.Int32 __cntabilities;
            object[] __ctmpabilities;
            System.Int32 __cntmedals;
            object[] __ctmpmedals;
            // Buffs are parsed before coordinates and stats. A malformed buff therefore stops the
            // method with x, y and every stat still 0.
            if (_h["buffs"] == null) obj.buffs = null;
            else {
                __ctmpbuffs = (object[])_h["buffs"];
                obj.buffs = new JsonBuff[__ctmpbuffs.Length];
                for (__cntbuffs = 0; __cntbuffs < __ctmpbuffs.Length; __cntbuffs++) {Parse((System.Collections.Hashtable)__ctmpbuffs[__cntbuffs], out obj.buffs[__cntbuffs]);}
            }
            // A missing x or y reads as 0, not as unset, so position alone cannot show whether
            // coordinates were sent.
            obj.x = _h["x"] != null ? int.Parse(_h["x"].ToString()) : 0;
            obj.y = _h["y"] != null ? int.Parse(_h["y"].ToString()) : 0;
            obj.range = _h["range"] != null ? int.Parse(_h["range"].ToString()) : 0;
            obj.range_max = _h["range_max"] != null ? int.Parse(_h["range_max"].ToString()) : 0;
            // float.Parse reads the value's text, so 1.5 gives 1.5f and 2 gives 2f. The literal 0
            // in the fallback is an int that the conditional converts to float.
            obj.combat_speed = _h["combat_speed"] != null ? float.Parse(_h["combat_speed"].ToString()) : 0;
            obj._action = _h["_action"] != null ? (string)_h["_action"] : null;
            obj._hit = _h["_hit"] != null ? (string)_h["_hit"] : null;
            obj._exp_taken = _h["_exp_taken"] != null ? int.Parse(_h["_exp_taken"].ToString()) : 0;
            obj._damage_taken = _h["_damage_taken"] != null ? int.Parse(_h["_damage_taken"].ToString()) : 0;
            obj._delay = _h["_delay"] != null ? float.Parse(_h["_delay"].ToString()) : 0;
            obj.ai_type = _h["ai_type"] != null ? (string)_h["ai_type"] : null;
            // String arrays are copied by casting each element. A null element stays null, while a
            // number or object element throws InvalidCastException. extraVisual, abilities and
            // medals repeat this copy.
            if (_h["extraAbility"] == null) obj.extraAbility = null;
            else {
                __ctmpextraAbility = (object[])_h["extraAbility"];
                obj.extraAbility = new System.String[__ctmpextraAbility.Length];
                for (__cntextraAbility = 0; __cntextraAbility < __ctmpextraAbility.Length; __cntextraAbility++) {obj.extraAbility[__cntextraAbility] = (string)__ctmpextraAbility[__cntextraAbility];}
            }
            if (_h["extraVisual"] == null) obj.extraVisual = null;
            else {
                __ctmpextraVisual = (object[])_h["extraVisual"];
                obj.extraVisual = new System.String[__ctmpextraVisual.Length];
                for (__cntextraVisual = 0; __cntextraVisual < __ctmpextraVisual.Length; __cntextraVisual++) {obj.extraVisual[__cntextraVisual] = (string)__ctmpextraVisual[__cntextraVisual];}
            }
            // target_weight is stored as text and not parsed further here.
            obj.target_weight = _h["target_weight"] != null ? (string)_h["target_weight"] : null;
            if (_h["abilities"] == null) obj.abilities = null;
            else {
                __ctmpabilities = (object[])_h["abilities"];
                obj.abilities = new System.String[__ctmpabilities.Length];
                for (__cntabilities = 0; __cntabilities < __ctmpabilities.Length; __cntabilities++) {obj.abilities[__cntabilities] = (string)__ctmpabilities[__cntabilities];}
            }
            if (_h["medals"] == null) obj.medals = null;
            else {
                __ctmpmedals = (object[])_h["medals"];
                obj.medals = new System.String[__ctmpmedals.Length];
                for (__cntmedals = 0; __cntmedals < __ctmpmedals.Length; __cntmedals++) {obj.medals[__cntmedals] = (string)__ctmpmedals[__cntmedals];}
            }
            // turn defaults to 0 when absent, like the other integers.
            obj.turn = _h["turn"] != null ? int.Parse(_h["turn"].ToString()) : 0;
            // wasSpawned uses the same bool.Parse rule as the other flags, so only text reading
            // true or false in any case is accepted.
            obj.wasSpawned = _h["wasSpawned"] != null ? bool.Parse(_h["wasSpawned"].ToString()) : false;
            obj.key = _h["key"] != null ? (string)_h["key"] : null;
            obj.unit_type = _h["unit_type"] != null ? (string)_h["unit_type"] : null;
            obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
            // Most stats come as a value and a _max pair. The parser enforces no relation between
            // them: hp 120 with hp_max 100 is stored exactly as given.
            obj.level = _h["level"] != null ? int.Parse(_h["level"].ToString()) : 0;
            obj.exp = _h["exp"] != null ? int.Parse(_h["exp"].ToString()) : 0;
            obj.exp_max = _h["exp_max"] != null ? int.Parse(_h["exp_max"].ToString()) : 0;
            obj.hp = _h["hp"] != null ? int.Parse(_h["hp"].ToString()) : 0;
            obj.hp_max = _h["hp_max"] != null ? int.Parse(_h["hp_max"].ToString()) : 0;
            obj.attack = _h["attack"] != null ? int.Parse(_h["attack"].ToString()) : 0;
            obj.attack_max = _h["attack_max"] != null ? int.Parse(_h["attack_max"].ToString()) : 0;
            obj.armor = _h["armor"] != null ? int.Parse(_h["armor"].ToString()) : 0;
            obj.armor_max = _h["armor_max"] != null ? int.Parse(_h["armor_max"].ToString()) : 0;
            obj.accuracy = _h["accuracy"] != null ? int.Parse(_h["accuracy"].ToString()) : 0;
            obj.accuracy_max = _h["accuracy_max"] != null ? int.Parse(_h["accuracy_max"].ToString()) : 0;
            obj.evade = _h["evade"] != null ? int.Parse(_h["evade"].ToString()) : 0;
            obj.evade_max = _h["evade_max"] != null ? int.Parse(_h["evade_max"].ToString()) : 0;
            obj.counter = _h["counter"] != null ? int.Parse(_h["counter"].ToString()) : 0;
            obj.counter_max = _h["counter_max"] != null ? int.Parse(_h["counter_max"].ToString()) : 0;
            obj.speed = _h["speed"] != null ? int.Parse(_h["speed"].ToString()) : 0;
            obj.speed_max = _h["speed_max"] != null ? int.Parse(_h["speed_max"].ToString()) : 0;
            obj.critical = _h["critical"] != null ? int.Parse(_h["critical"].ToString()) : 0;
            obj.critical_max = _h["critical_max"] != null ? int.Parse(_h["critical_max"].ToString()) : 0;
            obj.original = _h["original"] != null ? int.Parse(_h["original"].ToString()) : 0;
            // fury and fury_max follow the same unchecked pair rule as the stats above.
            obj.fury = _h["fury"] != null ? int.Parse(_h["fury"].ToString()) : 0;
            obj.fury_max = _h["fury_max"] != null ? int.Parse(_h["fury_max"].ToString()) : 0;
            // The last field. An absent key gives 0, like every integer in this overload.
            obj.editor_incoming_turn = _h["editor_incoming_turn"] != null ? int.Parse(_h["editor_incoming_turn"].ToString()) : 0;
		}
        /// <summary>
        /// Builds a JsonGameItem with string id and kind and an integer count that defaults to 0.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonGameItem obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonGameItem();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.count = _h["count"] != null ? int.Parse(_h["count"].ToString()) : 0;
        }
        /// <summary>
        /// Builds a JsonEnergy from four integers, all defaulting to 0; JsonForce reads it from its
        /// energy key. No check ties current to max, so current 12 with max 10 is kept as sent.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonEnergy obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonEnergy();
            obj.current = _h["current"] != null ? int.Parse(_h["current"].ToString()) : 0;
            obj.max = _h["max"] != null ? int.Parse(_h["max"].ToString()) : 0;
            obj.next = _h["next"] != null ? int.Parse(_h["next"].ToString()) : 0;
            obj.cooltime = _h["cooltime"] != null ? int.Parse(_h["cooltime"].ToString()) : 0;
        }
        /// <summary>
        /// Builds a JsonCombatForce from three strings and a units array. Each unit element goes to
        /// the JsonCombatUnit overload, so a force with five units makes five such calls, each
        /// parsing its own buffs.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonCombatForce obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonCombatForce();
            obj.category = _h["category"] != null ? (string)_h["category"] : null;
            obj.name = _h["name"] != null ? (string)_h["name"] : null;
            obj.nationality = _h["nationality"] != null ? (string)_h["nationality"] : null;
            System.Int32 __cntunits;
            object[] __ctmpunits;
            if (_h["units"] == null) obj.units = null;
            else {
                __ctmpunits = (object[])_h["units"];
                obj.units = new JsonCombatUnit[__ctmpunits.Length];
                for (__cntunits = 0; __cntunits < __ctmpunits.Length; __cntunits++) {Parse((System.Collections.Hashtable)__ctmpunits[__cntunits], out obj.units[__cntunits]);}
            }
        }
        /// <summary>
        /// Builds a name and value pair. value is a string cast, so a flag sent with a numeric or
        /// boolean value throws rather than being converted.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonFlag obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonFlag();
            obj.name = _h["name"] != null ? (string)_h["name"] : null;
            obj.value = _h["value"] != null ? (string)_h["value"] : null;
        }
        /// <summary>
        /// Builds a JsonRating: win, lose and serial_win counters, a numeric value, a status string
        /// and an optional array of booleans.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonRating obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonRating();
            System.Int32 __cntpromote_result;
            object[] __ctmppromote_result;
            obj.user_id = _h["user_id"] != null ? (string)_h["user_id"] : null;
            obj.value = _h["value"] != null ? int.Parse(_h["value"].ToString()) : 0;
            obj.win = _h["win"] != null ? int.Parse(_h["win"].ToString()) : 0;
            obj.lose = _h["lose"] != null ? int.Parse(_h["lose"].ToString()) : 0;
            obj.serial_win = _h["serial_win"] != null ? int.Parse(_h["serial_win"].ToString()) : 0;
            obj.status = _h["status"] != null ? (string)_h["status"] : null;
            // Each promote_result element is turned to text and passed to bool.Parse, so [true,
            // false] gives {true, false}. Unlike the string arrays, a null element here throws
            // NullReferenceException at ToString.
            if (_h["promote_result"] == null) obj.promote_result = null;
            else {
                __ctmppromote_result = (object[])_h["promote_result"];
                obj.promote_result = new bool[__ctmppromote_result.Length];
                for (__cntpromote_result = 0; __cntpromote_result < __ctmppromote_result.Length; __cntpromote_result++) {obj.promote_result[__cntpromote_result] = bool.Parse(__ctmppromote_result[__cntpromote_result].ToString());}
            }
        }
        /// <summary>
        /// Builds a JsonShield from a kind string and an integer cooltime that defaults to 0.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonShield obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonShield();
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.cooltime = _h["cooltime"] != null ? int.Parse(_h["cooltime"].ToString()) : 0;
        }
        /// <summary>
        /// Builds a JsonForce: currencies, capacities, progress and score counters, one nested
        /// energy record, one nullable cooldown, and several string, integer and record arrays. It
        /// holds the only TryParse here, for neighbor_pvp_cooltime; every other number throws on
        /// bad text.
        /// </summary>
        public static void Parse(System.Collections.Hashtable _h, out JsonForce obj) {
            if(_h == null) { obj = null; return;}
            obj = new JsonForce();
            System.Int32 __cntexpansions;
            object[] __ctmpexpansions;
            System.Int32 __cntunlocks;
            object[] __ctmpunlocks;
            System.Int32 __cntgroups;
            object[] __ctmpgroups;
            System.Int32 __cntpurchased;
            object[] __ctmppurchased;
            System.Int32 __cntflags;
            object[] __ctmpflags;
            System.Int32 __cntprev_ranks;
            object[] __ctmpprev_ranks;
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
            obj.nationality = _h["nationality"] != null ? (string)_h["nationality"] : null;
            // Currencies and capacities are plain int reads, so a value above int.MaxValue throws
            // OverflowException rather than wrapping.
            obj.coin = _h["coin"] != null ? int.Parse(_h["coin"].ToString()) : 0;
            obj.cash = _h["cash"] != null ? int.Parse(_h["cash"].ToString()) : 0;
            obj.supply = _h["supply"] != null ? int.Parse(_h["supply"].ToString()) : 0;
            obj.supply_max = _h["supply_max"] != null ? int.Parse(_h["supply_max"].ToString()) : 0;
            obj.fuel = _h["fuel"] != null ? int.Parse(_h["fuel"].ToString()) : 0;
            obj.fuel_max = _h["fuel_max"] != null ? int.Parse(_h["fuel_max"].ToString()) : 0;
            obj.leadership = _h["leadership"] != null ? int.Parse(_h["leadership"].ToString()) : 0;
            obj.leadership_max = _h["leadership_max"] != null ? int.Parse(_h["leadership_max"].ToString()) : 0;
            // expansions is an int array. Each element goes through ToString and int.Parse, so [1,
            // "2"] gives {1, 2}. A null element throws NullReferenceException, and a fractional
            // one throws FormatException.
            if (_h["expansions"] == null) obj.expansions = null;
            else {
                __ctmpexpansions = (object[])_h["expansions"];
                obj.expansions = new System.Int32[__ctmpexpansions.Length];
                for (__cntexpansions = 0; __cntexpansions < __ctmpexpansions.Length; __cntexpansions++) {obj.expansions[__cntexpansions] = int.Parse(__ctmpexpansions[__cntexpansions].ToString());}
            }
            // unlocks elements are JsonGenericType records, parsed by the overload for that type.
            if (_h["unlocks"] == null) obj.unlocks = null;
            else {
                __ctmpunlocks = (object[])_h["unlocks"];
                obj.unlocks = new JsonGenericType[__ctmpunlocks.Length];
                for (__cntunlocks = 0; __cntunlocks < __ctmpunlocks.Length; __cntunlocks++) {Parse((System.Collections.Hashtable)__ctmpunlocks[__cntunlocks], out obj.unlocks[__cntunlocks]);}
            }
            // energy is parsed by the JsonEnergy overload above, and stays null when the key is
            // missing.
            if (_h["energy"] == null) obj.energy = null;
            else { Parse((System.Collections.Hashtable)_h["energy"], out obj.energy); }
            obj.level = _h["level"] != null ? int.Parse(_h["level"].ToString()) : 0;
            obj.exp = _h["exp"] != null ? int.Parse(_h["exp"].ToString()) : 0;
            obj.exp_max = _h["exp_max"] != null ? int.Parse(_h["exp_max"].ToString()) : 0;
            obj.fame_level = _h["fame_level"] != null ? int.Parse(_h["fame_level"].ToString()) : 0;
            obj.fame = _h["fame"] != null ? int.Parse(_h["fame"].ToString()) : 0;
            obj.fame_max = _h["fame_max"] != null ? int.Parse(_h["fame_max"].ToString()) : 0;
            obj.campaign_score = _h["campaign_score"] != null ? int.Parse(_h["campaign_score"].ToString()) : 0;
            obj.pvp_score = _h["pvp_score"] != null ? int.Parse(_h["pvp_score"].ToString()) : 0;
            obj.neighbor_pvp_count = _h["neighbor_pvp_count"] != null ? int.Parse(_h["neighbor_pvp_count"].ToString()) : 0;
            // Temporary target for TryParse; it is read only when TryParse succeeds.
            System.Int32 __tmpval0;
            // neighbor_pvp_cooltime is nullable and lenient: a missing key, a null or unparseable
            // text all give null. So 300 or "300" gives 300, while "soon" or 2.5 gives null
            // instead of throwing.
            if (_h["neighbor_pvp_cooltime"] == null) obj.neighbor_pvp_cooltime = null;
            else if (int.TryParse(_h["neighbor_pvp_cooltime"].ToString(), out __tmpval0)) obj.neighbor_pvp_cooltime = __tmpval0; else obj.neighbor_pvp_cooltime = null;
            // groups and purchased are plain string arrays copied by casting; null elements stay
            // null.
            if (_h["groups"] == null) obj.groups = null;
            else {
                __ctmpgroups = (object[])_h["groups"];
                obj.groups = new System.String[__ctmpgroups.Length];
                for (__cntgroups = 0; __cntgroups < __ctmpgroups.Length; __cntgroups++) {obj.groups[__cntgroups] = (string)__ctmpgroups[__cntgroups];}
            }
            if (_h["purchased"] == null) obj.purchased = null;
            else {
                __ctmppurchased = (object[])_h["purchased"];
                obj.purchased = new System.String[__ctmppurchased.Length];
                for (__cntpurchased = 0; __cntpurchased < __ctmppurchased.Length; __cntpurchased++) {obj.purchased[__cntpurchased] = (string)__ctmppurchased[__cntpurchased];}
            }
            // flags elements become JsonFlag records, so each flag value must itself be a string.
            if (_h["flags"] == null) obj.flags = null;
            else {
                __ctmpflags = (object[])_h["flags"];
                obj.flags = new JsonFlag[__ctmpflags.Length];
                for (__cntflags = 0; __cntflags < __ctmpflags.Length; __cntflags++) {Parse((System.Collections.Hashtable)__ctmpflags[__cntflags], out obj.flags[__cntflags]);}
            }
            // sticker, aide and rank are single strings, while the earlier ranks come separately
            // as the prev_ranks array.
            obj.sticker = _h["sticker"] != null ? (string)_h["sticker"] : null;
            obj.aide = _h["aide"] != null ? (string)_h["aide"] : null;
            obj.rank = _h["rank"] != null ? (string)_h["rank"] : null;
            // prev_ranks keeps the JSON order, so index 0 holds the first rank sent.
            if (_h["prev_ranks"] == null) obj.prev_ranks = null;
            else {
                __ctmpprev_ranks = (object[])_h["prev_ranks"];
                obj.prev_ranks = new System.String[__ctmpprev_ranks.Length];
                for (__cntprev_ranks = 0; __cntprev_ranks < __ctmpprev_ranks.Length; __cntprev_ranks++) {obj.prev_ranks[__cntprev_ranks] = (string)__ctmpprev_ranks[__cntprev_ranks];}
            }
            // The attendance and vip cooldowns are plain integers defaulting to 0, unlike
            // neighbor_pvp_cooltime. A missing value and a zero value therefore read the same.
            obj.serial_attendance = _h["serial_attendance"] != null ? int.Parse(_h["serial_attendance"].ToString()) : 0;
            obj.attendance_cooltime = _h["attendance_cooltime"] != null ? int.Parse(_h["attendance_cooltime"].ToString()) : 0;
            obj.vip_item = _h["vip_item"] != null ? (string)_h["vip_item"] : null;
            obj.vip_cooltime = _h["vip_cooltime"] != null ? int.Parse(_h["vip_cooltime"].ToString()) : 0;
            // corps is the last field read; it is a string cast and stays null when absent.
            obj.corps = _h["corps"] != null ? (string)_h["corps"] : null;
        }
    }
}
