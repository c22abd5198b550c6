/*
 * Converts already-decoded JSON, given as Hashtable trees whose arrays are object[], into typed
 * data objects, with one static Parse overload per target type chosen by the type of the out
 * argument. Each overload returns null for a null table, otherwise creates the object and copies
 * each key. Strings are copied by direct cast, numbers and booleans are parsed from the value's
 * ToString text, and nested objects or arrays are handled by recursing into the matching overload.
 * A missing key leaves strings and nested parts null and numbers 0 or false, except nullable
 * fields read with TryParse, where unparseable text also gives null. Calls share no state;
 * exceptions from casts or Parse calls reach the caller.
 */
using System.Collections;

namespace UT.JSON
{
    public partial class Loader
    {
        /// <summary>
        /// Fills one localized text entry: an id plus one string per language-code key. A missing
        /// key gives null for that language, so callers see null rather than text. A value that is
        /// present but not a string, such as a number, makes the cast throw InvalidCastException.
        /// </summary>
        public static void Parse (Hashtable _h, out JLanguageItem obj) 
        {
            // This null check also lets the array loops in the other overloads pass a null element
            // straight through, so it becomes a null slot instead of an exception.
            if (_h == null)
            {
                obj = null;
                return;
            }

            // Because obj is an out parameter, this assignment writes to the caller's variable
            // before any field is read. If a later cast or Parse throws, the caller's variable
            // already holds this partly filled object.
            obj = new JLanguageItem ();
            // The Hashtable indexer returns null for an absent key, so a missing key and a key
            // holding JSON null both take the null branch.
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.en = _h["en"] != null ? (string)_h["en"] : null;
            obj.kr = _h["kr"] != null ? (string)_h["kr"] : null;
            obj.cn = _h["cn"] != null ? (string)_h["cn"] : null;
            obj.jp = _h["jp"] != null ? (string)_h["jp"] : null;
            obj.fr = _h["fr"] != null ? (string)_h["fr"] : null;
            obj.de = _h["de"] != null ? (string)_h["de"] : null;
         }

        /// <summary>
        /// Reads a versioned list of language entries. "data" must be an object[] whose elements
        /// are Hashtables, and each one is handed to the language-entry overload.
        /// </summary>
        public static void Parse (Hashtable _h, out JSystemLanguage obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JSystemLanguage ();
            obj.version = _h["version"] != null ? (string)_h["version"] : null;
            // An absent "data" key gives a null array, while an empty JSON array gives a
            // zero-length array, so code reading obj.data must tell the two apart.
            if (_h["data"] == null)
            {
                obj.data = null;
            }
            else
            {
                // The decoder must supply arrays as object[]; any other collection type throws
                // InvalidCastException at this cast.
                object[] wrapper = (object[])_h["data"];
                obj.data = new JLanguageItem[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    // Passing the array slot as the out argument writes the parsed entry straight
                    // into obj.data. A null element yields a null slot, and a non-Hashtable
                    // element throws, leaving the earlier slots filled.
                    Parse ((Hashtable)(wrapper[wi]), out obj.data[wi]);
                }
            }
         }

        /// <summary>
        /// Reads a help entry made of a message string and an image string, each null when missing.
        /// </summary>
        public static void Parse (Hashtable _h, out JSystemConfigHelp obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JSystemConfigHelp ();
            obj.msg = _h["msg"] != null ? (string)_h["msg"] : null;
            obj.image = _h["image"] != null ? (string)_h["image"] : null;
         }

