/*
 * Converts decoded JSON responses, held as Hashtable trees, into typed response objects for aide,
 * item, option, ladder and corps server calls. Each Parse overload takes one Hashtable and fills
 * its out parameter, giving null for a null table. Nested objects go to the overload picked by the
 * target field's declared type, so one call walks the whole tree recursively. JSON arrays arrive
 * as object[] and are copied slot by slot into a typed array of the same length. A missing key and
 * an explicit null are treated alike, and no state is shared between calls.
 */
using System.Collections;

namespace UT.JSON
{
	public partial class Loader
	{
		#region Loader
		/// <summary>
		/// Fills a PmangInAppPurchase.Response from its force and order sub-objects. Here order is
		/// a nested object handed to another overload, while in GetLadderSeasons.Season the same
		/// key is read as an int, so each key's meaning depends on the response type.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out PmangInAppPurchase.Response obj)
		{
			// The Hashtable indexer returns null both for an absent key and for a stored null, so
			// a missing response and a JSON null both end here. The out parameter must be assigned
			// on every path before returning, hence the explicit null.
			if (null == _h)
			{
				obj = null;
				return;
			}
			// The object is created before any key is read so that every later branch writes into
			// it. Fields this method never assigns keep whatever the constructor gives them.
			obj = new PmangInAppPurchase.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				// The cast throws InvalidCastException if the value is not a Hashtable, for
				// instance a string or an array sent where an object was expected. The exception
				// leaves the whole parse, and later keys are not read.
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["order"])
			{
				obj.order = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["order"], out obj.order);
			}
		}
		/// <summary>
		/// Reads the force snapshot and the events list. The null-check, cast and loop used for
		/// events here recurs in most responses below, so a change to how events are read has to be
		/// repeated in each copy.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out SelectAide.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new SelectAide.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				// A JSON array must reach this point as object[], and any other collection type
				// fails the cast. The new array has the same length, so an empty JSON array gives
				// a zero-length events array, which differs from the null used when the key is
				// absent.
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					// Each slot is filled through its out array element, so events[i] always
					// matches the i-th JSON entry. With three entries the loop runs for i = 0, 1
					// and 2 and fills a JsonEvent[3]. A null element casts to a null Hashtable and
					// is passed on unchanged.
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, aide and events. Each key is checked on its own, so any subset may be
		/// present, and an absent one only nulls its own field.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out BuyAide.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new BuyAide.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["aide"])
			{
				obj.aide = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["aide"], out obj.aide);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, aide, item and events. Lookups are independent, so the order of the blocks
		/// does not change the result. It only decides which fields are already filled if a later
		/// cast throws.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out UpgradeAide.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new UpgradeAide.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["aide"])
			{
				obj.aide = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["aide"], out obj.aide);
			}
			if (null == _h ["item"])
			{
				obj.item = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["item"], out obj.item);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force and aide, plus medals as a flat list of strings instead of nested objects.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetAideMedals.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetAideMedals.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["aide"])
			{
				obj.aide = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["aide"], out obj.aide);
			}
			if (null == _h ["medals"])
			{
				obj.medals = null;
			}
			else
			{
				// Medals are copied as raw values, not parsed, so each element must already be a
				// string or null. The direct cast throws InvalidCastException for a number or a
				// nested object, while a null element stays null.
				object[] new_obj = (object[])_h ["medals"];
				obj.medals = new System.String[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
				obj.medals[i] = (System.String) new_obj[i];
				}
			}
		}
		/// <summary>
		/// Reads force, aide and events, the same keys as BuyAide.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out AwardAideMedal.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new AwardAideMedal.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["aide"])
			{
				obj.aide = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["aide"], out obj.aide);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, item, reward and events. The reward object goes to the overload matching
		/// the reward field's type, and SetOption, ApplyLadderHistory and DeleteLadderHistory read
		/// their reward the same way.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out MixItem.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new MixItem.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["item"])
			{
				obj.item = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["item"], out obj.item);
			}
			if (null == _h ["reward"])
			{
				obj.reward = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["reward"], out obj.reward);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, the updated unit object and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out ChangeUnitTargetWeight.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new ChangeUnitTargetWeight.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["unit"])
			{
				obj.unit = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["unit"], out obj.unit);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Unlike most responses here, this one has no force key. It carries account, reward and
		/// events, with account handled in the same way as in ConvertGuest.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out SetOption.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new SetOption.Response ();
			if (null == _h ["account"])
			{
				obj.account = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["account"], out obj.account);
			}
			if (null == _h ["reward"])
			{
				obj.reward = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["reward"], out obj.reward);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, aide, item and events, the same keys as UpgradeAide.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out RemoveAideMedal.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new RemoveAideMedal.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["aide"])
			{
				obj.aide = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["aide"], out obj.aide);
			}
			if (null == _h ["item"])
			{
				obj.item = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["item"], out obj.item);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, the resulting building object and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out MixBuilding.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new MixBuilding.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["building"])
			{
				obj.building = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["building"], out obj.building);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads the player's force, the field, the opposing force and rating, a random_seed and
		/// events. The seed is the only scalar key.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out FindLadderEnemy.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new FindLadderEnemy.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["field"])
			{
				obj.field = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["field"], out obj.field);
			}
			if (null == _h ["enemy_force"])
			{
				obj.enemy_force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["enemy_force"], out obj.enemy_force);
			}
			if (null == _h ["enemy_rating"])
			{
				obj.enemy_rating = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["enemy_rating"], out obj.enemy_rating);
			}
			// The seed goes through ToString and then int.Parse, so any value whose text is an
			// integer works, such as 42 or "42". An absent key gives 0. Text outside the int range
			// throws OverflowException, and fractional text such as 1.5 throws FormatException.
			obj.random_seed = null != _h ["random_seed"] ? int.Parse (_h ["random_seed"].ToString ()) : 0;
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads only a seasons array. Each element goes to the Season overload that follows, so a
		/// null element becomes a null slot.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetLadderSeasons.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetLadderSeasons.Response ();
			if (null == _h ["seasons"])
			{
				obj.seasons = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["seasons"];
				obj.seasons = new GetLadderSeasons.Season [new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.seasons[i]);
				}
			}
		}
		/// <summary>
		/// Builds one season entry from flat scalar keys, with no nested objects.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetLadderSeasons.Season obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetLadderSeasons.Season ();
			// String fields are cast directly, not converted. A non-string value, such as a number
			// sent for id, throws InvalidCastException instead of becoming text.
			obj.id = null != _h ["id"] ? ((System.String)_h ["id"]) : null;
			obj.name = null != _h ["name"] ? ((System.String)_h ["name"]) : null;
			obj.order = null != _h ["order"] ? int.Parse (_h ["order"].ToString ()) : 0;
			// The start and end dates stay as the server's strings and are not parsed into date
			// values here.
			obj.start_date = null != _h ["start_date"] ? ((System.String)_h ["start_date"]) : null;
			obj.end_date = null != _h ["end_date"] ? ((System.String)_h ["end_date"]) : null;
			// bool.Parse accepts True or False in any letter case, with surrounding spaces
			// allowed. A boolean value, whose text is True or False, and the string "true" both
			// work, while "1" or "yes" throws FormatException. An absent key gives false.
			obj.current = null != _h ["current"] ? bool.Parse (_h ["current"].ToString ()) : false;
		}
		/// <summary>
		/// Reads only the rankings array. Each element goes to the LeaderboardItem overload below,
		/// and the output keeps the server's order.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetLadderLeaderboard.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetLadderLeaderboard.Response ();
			if (null == _h ["rankings"])
			{
				obj.rankings = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["rankings"];
				obj.rankings = new GetLadderLeaderboard.LeaderboardItem [new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.rankings[i]);
				}
			}
		}
		/// <summary>
		/// Builds one leaderboard row. Every numeric key defaults to 0 and every string key to null
		/// when absent, so a missing score reads as a score of 0.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetLadderLeaderboard.LeaderboardItem obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetLadderLeaderboard.LeaderboardItem ();
			obj.user_id = null != _h ["user_id"] ? ((System.String)_h ["user_id"]) : null;
			obj.nickname = null != _h ["nickname"] ? ((System.String)_h ["nickname"]) : null;
			obj.level = null != _h ["level"] ? int.Parse (_h ["level"].ToString ()) : 0;
			obj.fame_level = null != _h ["fame_level"] ? int.Parse (_h ["fame_level"].ToString ()) : 0;
			obj.nationality = null != _h ["nationality"] ? ((System.String)_h ["nationality"]) : null;
			obj.score = null != _h ["score"] ? int.Parse (_h ["score"].ToString ()) : 0;
			// ranking is read as an integer and rank as a string. They are separate keys, so one
			// can be present without the other.
			obj.ranking = null != _h ["ranking"] ? int.Parse (_h ["ranking"].ToString ()) : 0;
			obj.rank = null != _h ["rank"] ? ((System.String)_h ["rank"]) : null;
			obj.group = null != _h ["group"] ? int.Parse (_h ["group"].ToString ()) : 0;
		}
		/// <summary>
		/// Reads only the history array, with each element going to the LadderHistory overload
		/// below.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetLadderHistory.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetLadderHistory.Response ();
			if (null == _h ["history"])
			{
				obj.history = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["history"];
				obj.history = new GetLadderHistory.LadderHistory [new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.history[i]);
				}
			}
		}
		/// <summary>
		/// Builds one ladder history record. Its scalars are parsed inline, and the attacker and
		/// defender sub-objects are delegated by their declared types.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetLadderHistory.LadderHistory obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetLadderHistory.LadderHistory ();
			obj.version = null != _h ["version"] ? ((System.String)_h ["version"]) : null;
			obj.id = null != _h ["id"] ? ((System.String)_h ["id"]) : null;
			obj.status = null != _h ["status"] ? ((System.String)_h ["status"]) : null;
			// This uses the same seed rule as FindLadderEnemy: integer text is parsed, and an
			// absent key gives 0.
			obj.random_seed = null != _h ["random_seed"] ? int.Parse (_h ["random_seed"].ToString ()) : 0;
			if (null == _h ["attacker"])
			{
				obj.attacker = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["attacker"], out obj.attacker);
			}
			if (null == _h ["defender"])
			{
				obj.defender = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["defender"], out obj.defender);
			}
			// created is held as an int, so text above 2147483647 throws OverflowException and
			// stops the rest of the record from being read.
			obj.created = null != _h ["created"] ? int.Parse (_h ["created"].ToString ()) : 0;
			obj.applied = null != _h ["applied"] ? bool.Parse (_h ["applied"].ToString ()) : false;
			obj.max_turn = null != _h ["max_turn"] ? int.Parse (_h ["max_turn"].ToString ()) : 0;
		}
		/// <summary>
		/// Reads force, a history list, reward, rating and events. The history entries reuse the
		/// GetLadderHistory.LadderHistory overload, so both responses build identical record
		/// objects.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out ApplyLadderHistory.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new ApplyLadderHistory.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["history"])
			{
				obj.history = null;
			}
			else
			{
				// new_obj is declared again for events further down. Each declaration lives in its
				// own else block, so the two do not clash.
				object[] new_obj = (object[])_h ["history"];
				obj.history = new GetLadderHistory.LadderHistory [new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.history[i]);
				}
			}
			if (null == _h ["reward"])
			{
				obj.reward = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["reward"], out obj.reward);
			}
			if (null == _h ["rating"])
			{
				obj.rating = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["rating"], out obj.rating);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, reward and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out DeleteLadderHistory.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new DeleteLadderHistory.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["reward"])
			{
				obj.reward = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["reward"], out obj.reward);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads only force and events. The same two keys make up UpdateCorpsField, LeaveCorps and
		/// DisabandCorps.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out UpdateLadderField.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new UpdateLadderField.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads only account and force, with no events list, so the events handling used elsewhere
		/// is absent here.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out ConvertGuest.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new ConvertGuest.Response ();
			if (null == _h ["account"])
			{
				obj.account = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["account"], out obj.account);
			}
		if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
		}
		/// <summary>
		/// Reads force and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out UpdateCorpsField.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new UpdateCorpsField.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads the corps_field object and events, with no force snapshot.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetCorpsField.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetCorpsField.Response ();
			if (null == _h ["corps_field"])
			{
				obj.corps_field = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["corps_field"], out obj.corps_field);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, a missions array and events. Missions use the same copy loop as events, but
		/// each slot goes to the overload for JsonAchievement.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out AccumulatePlaytime.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new AccumulatePlaytime.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["missions"])
			{
				obj.missions = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["missions"];
				obj.missions = new JsonAchievement[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.missions [i]);
				}
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads both sides' corps forces, the corps_field, the player's force, a random_seed and
		/// events. The seed follows the same parse and default-to-0 rule as in FindLadderEnemy.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out FindCorpsEnemy.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new FindCorpsEnemy.Response ();
			if (null == _h ["my_corps_force"])
			{
				obj.my_corps_force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["my_corps_force"], out obj.my_corps_force);
			}
			if (null == _h ["enemy_corps_force"])
			{
				obj.enemy_corps_force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["enemy_corps_force"], out obj.enemy_corps_force);
			}
			if (null == _h ["corps_field"])
			{
				obj.corps_field = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["corps_field"], out obj.corps_field);
			}
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			obj.random_seed = null != _h ["random_seed"] ? int.Parse (_h ["random_seed"].ToString ()) : 0;
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads a single integer. An absent corps_score gives 0, and non-integer text throws
		/// FormatException.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetCorpsScore.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetCorpsScore.Response ();
			obj.corps_score = null != _h ["corps_score"] ? int.Parse (_h ["corps_score"].ToString ()) : 0;
		}
		/// <summary>
		/// Reads the corps object and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetCorps.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetCorps.Response ();
			if (null == _h ["corps"])
			{
				obj.corps = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["corps"], out obj.corps);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads the new corps object, force and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out CreateCorps.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new CreateCorps.Response ();
			if (null == _h ["corps"])
			{
				obj.corps = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["corps"], out obj.corps);
			}
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force, item, a buildings array and events. Each building slot goes to the overload
		/// for JsonBuilding, so a zero-length array and an absent key give different results.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out UseVIP.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new UseVIP.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["item"])
			{
				obj.item = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["item"], out obj.item);
			}
			if (null == _h ["buildings"])
			{
				obj.buildings = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["buildings"];
				obj.buildings = new JsonBuilding[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.buildings [i]);
				}
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads the updated corps object and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out TransferCommander.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new TransferCommander.Response ();
			if (null == _h ["corps"])
			{
				obj.corps = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["corps"], out obj.corps);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out LeaveCorps.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new LeaveCorps.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads the updated corps object and events, the same keys as TransferCommander.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out ExpelCorps.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new ExpelCorps.Response ();
			if (null == _h ["corps"])
			{
				obj.corps = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["corps"], out obj.corps);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads force and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out DisabandCorps.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new DisabandCorps.Response ();
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads a corps_history array of JsonCorpsHistory entries, then force and events.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetCorpsHistory.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetCorpsHistory.Response ();
			if (null == _h ["corps_history"])
			{
				obj.corps_history = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["corps_history"];
				obj.corps_history = new JsonCorpsHistory[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.corps_history [i]);
				}
			}
			if (null == _h ["force"])
			{
				obj.force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["force"], out obj.force);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}
		/// <summary>
		/// Reads the corps_force object and events, with no player force snapshot.
		/// </summary>
		public static void Parse (System.Collections.Hashtable _h, out GetCorpsForce.Response obj)
		{
			if (null == _h)
			{
				obj = null;
				return;
			}
			obj = new GetCorpsForce.Response ();
			if (null == _h ["corps_force"])
			{
				obj.corps_force = null;
			}
			else
			{
				Parse ((System.Collections.Hashtable)_h ["corps_force"], out obj.corps_force);
			}
			if (null == _h ["events"])
			{
				obj.events = null;
			}
			else
			{
				object[] new_obj = (object[])_h ["events"];
				obj.events = new JsonEvent[new_obj.Length];
				for(int i = 0;new_obj.Length > i; i++)
				{
					Parse ((System.Collections.Hashtable)new_obj[i], out obj.events [i]);
				}
			}
		}

		#endregion
	}
}
