/*
 * Turns decoded JSON, given as Hashtable nodes that hold object[] arrays, into typed reply objects
 * for building, item, medal, enemy, notice, ad, leaderboard and other requests. Each Parse
 * overload takes one node and returns a new instance through its out parameter. Nested objects and
 * array elements are handed to other Parse overloads, which the compiler picks from the declared
 * type of the field passed as out. A null node gives a null result. A missing or null key gives a
 * null field, or 0 for integers, so callers must check fields before use. Wrong JSON types surface
 * as cast or format exceptions. No state is shared between calls.
 */
using System;
using System.Collections;
using System.Globalization;

namespace UT.JSON
{
	public partial class Loader
	{
		/// <summary>
		/// Fills force, target, reward and events. Each sub-object is passed as out obj.field, so
		/// the nested parser writes straight into this instance's field.
		/// </summary>
		public static void Parse(Hashtable _h, out     MoveBuilding.Response obj) {

			// The out parameter must be assigned on every path, so a null node returns a null
			// reply instead of an empty one.
			if (_h == null) { obj = null; return; }

			obj = new     MoveBuilding.Response();

			// Hashtable returns null both for a missing key and for an explicit JSON null, so both
			// cases leave the field null. A non-object value here throws InvalidCastException at
			// the cast.
			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["target"] == null) { obj.target = null; } else { Parse((Hashtable)_h["target"], out obj.target); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			// The events array is sized to the source list, so index i in the reply matches index
			// i in the JSON. An empty array gives a zero-length array rather than null, which
			// keeps "present but empty" apart from "absent". For example, two entries give
			// JsonEvent[2].
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				// Each element is cast to Hashtable, so a non-object entry throws. A null entry is
				// passed on, and the nested parser stores it as a null slot.
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Same layout as the move reply, but without target.
		/// </summary>
		public static void Parse(Hashtable _h, out     DestroyBuilding.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     DestroyBuilding.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Adds a single building node between force and reward. Otherwise this is the same path as
		/// the replies above.
		/// </summary>
		public static void Parse(Hashtable _h, out     CollectBuilding.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     CollectBuilding.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["building"] == null) { obj.building = null; } else { Parse((Hashtable)_h["building"], out obj.building); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Three arrays are parsed independently, and their lengths are not compared. For example,
		/// 3 buildings and 2 rewards give arrays of length 3 and 2.
		/// </summary>
		public static void Parse(Hashtable _h, out     BulkCollectBuilding.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     BulkCollectBuilding.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["buildings"] == null) {
				obj.buildings = null;
			} else {
				object[] list = (object[])_h["buildings"];
				obj.buildings = new     JsonBuilding[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.buildings[i]);
			}
			if (_h["rewards"] == null) {
				obj.rewards = null;
			} else {
				object[] list = (object[])_h["rewards"];
				// Reward elements go to the JsonRewardType overload, one entry per list element.
				obj.rewards = new     JsonRewardType[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.rewards[i]);
			}
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Start, cancel and finish upgrade replies share the collect reply's layout: force,
		/// building, reward and events.
		/// </summary>
		public static void Parse(Hashtable _h, out     StartUpgradeBuilding.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     StartUpgradeBuilding.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["building"] == null) { obj.building = null; } else { Parse((Hashtable)_h["building"], out obj.building); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		public static void Parse(Hashtable _h, out     CancelUpgradeBuilding.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     CancelUpgradeBuilding.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["building"] == null) { obj.building = null; } else { Parse((Hashtable)_h["building"], out obj.building); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		public static void Parse(Hashtable _h, out     FinishUpgradeBuilding.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     FinishUpgradeBuilding.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["building"] == null) { obj.building = null; } else { Parse((Hashtable)_h["building"], out obj.building); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Carries the affected item node alongside force, reward and events.
		/// </summary>
		public static void Parse(Hashtable _h, out     UseItem.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     UseItem.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["item"] == null) { obj.item = null; } else { Parse((Hashtable)_h["item"], out obj.item); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Like the destroy reply: force, reward and events, with no item node.
		/// </summary>
		public static void Parse(Hashtable _h, out     UseDecoration.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     UseDecoration.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// The boxes array is parsed element by element with the JsonGenericItem overload, before
		/// events.
		/// </summary>
		public static void Parse(Hashtable _h, out     OpenMysteryBox.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     OpenMysteryBox.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["item"] == null) { obj.item = null; } else { Parse((Hashtable)_h["item"], out obj.item); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["boxes"] == null) {
				obj.boxes = null;
			} else {
				object[] list = (object[])_h["boxes"];
				obj.boxes = new     JsonGenericItem[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.boxes[i]);
			}
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// The smallest action reply: only force and events.
		/// </summary>
		public static void Parse(Hashtable _h, out     DestroyItem.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     DestroyItem.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Medals are plain strings, not objects, so no nested parser is involved.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetUnitMedals.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetUnitMedals.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			// Array.Copy from object[] to string[] casts each element. A null stays null, but a
			// number or object entry throws InvalidCastException; nothing is converted with
			// ToString. Two names give a string[2] in the same order.
			if (_h["medals"] != null) {
				int count = ((object[])_h["medals"]).Length;
				obj.medals = new string[count];
				System.Array.Copy((object[])_h["medals"], obj.medals, count);
			} else {
				obj.medals = null;
			}

		}

		/// <summary>
		/// The award reply returns the updated unit node. The buy, remove and upgrade replies below
		/// add an item node as well.
		/// </summary>
		public static void Parse(Hashtable _h, out     AwardUnitMedal.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     AwardUnitMedal.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["unit"] == null) { obj.unit = null; } else { Parse((Hashtable)_h["unit"], out obj.unit); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		public static void Parse(Hashtable _h, out     BuyUnitMedal.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     BuyUnitMedal.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["unit"] == null) { obj.unit = null; } else { Parse((Hashtable)_h["unit"], out obj.unit); }
			if (_h["item"] == null) { obj.item = null; } else { Parse((Hashtable)_h["item"], out obj.item); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		public static void Parse(Hashtable _h, out     RemoveUnitMedal.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     RemoveUnitMedal.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["unit"] == null) { obj.unit = null; } else { Parse((Hashtable)_h["unit"], out obj.unit); }
			if (_h["item"] == null) { obj.item = null; } else { Parse((Hashtable)_h["item"], out obj.item); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		public static void Parse(Hashtable _h, out     UpgradeUnitMedal.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     UpgradeUnitMedal.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["unit"] == null) { obj.unit = null; } else { Parse((Hashtable)_h["unit"], out obj.unit); }
			if (_h["item"] == null) { obj.item = null; } else { Parse((Hashtable)_h["item"], out obj.item); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Returns the neighbor node beside force and events.
		/// </summary>
		public static void Parse(Hashtable _h, out     RefillNeighborEnergy.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     RefillNeighborEnergy.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["neighbor"] == null) { obj.neighbor = null; } else { Parse((Hashtable)_h["neighbor"], out obj.neighbor); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Besides reward, a shield node is parsed with the overload matching the shield field's
		/// type.
		/// </summary>
		public static void Parse(Hashtable _h, out     ClearInvasion.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     ClearInvasion.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["shield"] == null) { obj.shield = null; } else { Parse((Hashtable)_h["shield"], out obj.shield); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// enemy_force is a second force node, parsed with the same overload as force.
		/// </summary>
		public static void Parse(Hashtable _h, out     FindEnemy.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     FindEnemy.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["enemy_force"] == null) { obj.enemy_force = null; } else { Parse((Hashtable)_h["enemy_force"], out obj.enemy_force); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Two force nodes are read: my_force and force. Five arrays follow, each handled like
		/// events, so any of them can be null, empty or filled independently.
		/// </summary>
		public static void Parse(Hashtable _h, out     LoadEnemy.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     LoadEnemy.Response();

			if (_h["my_force"] == null) { obj.my_force = null; } else { Parse((Hashtable)_h["my_force"], out obj.my_force); }
			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["buildings"] == null) {
				obj.buildings = null;
			} else {
				object[] list = (object[])_h["buildings"];
				obj.buildings = new     JsonBuilding[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.buildings[i]);
			}
			if (_h["units"] == null) {
				obj.units = null;
			} else {
				object[] list = (object[])_h["units"];
				obj.units = new     JsonUnit[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.units[i]);
			}
			if (_h["invasions"] == null) {
				obj.invasions = null;
			} else {
				object[] list = (object[])_h["invasions"];
				obj.invasions = new     JsonInvasion[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.invasions[i]);
			}
			if (_h["defense_fields"] == null) {
				obj.defense_fields = null;
			} else {
				object[] list = (object[])_h["defense_fields"];
				// Defense fields are parsed per element in list order.
				obj.defense_fields = new     JsonDefenseField[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.defense_fields[i]);
			}
			if (_h["aides"] == null) {
				obj.aides = null;
			} else {
				object[] list = (object[])_h["aides"];
				obj.aides = new     JsonAide[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.aides[i]);
			}
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// force and events are handled as elsewhere. target is treated differently.
		/// </summary>
		public static void Parse(Hashtable _h, out     AdminCommand.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     AdminCommand.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			// target is stored as the raw decoded value, with no conversion. It may be a string,
			// number, Hashtable, object[] or whatever else the decoder produced, and readers must
			// cast it themselves.
			obj.target = _h["target"] != null ? _h["target"] : null;
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Builds one notice. Its fields are strings except platforms, which is a string array.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetNotice.Notice obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetNotice.Notice();

			// String fields use a hard cast, so a JSON number in one of them throws
			// InvalidCastException instead of being converted. created stays text and is not
			// parsed as a date.
			obj.title = _h["title"]!=null ? (string)_h["title"] : null;
			obj.content = _h["content"]!=null ? (string)_h["content"] : null;
			obj.created = _h["created"]!=null ? (string)_h["created"] : null;
			// Same copy rule as medals: every entry must already be a string or null.
			if (_h["platforms"] != null) {
				int count = ((object[])_h["platforms"]).Length;
				obj.platforms = new string[count];
				System.Array.Copy((object[])_h["platforms"], obj.platforms, count);
			} else {
				obj.platforms = null;
			}

			obj.lang = _h["lang"]!=null ? (string)_h["lang"] : null;
		}

		/// <summary>
		/// Each entry goes through the notice overload above. A missing notices key leaves the
		/// field null, not empty.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetNotice.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetNotice.Response();

			if (_h["notices"] != null) {
				object[] list = (object[])_h["notices"];
				obj.notices = new     GetNotice.Notice[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.notices[i]);
			} else {
				obj.notices = null;
			}
		}

		/// <summary>
		/// An ad entry has only two string fields, url and image.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetAd.AdItem obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetAd.AdItem();

			obj.url = _h["url"]!=null ? (string)_h["url"] : null;
			obj.image = _h["image"]!=null ? (string)_h["image"] : null;
		}

		/// <summary>
		/// Entries are parsed one per list element with the ad item overload.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetAd.Ad obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetAd.Ad();

			if (_h["items"] != null) {
				object[] list = (object[])_h["items"];
				obj.items = new     GetAd.AdItem[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.items[i]);
			} else {
				obj.items = null;
			}
		}

		/// <summary>
		/// The ad node is optional. Without it the reply exists but ad is null.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetAd.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetAd.Response();

			if (_h["ad"] == null) { obj.ad = null; } else { Parse((Hashtable)_h["ad"], out obj.ad); }
		}

		/// <summary>
		/// Board header: two strings, an integer cooltime and a message.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetLeaderboard.Leaderboard obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetLeaderboard.Leaderboard();

			obj.category = _h["category"]!=null ? (string)_h["category"] : null;
			obj.updated = _h["updated"]!=null ? (string)_h["updated"] : null;
			// The value goes through ToString and an invariant-culture int.Parse, so any numeric
			// type the decoder yields is accepted if its text is a whole number, for example 30 or
			// "30" gives 30. A fractional value such as 1.5 throws FormatException, and anything
			// above int.MaxValue throws OverflowException. A missing key gives 0, which cannot be
			// told apart from a real 0.
			obj.cooltime = _h["cooltime"]!=null ? int.Parse(_h["cooltime"].ToString(), CultureInfo.InvariantCulture) : 0;
			obj.message = _h["message"]!=null ? (string)_h["message"] : null;
		}

		/// <summary>
		/// One leaderboard row. ranking is parsed as an integer, while rank is kept as a string.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetLeaderboard.LeaderboardItem obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetLeaderboard.LeaderboardItem();

			obj.id = _h["id"]!=null ? (string)_h["id"] : null;
			obj.nickname = _h["nickname"]!=null ? (string)_h["nickname"] : null;
			// The same ToString-then-int.Parse rule as cooltime applies to level, fame_level,
			// ranking and score. Each defaults to 0 when absent.
			obj.level = _h["level"]!=null ? int.Parse(_h["level"].ToString(), CultureInfo.InvariantCulture) : 0;
			obj.fame_level = _h["fame_level"]!=null ? int.Parse(_h["fame_level"].ToString(), CultureInfo.InvariantCulture) : 0;
			obj.nationality = _h["nationality"]!=null ? (string)_h["nationality"] : null;
			obj.ranking = _h["ranking"]!=null ? int.Parse(_h["ranking"].ToString(), CultureInfo.InvariantCulture) : 0;
			obj.score = _h["score"]!=null ? int.Parse(_h["score"].ToString(), CultureInfo.InvariantCulture) : 0;
			obj.rank = _h["rank"]!=null ? (string)_h["rank"] : null;
		}

		/// <summary>
		/// board and final_shot are optional single nodes, and top and around are row arrays. Each
		/// of the four is null when its key is absent.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetLeaderboard.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetLeaderboard.Response();

			if (_h["board"] == null) { obj.board = null; } else { Parse((Hashtable)_h["board"], out obj.board); }
			if (_h["top"] != null) {
				object[] list = (object[])_h["top"];
				obj.top = new     GetLeaderboard.LeaderboardItem[list.Length];
				// Every top row goes through the leaderboard item overload, so the numeric rules
				// above apply to each row.
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.top[i]);
			} else {
				obj.top = null;
			}
			if (_h["around"] != null) {
				object[] list = (object[])_h["around"];
				obj.around = new     GetLeaderboard.LeaderboardItem[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.around[i]);
			} else {
				obj.around = null;
			}
			// final_shot goes through whichever overload matches its field's declared type.
			if (_h["final_shot"] == null) { obj.final_shot = null; } else { Parse((Hashtable)_h["final_shot"], out obj.final_shot); }
		}

		/// <summary>
		/// Holds one optional node, passed to the overload for the social_ranking field's type.
		/// </summary>
		public static void Parse(Hashtable _h, out     GetSocialRanking.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     GetSocialRanking.Response();

			if (_h["social_ranking"] == null) { obj.social_ranking = null; } else { Parse((Hashtable)_h["social_ranking"], out obj.social_ranking); }
		}

		/// <summary>
		/// No keys are read. A non-null node of any content gives an empty reply, and only a null
		/// node gives null.
		/// </summary>
		public static void Parse(Hashtable _h, out     ErrorReport.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     ErrorReport.Response();

		}

		/// <summary>
		/// Reads an account node ahead of force, reward and events. It is null when absent.
		/// </summary>
		public static void Parse(Hashtable _h, out     SendKakaoMsg.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     SendKakaoMsg.Response();

			if (_h["account"] == null) { obj.account = null; } else { Parse((Hashtable)_h["account"], out obj.account); }
			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["reward"] == null) { obj.reward = null; } else { Parse((Hashtable)_h["reward"], out obj.reward); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Only force and events are read.
		/// </summary>
		public static void Parse(Hashtable _h, out     RenameForce.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     RenameForce.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Parses a single defense_field node plus a units array. The units array is sized and
		/// filled like events.
		/// </summary>
		public static void Parse(Hashtable _h, out     UpdateDefenseField.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     UpdateDefenseField.Response();

			if (_h["force"] == null) { obj.force = null; } else { Parse((Hashtable)_h["force"], out obj.force); }
			if (_h["defense_field"] == null) { obj.defense_field = null; } else { Parse((Hashtable)_h["defense_field"], out obj.defense_field); }
			if (_h["units"] == null) {
				obj.units = null;
			} else {
				object[] list = (object[])_h["units"];
				obj.units = new     JsonUnit[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.units[i]);
			}
			if (_h["events"] == null) {
				obj.events = null;
			} else {
				object[] list = (object[])_h["events"];
				obj.events = new     JsonEvent[list.Length];
				for (int i=0; i<list.Length; ++i) Parse((Hashtable)list[i], out obj.events[i]);
			}
		}

		/// <summary>
		/// Like the error report reply, the node's contents are ignored. The result only tells null
		/// input apart from non-null input.
		/// </summary>
		public static void Parse(Hashtable _h, out     CheckPing.Response obj) {

			if (_h == null) { obj = null; return; }

			obj = new     CheckPing.Response();

		}
	}
}