        /// <summary>
        /// Reads a settings record. Strings are copied, zoom and volume values are parsed as float,
        /// and switches are parsed as bool, each falling back to null, 0 or false when the key is
        /// absent.
        /// </summary>
        public static void Parse (Hashtable _h, out JSystemConfig obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JSystemConfig ();
            obj.userid = _h["userid"] != null ? (string)_h["userid"] : null;
            obj.password = _h["password"] != null ? (string)_h["password"] : null;
            obj.platform = _h["platform"] != null ? (string)_h["platform"] : null;
            obj.language = _h["language"] != null ? (string)_h["language"] : null;
            obj.version = _h["version"] != null ? (string)_h["version"] : null;
            obj.company = _h["company"] != null ? (string)_h["company"] : null;
            obj.guestid = _h["guestid"] != null ? (string)_h["guestid"] : null;
            obj.facebookid = _h["facebookid"] != null ? (string)_h["facebookid"] : null;
            obj.host_key = _h["host_key"] != null ? (string)_h["host_key"] : null;
            // Going through ToString lets both a boxed number and a numeric string work: a boxed
            // double 0.5 becomes "0.5" and then 0.5f. Text that is not a number throws
            // FormatException, and float.Parse reads the text with the current culture's number
            // format.
            obj.bc_zoom_min = _h["bc_zoom_min"] != null ? float.Parse(_h["bc_zoom_min"].ToString()) : 0;
            obj.bc_zoom_max = _h["bc_zoom_max"] != null ? float.Parse(_h["bc_zoom_max"].ToString()) : 0;
            obj.bc_zoom_gap = _h["bc_zoom_gap"] != null ? float.Parse(_h["bc_zoom_gap"].ToString()) : 0;
            obj.bc_zoom_val = _h["bc_zoom_val"] != null ? float.Parse(_h["bc_zoom_val"].ToString()) : 0;
            obj.bf_zoom_min = _h["bf_zoom_min"] != null ? float.Parse(_h["bf_zoom_min"].ToString()) : 0;
            obj.bf_zoom_max = _h["bf_zoom_max"] != null ? float.Parse(_h["bf_zoom_max"].ToString()) : 0;
            obj.bf_zoom_gap = _h["bf_zoom_gap"] != null ? float.Parse(_h["bf_zoom_gap"].ToString()) : 0;
            obj.bf_zoom_val = _h["bf_zoom_val"] != null ? float.Parse(_h["bf_zoom_val"].ToString()) : 0;
            // bool.Parse accepts "true" or "false" in any letter case, so both a boxed bool, whose
            // ToString gives "True" or "False", and the string "true" work. Other text such as "1"
            // or "yes" throws FormatException.
            obj.music = _h["music"] != null ? bool.Parse(_h["music"].ToString()) : false;
            obj.sound = _h["sound"] != null ? bool.Parse(_h["sound"].ToString()) : false;
            obj.env = _h["env"] != null ? bool.Parse(_h["env"].ToString()) : false;
            // A missing volume becomes 0, which cannot be told apart from a stored volume of zero.
            obj.volume_music = _h["volume_music"] != null ? float.Parse(_h["volume_music"].ToString()) : 0;
            obj.volume_sound = _h["volume_sound"] != null ? float.Parse(_h["volume_sound"].ToString()) : 0;
            obj.volume_env = _h["volume_env"] != null ? float.Parse(_h["volume_env"].ToString()) : 0;
            obj.game_push = _h["game_push"] != null ? bool.Parse(_h["game_push"].ToString()) : false;
            obj.game_vibrate = _h["game_vibrate"] != null ? bool.Parse(_h["game_vibrate"].ToString()) : false;
            obj.game_cloud = _h["game_cloud"] != null ? bool.Parse(_h["game_cloud"].ToString()) : false;
            obj.game_weather = _h["game_weather"] != null ? bool.Parse(_h["game_weather"].ToString()) : false;
            // This string field is read after all the numeric ones, so if any parse above throws,
            // it is never set on the partly filled object.
            obj.corpsOrder = _h["corpsOrder"] != null ? (string)_h["corpsOrder"] : null;
         }

        /// <summary>
        /// Reads a sound cue with name, delay and time as floats and loop as an int. int.Parse
        /// rejects decimal text, so a loop decoded as the double 2.0 works (its ToString gives
        /// "2"), while 2.5 throws FormatException.
        /// </summary>
        public static void Parse (Hashtable _h, out JDirectionSoundType obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JDirectionSoundType ();
            obj.name = _h["name"] != null ? (string)_h["name"] : null;
            obj.delay = _h["delay"] != null ? float.Parse(_h["delay"].ToString()) : 0;
            obj.loop = _h["loop"] != null ? int.Parse(_h["loop"].ToString()) : 0;
            obj.time = _h["time"] != null ? float.Parse(_h["time"].ToString()) : 0;
         }

        /// <summary>
        /// Reads a target entry made of a type string and float x and y, each coordinate 0 when
        /// missing.
        /// </summary>
        public static void Parse (Hashtable _h, out JDirectionTargetType obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JDirectionTargetType ();
            obj.type = _h["type"] != null ? (string)_h["type"] : null;
            obj.x = _h["x"] != null ? float.Parse(_h["x"].ToString()) : 0;
            obj.y = _h["y"] != null ? float.Parse(_h["y"].ToString()) : 0;
         }

        /// <summary>
        /// Has the same shape as the target entry, but x and y are ints. A fractional coordinate
        /// such as 1.5 throws FormatException rather than being truncated.
        /// </summary>
        public static void Parse (Hashtable _h, out JDirectionExtraAnimation obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JDirectionExtraAnimation ();
            obj.aniName = _h["aniName"] != null ? (string)_h["aniName"] : null;
            obj.x = _h["x"] != null ? int.Parse(_h["x"].ToString()) : 0;
            obj.y = _h["y"] != null ? int.Parse(_h["y"].ToString()) : 0;
         }

        /// <summary>
        /// Builds one direction record. Scalar timings and counts are read first, then the target
        /// list, two sound objects, two shadow objects and the extra-animation list. Each nested
        /// part is parsed by the overload matching its field's declared type. Nested parts are
        /// independent, so a missing one leaves only that field null.
        /// </summary>
        public static void Parse (Hashtable _h, out JDirectionData obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JDirectionData ();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.unit_type = _h["unit_type"] != null ? (string)_h["unit_type"] : null;
            obj.offense_action = _h["offense_action"] != null ? (string)_h["offense_action"] : null;
            obj.offense_effect = _h["offense_effect"] != null ? (string)_h["offense_effect"] : null;
            obj.defense_action = _h["defense_action"] != null ? (string)_h["defense_action"] : null;
            obj.direction_total = _h["direction_total"] != null ? float.Parse(_h["direction_total"].ToString()) : 0;
            obj.offense_loop_count = _h["offense_loop_count"] != null ? int.Parse(_h["offense_loop_count"].ToString()) : 0;
            obj.offense_total = _h["offense_total"] != null ? float.Parse(_h["offense_total"].ToString()) : 0;
            obj.defense_start = _h["defense_start"] != null ? float.Parse(_h["defense_start"].ToString()) : 0;
            obj.defense_total = _h["defense_total"] != null ? float.Parse(_h["defense_total"].ToString()) : 0;
            obj.offense_effect_start = _h["offense_effect_start"] != null ? float.Parse(_h["offense_effect_start"].ToString()) : 0;
            obj.offense_effect_total = _h["offense_effect_total"] != null ? float.Parse(_h["offense_effect_total"].ToString()) : 0;
            obj.offense_effect_scale = _h["offense_effect_scale"] != null ? float.Parse(_h["offense_effect_scale"].ToString()) : 0;
            // A missing loop flag reads as false; the value "True" or "false" parses, but 1 or 0
            // throws FormatException.
            obj.offense_effect_loop = _h["offense_effect_loop"] != null ? bool.Parse(_h["offense_effect_loop"].ToString()) : false;
            if (_h["target_types"] == null)
            {
                obj.target_types = null;
            }
            else
            {
                // Each element must be a Hashtable and goes to the target-entry overload. An empty
                // JSON array gives a zero-length array rather than null.
                object[] wrapper = (object[])_h["target_types"];
                obj.target_types = new JDirectionTargetType[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    Parse ((Hashtable)(wrapper[wi]), out obj.target_types[wi]);
                }
            }
            if (_h["attack_sound"] == null)
            {
                obj.attack_sound = null;
            }
            else
            {
                // The value must itself be a Hashtable. Which overload runs is fixed at compile
                // time by the declared type of attack_sound, so changing that field's type changes
                // which parser is used.
                Parse ((Hashtable)_h["attack_sound"], out obj.attack_sound);
            }
            if (_h["damage_sound"] == null)
            {
                obj.damage_sound = null;
            }
            else
            {
                Parse ((Hashtable)_h["damage_sound"], out obj.damage_sound);
            }
            if (_h["shadow_position"] == null)
            {
                obj.shadow_position = null;
            }
            else
            {
                // As with the sounds, the overload is chosen by the declared type of
                // shadow_position, and a non-Hashtable value throws InvalidCastException.
                Parse ((Hashtable)_h["shadow_position"], out obj.shadow_position);
            }
            if (_h["shadow_scale"] == null)
            {
                obj.shadow_scale = null;
            }
            else
            {
                Parse ((Hashtable)_h["shadow_scale"], out obj.shadow_scale);
            }
            if (_h["extra_animations"] == null)
            {
                obj.extra_animations = null;
            }
            else
            {
                // Extra animations use integer coordinates, so one fractional x or y in any
                // element fails the whole record.
                object[] wrapper = (object[])_h["extra_animations"];
                obj.extra_animations = new JDirectionExtraAnimation[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    Parse ((Hashtable)(wrapper[wi]), out obj.extra_animations[wi]);
                }
            }
         }

        /// <summary>
        /// Top-level reader for the direction table. It reads the version string, then passes each
        /// element of "data" to the direction-record overload, which in turn descends into targets,
        /// sounds, shadows and animations.
        /// </summary>
        public static void Parse (Hashtable _h, out JDirection obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JDirection ();
            obj.version = _h["version"] != null ? (string)_h["version"] : null;
            if (_h["data"] == null)
            {
                obj.data = null;
            }
            else
            {
                object[] wrapper = (object[])_h["data"];
                obj.data = new JDirectionData[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    // A failure in any nested part of one record propagates out of this loop, so
                    // the whole table parse stops at that record.
                    Parse ((Hashtable)(wrapper[wi]), out obj.data[wi]);
                }
            }
         }

        /// <summary>
        /// Reads a three-component vector, with any missing component set to 0; for example,
        /// {"x":1} gives (1, 0, 0).
        /// </summary>
        public static void Parse (Hashtable _h, out JDirectionVectorType obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JDirectionVectorType ();
            obj.x = _h["x"] != null ? float.Parse(_h["x"].ToString()) : 0;
            obj.y = _h["y"] != null ? float.Parse(_h["y"].ToString()) : 0;
            obj.z = _h["z"] != null ? float.Parse(_h["z"].ToString()) : 0;
         }

        /// <summary>
        /// Reads an item reference: id, kind and arg as strings and count as an int, with count 0
        /// when missing.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonGenericItem obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonGenericItem ();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.count = _h["count"] != null ? int.Parse(_h["count"].ToString()) : 0;
            obj.arg = _h["arg"] != null ? (string)_h["arg"] : null;
         }

        /// <summary>
        /// Reads an id/kind pair with no numeric fields; both default to null.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonGenericType obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonGenericType ();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
         }

        /// <summary>
        /// Reads a reward bundle: a list of item references, a list of id/kind pairs, then resource
        /// amounts as ints. Each amount falls back to 0, so a reward containing only "coin": 50
        /// yields coin 50 and every other amount 0.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonRewardType obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonRewardType ();
            if (_h["items"] == null)
            {
                obj.items = null;
            }
            else
            {
                object[] wrapper = (object[])_h["items"];
                // Each element goes to the item-reference overload, so an element missing "count"
                // gets 0, while a fractional count throws.
                obj.items = new JsonGenericItem[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    Parse ((Hashtable)(wrapper[wi]), out obj.items[wi]);
                }
            }
            if (_h["unlocks"] == null)
            {
                obj.unlocks = null;
            }
            else
            {
                object[] wrapper = (object[])_h["unlocks"];
                obj.unlocks = new JsonGenericType[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    Parse ((Hashtable)(wrapper[wi]), out obj.unlocks[wi]);
                }
            }
            // Amounts go through int.Parse, so a value with decimals throws FormatException and
            // one beyond the int range throws OverflowException.
            obj.exp = _h["exp"] != null ? int.Parse(_h["exp"].ToString()) : 0;
            obj.fame = _h["fame"] != null ? int.Parse(_h["fame"].ToString()) : 0;
            obj.coin = _h["coin"] != null ? int.Parse(_h["coin"].ToString()) : 0;
            obj.cash = _h["cash"] != null ? int.Parse(_h["cash"].ToString()) : 0;
            obj.energy = _h["energy"] != null ? int.Parse(_h["energy"].ToString()) : 0;
            obj.energy_max = _h["energy_max"] != null ? int.Parse(_h["energy_max"].ToString()) : 0;
            obj.supply = _h["supply"] != null ? int.Parse(_h["supply"].ToString()) : 0;
            obj.supply_max = _h["supply_max"] != null ? int.Parse(_h["supply_max"].ToString()) : 0;
            obj.fuel = _h["fuel"] != null ? int.Parse(_h["fuel"].ToString()) : 0;
            obj.fuel_max = _h["fuel_max"] != null ? int.Parse(_h["fuel_max"].ToString()) : 0;
            obj.leadership_max = _h["leadership_max"] != null ? int.Parse(_h["leadership_max"].ToString()) : 0;
         }

        /// <summary>
        /// Reads a queued item: id and kind strings plus build_time and current_time as ints, each
        /// 0 when missing.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonBuildingItem obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonBuildingItem ();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.build_time = _h["build_time"] != null ? int.Parse(_h["build_time"].ToString()) : 0;
            obj.current_time = _h["current_time"] != null ? int.Parse(_h["current_time"].ToString()) : 0;
         }

        /// <summary>
        /// Reads a placed building. Unlike most records here, id is parsed as an int, so a
        /// non-numeric id throws. The three time fields are nullable and read with TryParse, so
        /// they come out null whether the key is missing, holds JSON null, or holds text that does
        /// not parse.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonBuilding obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonBuilding ();
            obj.id = _h["id"] != null ? int.Parse(_h["id"].ToString()) : 0;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.category = _h["category"] != null ? (string)_h["category"] : null;
            obj.x = _h["x"] != null ? int.Parse(_h["x"].ToString()) : 0;
            obj.y = _h["y"] != null ? int.Parse(_h["y"].ToString()) : 0;
            obj.direction = _h["direction"] != null ? (string)_h["direction"] : null;
            obj.level = _h["level"] != null ? int.Parse(_h["level"].ToString()) : 0;
            if (_h["current_item"] == null)
            {
                obj.current_item = null;
            }
            else
            {
                // current_item must be a Hashtable and is parsed by the overload matching the
                // field's declared type.
                Parse ((Hashtable)_h["current_item"], out obj.current_item);
            }
            {
                // The enclosing braces keep this temporary wt local, so the next block can declare
                // its own. For example, "construct_remain_time": 120 gives 120, while 120.5 or
                // "soon" gives null instead of throwing.
                int wt;
                if (_h["construct_remain_time"] == null) 
                {
                    obj.construct_remain_time = null; 
                }
                else if (int.TryParse(_h["construct_remain_time"].ToString(), out wt)) 
                {
                    obj.construct_remain_time = wt; 
                }
                else
                {
                    obj.construct_remain_time = null;
                }
            }           {
                // The float version accepts fractions: 1.5 gives 1.5f. Text that does not parse
                // gives null rather than an exception.
                float wt;
                if (_h["ConstructCompleteTime"] == null) 
                {
                    obj.ConstructCompleteTime = null; 
                }
                else if (float.TryParse(_h["ConstructCompleteTime"].ToString(), out wt)) 
                {
                    obj.ConstructCompleteTime = wt; 
                }
                else
                {
                    obj.ConstructCompleteTime = null;
                }
            }           {
                float wt;
                if (_h["BuildItemCompleteTime"] == null) 
                {
                    obj.BuildItemCompleteTime = null; 
                }
                else if (float.TryParse(_h["BuildItemCompleteTime"].ToString(), out wt)) 
                {
                    obj.BuildItemCompleteTime = wt; 
                }
                else
                {
                    obj.BuildItemCompleteTime = null;
                }
            }         }

        /// <summary>
        /// Reads a progress counter pair, current and max, each 0 when missing; nothing here checks
        /// that current stays within max.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonAchievementCondition obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonAchievementCondition ();
            obj.current = _h["current"] != null ? int.Parse(_h["current"].ToString()) : 0;
            obj.max = _h["max"] != null ? int.Parse(_h["max"].ToString()) : 0;
         }

        /// <summary>
        /// Reads limit counters as ints, then two invitation lists. Each list element goes through
        /// the Parse overload for JsonInvitation, selected by the arrays' element type.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonKakaoLimit obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonKakaoLimit ();
            obj.msg_limit = _h["msg_limit"] != null ? int.Parse(_h["msg_limit"].ToString()) : 0;
            obj.invite_limit = _h["invite_limit"] != null ? int.Parse(_h["invite_limit"].ToString()) : 0;
            obj.story_limit = _h["story_limit"] != null ? int.Parse(_h["story_limit"].ToString()) : 0;
            obj.corps_join_cooltime = _h["corps_join_cooltime"] != null ? int.Parse(_h["corps_join_cooltime"].ToString()) : 0;
            // Both invitation lists use the same null-versus-empty rule: an absent key gives null,
            // and an empty JSON array gives zero length.
            if (_h["invites"] == null)
            {
                obj.invites = null;
            }
            else
            {
                object[] wrapper = (object[])_h["invites"];
                obj.invites = new JsonInvitation[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    Parse ((Hashtable)(wrapper[wi]), out obj.invites[wi]);
                }
            }
            if (_h["fbinvites"] == null)
            {
                obj.fbinvites = null;
            }
            else
            {
                object[] wrapper = (object[])_h["fbinvites"];
                obj.fbinvites = new JsonInvitation[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    Parse ((Hashtable)(wrapper[wi]), out obj.fbinvites[wi]);
                }
            }
         }

        /// <summary>
        /// Reads an account: id, kind and code strings, a nested limit object, two opt-in switches
        /// as bool, vip_point as int and vip_data as a raw string.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonAccount obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonAccount ();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.code = _h["code"] != null ? (string)_h["code"] : null;
            if (_h["kakao"] == null)
            {
                obj.kakao = null;
            }
            else
            {
                // The nested value must be a Hashtable and is parsed by the overload matching the
                // field's declared type; if it is missing, the field is null rather than an empty
                // object.
                Parse ((Hashtable)_h["kakao"], out obj.kakao);
            }
            obj.allow_push = _h["allow_push"] != null ? bool.Parse(_h["allow_push"].ToString()) : false;
            obj.facebook_id = _h["facebook_id"] != null ? (string)_h["facebook_id"] : null;
            obj.invite_code = _h["invite_code"] != null ? (string)_h["invite_code"] : null;
            // Both opt-in switches default to false when missing, so an absent key reads the same
            // as an explicit false.
            obj.allow_flurry = _h["allow_flurry"] != null ? bool.Parse(_h["allow_flurry"].ToString()) : false;
            obj.vip_point = _h["vip_point"] != null ? int.Parse(_h["vip_point"].ToString()) : 0;
            obj.vip_data = _h["vip_data"] != null ? (string)_h["vip_data"] : null;
         }

        /// <summary>
        /// Reads a unit. Four fields, x, y, defense and hp_next, are nullable and read with
        /// TryParse, so a missing or unparseable value leaves null. Every other number uses
        /// int.Parse and throws on bad text. Four string lists are copied element by element.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonUnit obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonUnit ();
            // The unit id is numeric here, unlike the string ids in most other records, so an id
            // such as "u1" throws FormatException.
            obj.id = _h["id"] != null ? int.Parse(_h["id"].ToString()) : 0;
            obj.key = _h["key"] != null ? (string)_h["key"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.status = _h["status"] != null ? (string)_h["status"] : null;
            {
                // For example, "x": 3 gives 3, while 3.5 gives null rather than a truncated 3,
                // because int.TryParse rejects the decimal text.
                int wt;
                if (_h["x"] == null) 
                {
                    obj.x = null; 
                }
                else if (int.TryParse(_h["x"].ToString(), out wt)) 
                {
                    obj.x = wt; 
                }
                else
                {
                    obj.x = null;
                }
            }           {
                int wt;
                if (_h["y"] == null) 
                {
                    obj.y = null; 
                }
                else if (int.TryParse(_h["y"].ToString(), out wt)) 
                {
                    obj.y = wt; 
                }
                else
                {
                    obj.y = null;
                }
            }           obj.direction = _h["direction"] != null ? (string)_h["direction"] : null;
            obj.combat = _h["combat"] != null ? (string)_h["combat"] : null;
            {
                int wt;
                if (_h["defense"] == null) 
                {
                    obj.defense = null; 
                }
                else if (int.TryParse(_h["defense"].ToString(), out wt)) 
                {
                    obj.defense = wt; 
                }
                else
                {
                    obj.defense = null;
                }
            }           {
                int wt;
                if (_h["hp_next"] == null) 
                {
                    obj.hp_next = null; 
                }
                else if (int.TryParse(_h["hp_next"].ToString(), out wt)) 
                {
                    obj.hp_next = wt; 
                }
                else
                {
                    obj.hp_next = null;
                }
            }           obj.hp_cooltime = _h["hp_cooltime"] != null ? int.Parse(_h["hp_cooltime"].ToString()) : 0;
            obj.range = _h["range"] != null ? int.Parse(_h["range"].ToString()) : 0;
            obj.target_weight = _h["target_weight"] != null ? (string)_h["target_weight"] : null;
            if (_h["medals"] == null)
            {
                obj.medals = null;
            }
            else
            {
                object[] wrapper = (object[])_h["medals"];
                // Elements are cast directly to string. A null element stays null, and a
                // non-string element such as a number throws InvalidCastException.
                obj.medals = new string[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    obj.medals[wi] = (string)(wrapper[wi]);
                }
            }
            if (_h["next_medals"] == null)
            {
                obj.next_medals = null;
            }
            else
            {
                object[] wrapper = (object[])_h["next_medals"];
                obj.next_medals = new string[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    obj.next_medals[wi] = (string)(wrapper[wi]);
                }
            }
            if (_h["abilities"] == null)
            {
                obj.abilities = null;
            }
            else
            {
                object[] wrapper = (object[])_h["abilities"];
                obj.abilities = new string[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    obj.abilities[wi] = (string)(wrapper[wi]);
                }
            }
            if (_h["next_abilities"] == null)
            {
                obj.next_abilities = null;
            }
            else
            {
                object[] wrapper = (object[])_h["next_abilities"];
                obj.next_abilities = new string[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    obj.next_abilities[wi] = (string)(wrapper[wi]);
                }
            }
            obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
            obj.unit_type = _h["unit_type"] != null ? (string)_h["unit_type"] : null;
            // Each stat defaults to 0 when missing; for example, an absent "fury" gives 0, while
            // "fury": "high" throws FormatException.
            obj.level = _h["level"] != null ? int.Parse(_h["level"].ToString()) : 0;
            obj.exp = _h["exp"] != null ? int.Parse(_h["exp"].ToString()) : 0;
            obj.exp_max = _h["exp_max"] != null ? int.Parse(_h["exp_max"].ToString()) : 0;
            obj.hp = _h["hp"] != null ? int.Parse(_h["hp"].ToString()) : 0;
            obj.hp_max = _h["hp_max"] != null ? int.Parse(_h["hp_max"].ToString()) : 0;
            obj.attack = _h["attack"] != null ? int.Parse(_h["attack"].ToString()) : 0;
            obj.armor = _h["armor"] != null ? int.Parse(_h["armor"].ToString()) : 0;
            obj.accuracy = _h["accuracy"] != null ? int.Parse(_h["accuracy"].ToString()) : 0;
            obj.evade = _h["evade"] != null ? int.Parse(_h["evade"].ToString()) : 0;
            obj.counter = _h["counter"] != null ? int.Parse(_h["counter"].ToString()) : 0;
            obj.speed = _h["speed"] != null ? int.Parse(_h["speed"].ToString()) : 0;
            obj.critical = _h["critical"] != null ? int.Parse(_h["critical"].ToString()) : 0;
            obj.fury = _h["fury"] != null ? int.Parse(_h["fury"].ToString()) : 0;
         }

        /// <summary>
        /// Reads a neighbor: strings, level, fame_level and energy as ints, a prev_ranks string
        /// list, an is_npc switch, and three nullable timers read with TryParse.
        /// </summary>
        public static void Parse (Hashtable _h, out JsonNeighbor obj) 
        {
            if (_h == null)
            {
                obj = null;
                return;
            }

            obj = new JsonNeighbor ();
            obj.id = _h["id"] != null ? (string)_h["id"] : null;
            obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
            obj.kind = _h["kind"] != null ? (string)_h["kind"] : null;
            obj.nationality = _h["nationality"] != null ? (string)_h["nationality"] : null;
            obj.level = _h["level"] != null ? int.Parse(_h["level"].ToString()) : 0;
            obj.fame_level = _h["fame_level"] != null ? int.Parse(_h["fame_level"].ToString()) : 0;
            obj.rank = _h["rank"] != null ? (string)_h["rank"] : null;
            if (_h["prev_ranks"] == null)
            {
                obj.prev_ranks = null;
            }
            else
            {
                // The rank history follows the same string-list rule as the unit lists: elements
                // are cast directly, and a missing key gives null.
                object[] wrapper = (object[])_h["prev_ranks"];
                obj.prev_ranks = new string[wrapper.Length];

                for (int wi = 0; wi < wrapper.Length; wi++)
                {
                    obj.prev_ranks[wi] = (string)(wrapper[wi]);
                }
            }
            // A missing is_npc reads as false, the same as an explicit false.
            obj.is_npc = _h["is_npc"] != null ? bool.Parse(_h["is_npc"].ToString()) : false;
            obj.energy = _h["energy"] != null ? int.Parse(_h["energy"].ToString()) : 0;
            {
                // Each timer is null when missing, JSON null or unparseable; for example, 3600
                // gives 3600, while "later" gives null.
                int wt;
                if (_h["request_item_time"] == null) 
                {
                    obj.request_item_time = null; 
                }
                else if (int.TryParse(_h["request_item_time"].ToString(), out wt)) 
                {
                    obj.request_item_time = wt; 
                }
                else
                {
                    obj.request_item_time = null;
                }
            }           {
                int wt;
                if (_h["send_free_gift_time"] == null) 
                {
                    obj.send_free_gift_time = null; 
                }
                else if (int.TryParse(_h["send_free_gift_time"].ToString(), out wt)) 
                {
                    obj.send_free_gift_time = wt; 
                }
                else
                {
                    obj.send_free_gift_time = null;
                }
            }           {
                int wt;
                if (_h["send_back_gift_time"] == null) 
                {
                    obj.send_back_gift_time = null; 
                }
                else if (int.TryParse(_h["send_back_gift_time"].ToString(), out wt)) 
                {
                    obj.send_back_gift_time = wt; 
                }
                else
                {
                    obj.send_back_gift_time = null;
                }
            }           obj.sticker = _h["sticker"] != null ? (string)_h["sticker"] : null;
            obj.facebook_id = _h["facebook_id"] != null ? (string)_h["facebook_id"] : null;
         }
     }
}
