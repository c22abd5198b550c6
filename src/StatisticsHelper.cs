/*
 * Turns the current player's state into analytics payloads and sends them as named events through
 * Kochava.FireEvent. Most FireEvent_ methods start from MakeHeader, which snapshots level,
 * balances, rank name, PvP score and unit counts from Mode.abs_me into a Hashtable. They then add
 * their own keys, serialize the table with toJson and fire it. The launch and loading events skip
 * the header. Each FireEvent_ method catches its own exceptions and logs a warning only when
 * DebugHelper.enableLog is set, so a failure never reaches the caller. Static fields keep reroll
 * tallies and a Facebook login flag between calls, and User_Levelup runs as a coroutine that waits
 * for coalition season data before it fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class StatisticsHelper {
	
	/// <summary>
	/// Running sum of coin amounts passed to SetReroll with aide false. A call with coin of zero or
	/// less resets it to 0.
	/// </summary>
	private static int reroll_coin;
	
	/// <summary>
	/// Number of positive-coin SetReroll calls with aide false since the last reset.
	/// </summary>
	private static int reroll_number;
	
	/// <summary>
	/// Aide counterpart of reroll_coin, updated only when SetReroll gets aide true.
	/// </summary>
	private static int aide_reroll_coin;
	
	/// <summary>
	/// Aide counterpart of reroll_number, counting positive-coin aide calls since the last reset.
	/// </summary>
	private static int aide_reroll_number;
	
	/// <summary>
	/// Set by SetLoginFacebook, cleared by SendGuestFacebookEvent and read by SendLoginEvent.
	/// </summary>
	private static bool login_facebook;
	
	public StatisticsHelper()
	{
	}
	
	static StatisticsHelper()
	{
	}
	
	/// <summary>
	/// Maps each recognized key to the matching field of Mode.abs_me.force and skips unknown keys.
	/// For example, ["PLAYER_LEVEL","FOO","BALANCE_GOLD"] yields {PLAYER_LEVEL: level,
	/// BALANCE_GOLD: coin}. A repeated key makes Hashtable.Add throw. That exception is caught, and
	/// the table is returned with only the entries added before it. A null array is also caught and
	/// gives an empty table.
	/// </summary>
	public static Hashtable MakeHash(string[] hKeys)
	{
		Hashtable table = new Hashtable();
		try
		{
			for (int i = 0; i < hKeys.Length; i++)
			{
				string param = hKeys[i];
				// The nested negated tests form one chain: BALANCE_WARBOND→cash,
				// BALANCE_GOLD→coin, PLAYER_LEVEL→level, PLAYER_FACTION→nationality,
				// POP_LIMIT→leadership_max, POP_CURRENT→leadership.
				if (!("BALANCE_WARBOND" == param))
				{
					if (!("BALANCE_GOLD" == param))
					{
						if (!("PLAYER_LEVEL" == param))
						{
							if (!("PLAYER_FACTION" == param))
							{
								if (!("POP_LIMIT" == param))
								{
									if (!("POP_CURRENT" == param))
									{
										// A key that matches none of the six names adds nothing.
										continue;
									}
									table.Add(param, Mode.abs_me.force.leadership);
								}
								else
								{
									table.Add(param, Mode.abs_me.force.leadership_max);
								}
							}
							else
							{
								table.Add(param, Mode.abs_me.force.nationality);
							}
						}
						else
						{
							table.Add(param, Mode.abs_me.force.level);
						}
					}
					else
					{
						table.Add(param, Mode.abs_me.force.coin);
					}
				}
				else
				{
					table.Add(param, Mode.abs_me.force.cash);
				}
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
		return table;
	}
	
	/// <summary>
	/// Returns the level as text for "PLAYER_LEVEL" and Util_ServerValue.vip_level for
	/// "PLAYER_LEVELVIP". Any other name gets an empty string, and so does any exception.
	/// </summary>
	public static string MakeParamValue(string pName)
	{
		string str;
		try
		{
			str = string.Empty;
			if (!("PLAYER_LEVEL" == pName))
			{
				if ("PLAYER_LEVELVIP" == pName)
				{
					str = Util_ServerValue.vip_level;
				}
			}
			else
			{
				// Concatenating with an empty string converts the numeric level to its string
				// form.
				str = string.Concat(string.Empty, Mode.abs_me.force.level);
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
			return string.Empty;
		}
		return str;
	}
	
	/// <summary>
	/// Starts from combat_status and overwrites it with each "update" event whose data Hashtable
	/// has kind "Combat", so the last matching event wins. An exception, such as a null events
	/// array, is caught and returns whatever combat holds at that point.
	/// </summary>
	public static JsonCombatStatus GetCombat(JsonCombatStatus combat_status, JsonEvent[] events)
	{
		JsonCombatStatus combat = combat_status;
		try
		{
			for (int i = 0; i < events.Length; i++)
			{
				JsonEvent jevent = events[i];
				if (DebugHelper.enableLog)
				{
					Debug.Log(string.Concat("  event:", jevent.type));
				}
				// Events whose data is not a Hashtable are skipped without error.
				Hashtable jdata = jevent.data as Hashtable;
				if (jdata == null)
				{
					continue;
				}
				if (jevent.type == "update")
				{
					// A missing or non-string kind reads as null through the "as" cast and is
					// skipped.
					if (string.IsNullOrEmpty(jdata["kind"] as string))
					{
						continue;
					}
					if (jdata["kind"] as string == "Combat")
					{
						UT.JSON.Loader.Parse(jdata, out combat);
					}
				}
			}
			// The current combat is used only when nothing was parsed and combat_status was null.
			// A non-null combat_status is never replaced by this fallback.
			if (combat == null && Mode.CurrentCombat != null && Mode.CurrentCombat.Type != null)
			{
				combat = Mode.CurrentCombat.jvalue_;
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
		return combat;
	}
	
	/// <summary>
	/// Fills both outputs with the same fixed label for ladder, invasion, defense and corps
	/// combats. The flags are tested in that order, so the first true flag wins. Any other combat
	/// is looked up by combat_type in Mode.meta.combatTypes. If the type is found, cname becomes
	/// the name of the achievement that completes that combat type. The method returns false when
	/// the type is unknown or an exception occurs.
	/// </summary>
	public static bool GetCombatName(JsonCombatStatus combat, out string ctype, out string cname)
	{
		ctype = string.Empty;
		cname = string.Empty;
		try
		{
			if (combat.isLadder)
			{
				ctype = "War Game";
				cname = ctype;
				return true;
			}
			if (combat.isInvasion)
			{
				ctype = "PVP Attack";
				cname = ctype;
				return true;
			}
			if (combat.isDefense)
			{
				ctype = "PVP Defense";
				cname = ctype;
				return true;
			}
			if (combat.isCorpsCombat)
			{
				ctype = "Coalition Battle";
				cname = ctype;
				return true;
			}
			JsonCombatType jsonCombatType;
			if (Mode.meta.combatTypes.TryGetValue(combat.combat_type, out jsonCombatType))
			{
				string achievementName = string.Empty;
				// Achievements are visited in SortedDictionary key order, so the first achievement
				// by key that has a matching condition supplies the name.
				SortedDictionary<string, JsonAchievementType>.ValueCollection.Enumerator enumerator = Mode.meta.achievementTypes.Values.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						JsonAchievementType jsonAchievementType = enumerator.Current;
						JsonAchievementConditionType[] conditions = jsonAchievementType.conditions;
						int index = 0;
						while (index < conditions.Length)
						{
							JsonAchievementConditionType tcondition = conditions[index];
							if ("complete-combat" == tcondition.category)
							{
								// A target such as "CombatType c12" splits into
								// ["CombatType","c12"], and the second token is compared with the
								// combat type id. A target of just "CombatType" throws on
								// targets[1], which the outer catch turns into a false result.
								string[] targets = tcondition.target.Split(new char[] { ' ' });
								if ("CombatType" == targets[0])
								{
									if (jsonCombatType.id == targets[1])
									{
										achievementName = jsonAchievementType.name;
									}
								}
							}
							// Once a name is found, the inner loop stops, and the check below also
							// ends the outer loop.
							if (string.IsNullOrEmpty(achievementName))
							{
								index++;
							}
							else
							{
								break;
							}
						}
						if (!string.IsNullOrEmpty(achievementName))
						{
							break;
						}
					}
				}
				finally
				{
					enumerator.Dispose();
				}
				// Total-war combats become "Siege" and category "campaign" becomes "Campaign",
				// both named after the found achievement. cname stays empty if no achievement
				// matched.
				if (combat.isTotalWar)
				{
					ctype = "Siege";
					cname = achievementName;
				}
				else if ("campaign" == combat.category)
				{
					ctype = "Campaign";
					cname = achievementName;
				}
				else
				{
					// This log is not gated by DebugHelper.enableLog. ctype and cname stay empty
					// here, yet the method still returns true below.
					Debug.LogError(string.Concat("Not Defined : ", combat.combat_type));
				}
				return true;
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
			return false;
		}
		return false;
	}
	
	public static void SendMysteryEvent(string opened)
	{
	}
	
	public static void SendLItemGetEvent(string opened)
	{
	}
	
	public static void SendRewardEvent(JsonRewardType jrt, Delegate.VoidString callback)
	{
	}
	
	public static void SendExchangeCashEvent(int cash_spend, string pname)
	{
	}
	
	/// <summary>
	/// A positive coin adds to the chosen tally and bumps its count, while zero or less resets both
	/// values of that tally. For example, (5,false), (5,false) leaves reroll_coin 10 and
	/// reroll_number 2, and a following (0,false) sets both back to 0.
	/// </summary>
	public static void SetReroll(int coin, bool aide)
	{
		if (!aide)
		{
			if (0 >= coin)
			{
				reroll_coin = 0;
				reroll_number = 0;
			}
			else
			{
				StatisticsHelper.reroll_coin = StatisticsHelper.reroll_coin + coin;
				StatisticsHelper.reroll_number = StatisticsHelper.reroll_number + 1;
			}
		}
		else if (0 >= coin)
		{
			aide_reroll_coin = 0;
			aide_reroll_number = 0;
		}
		else
		{
			StatisticsHelper.aide_reroll_coin = StatisticsHelper.aide_reroll_coin + coin;
			StatisticsHelper.aide_reroll_number = StatisticsHelper.aide_reroll_number + 1;
		}
	}
	
	public static void SendAwardMedalEvent(string medalID)
	{
	}
	
	public static void SendAideAwardMedalEvent(string medalID)
	{
	}
	
	public static void SendDailyRewardEvent(JsonAccount account)
	{
	}
	
	/// <summary>
	/// Marks the session as a Facebook login for SendLoginEvent.
	/// </summary>
	public static void SetLoginFacebook()
	{
		login_facebook = true;
	}
	
	public static void SendLoginEvent()
	{
		if (login_facebook)
		{
		}
	}
	
	/// <summary>
	/// Clears the Facebook login flag set by SetLoginFacebook.
	/// </summary>
	public static void SendGuestFacebookEvent()
	{
		login_facebook = false;
	}
	
	/// <summary>
	/// Coroutine that adds "coalitionScore" to ht and fires the event under key. On every path the
	/// event fires once: with "0" on timeout, with "0" when there is no current season, and
	/// otherwise from whichever RPC callback runs. ht is changed in place, so the caller should not
	/// reuse it.
	/// </summary>
	public static IEnumerator SendAddCoalitionScore(string key, Hashtable ht)
	{
		int limitCount = 60;
		// Polls every half second until the cached season list exists.
		while (CorpsHelper.GetCachedSeasonList() == null)
		{
			yield return new WaitForSeconds(0.5f);
			// The post-decrement check first succeeds when limitCount is already -1. That happens
			// on the 62nd wait, about 31 seconds, when the event goes out with a zero score.
			if (limitCount-- < 0)
			{
				ht.Add("coalitionScore", "0");
				Kochava.FireEvent(key, ht.toJson());
				yield break;
			}
		}
		// Waits one more frame after the season list appears, before reading the current season.
		yield return null;
		GetCorpsSeasons.Season season = CorpsHelper.GetCurrentSeason();
		// Without a current season there is nothing to query, so a zero score is sent.
		if (season == null)
		{
			ht.Add("coalitionScore", "0");
			Kochava.FireEvent(key, ht.toJson());
			yield break;
		}
		// The request is asynchronous. The coroutine ends a frame later without waiting, and the
		// captured ht and key are used whenever a handler runs.
		GetCorpsScore scoreRequest = new GetCorpsScore(season.id);
		Util.RPC_Send(scoreRequest, new RPCHandlers(new Delegate.MyOKHandler((object req, RPCClient client) =>
		{
			GetCorpsScore scoreResult = req as GetCorpsScore;
			// The corps score is turned into a string by concatenation, matching the string "0"
			// used on the failure paths.
			ht.Add("coalitionScore", string.Concat(string.Empty, scoreResult.response.corps_score));
			Kochava.FireEvent(key, ht.toJson());
		}), new Delegate.MyErrorHandler((object req, RPCClient client) =>
		{
			// An RPC error still fires the event, so a score failure does not lose the level-up
			// report.
			ht.Add("coalitionScore", "0");
			Kochava.FireEvent(key, ht.toJson());
		})));
		yield return null;
	}
	
	/// <summary>
	/// Builds the common player fields that most events send. If a lookup fails partway, for
	/// instance when Mode.abs_me is null, the exception is caught. The table is then returned with
	/// only the keys added before the failure.
	/// </summary>
	public static Hashtable MakeHeader()
	{
		Hashtable table = new Hashtable();
		try
		{
			// "0" is sent as the rank name when no rank info is found for the player's rank.
			string rankName = "0";
			// A player without a rank is reported under the ladder's default rank.
			string rank = (Mode.abs_me.force.rank == null ? Util_ServerValue.Ladder.DefaultRank : Mode.abs_me.force.rank);
			JsonRankInfo jsonRankInfo = Util.GetJsonRankInfo(rank);
			if (jsonRankInfo != null)
			{
				rankName = jsonRankInfo.name;
			}
			table.Add("playerLevel", Mode.abs_me.force.level);
			table.Add("currentFameLevel", Mode.abs_me.force.fame_level);
			table.Add("warBondsBalance", Mode.abs_me.force.cash);
			table.Add("goldBalance", Mode.abs_me.force.coin);
			table.Add("fuelBalance", Mode.abs_me.force.fuel);
			table.Add("energyBalance", Mode.abs_me.force.energy);
			table.Add("suppliesBalance", Mode.abs_me.force.supply);
			table.Add("rankedPvPRank", rankName);
			table.Add("raidPvPScore", Mode.abs_me.force.pvp_score);
			table.Add("totalUnitsOwned", Mode.abs_me.units.Count);
			// Counts units per unit_type, but only the number of distinct types is sent. For
			// example, units of types tank, tank and infantry give totalUnitsOwned 3 and
			// totalUnitTypesOwned 2.
			Dictionary<string, int> unitTypes = new Dictionary<string, int>();
			SortedDictionary<int, JsonUnit>.ValueCollection.Enumerator enumerator = Mode.abs_me.units.Values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					JsonUnit junit = enumerator.Current;
					if (!unitTypes.ContainsKey(junit.unit_type))
					{
						unitTypes.Add(junit.unit_type, 1);
					}
					else
					{
						unitTypes[junit.unit_type] = unitTypes[junit.unit_type] + 1;
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			table.Add("totalUnitTypesOwned", unitTypes.Count);
			// Only nationality "us" maps to "Allies". Every other value, null included, maps to
			// "Axis".
			table.Add("playerFaction", (!("us" == Mode.abs_me.force.nationality) ? "Axis" : "Allies"));
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
		return table;
	}
	
	/// <summary>
	/// Serializes the header for events with no extra fields. MakeHeader already handles its own
	/// lookup errors, so a failure here comes from toJson and makes the literal "error" the
	/// payload.
	/// </summary>
	private static string MakeHeaderString()
	{
		Hashtable table;
		string json;
		try
		{
			table = StatisticsHelper.MakeHeader();
			json = table.toJson();
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
			return "error";
		}
		return json;
	}
	
	/// <summary>
	/// Template for most senders below: header first, then event keys, then toJson and fire. Event
	/// keys must differ from header keys, or Hashtable.Add throws and the event is not sent.
	/// </summary>
	public static void FireEvent_IAP_Purchase(string purchasedProduct)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("purchasedProduct", purchasedProduct);
			string json = table.toJson();
			Kochava.FireEvent("IAP_Purchase", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Battle_Begin(string battleType, string battleBegan, string battleDifficulty)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("battleType", battleType);
			table.Add("battleBegan", battleBegan);
			table.Add("battleDifficulty", battleDifficulty);
			string json = table.toJson();
			Kochava.FireEvent("Battle_Begin", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// Adds ten battle fields to the header. battleCompleted is sent unchanged, and the shortened
	/// str is used only in the unconditional log line.
	/// </summary>
	public static void FireEvent_Battle_Complete(string battleType, string battleCompleted, string battleGrade, string battleScore, string battleAttemptInTurns, string battleResult, string battleStrategyUsed, string supportUsed, string unitsUsed, string battleDifficulty)
	{
		try
		{
			string str = battleCompleted;
			// For a value containing "ger-", the character at index 4 is taken. For example,
			// "ger-7" gives "7". A value shorter than five characters makes Substring throw, and a
			// null value makes Contains throw. In both cases the catch below skips the event.
			if (str.Contains("ger-"))
			{
				str = str.Substring(4, 1);
			}
			Debug.Log(string.Concat("---------------------------------------------", str));
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("battleType", battleType);
			table.Add("battleCompleted", battleCompleted);
			table.Add("battleGrade", battleGrade);
			table.Add("battleScore", battleScore);
			table.Add("battleAttemptInTurns", battleAttemptInTurns);
			table.Add("battleResult", battleResult);
			table.Add("battleStrategyUsed", battleStrategyUsed);
			table.Add("supportUsed", supportUsed);
			table.Add("unitsUsed", unitsUsed);
			table.Add("battleDifficulty", battleDifficulty);
			string json = table.toJson();
			Kochava.FireEvent("Battle_Complete", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// The header is captured now, so the balances reflect call time even though the event fires
	/// later from the coroutine with the coalition score added.
	/// </summary>
	public static void FireEvent_User_Levelup()
	{
		try
		{
			Util.StartCoroutine(StatisticsHelper.SendAddCoalitionScore("User_Levelup", StatisticsHelper.MakeHeader()));
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Energy_Earn(string energyEarnSource, string energyEarnAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("energyEarnSource", energyEarnSource);
			table.Add("energyEarnAmount", energyEarnAmount);
			string json = table.toJson();
			Kochava.FireEvent("Energy_Earn", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Energy_Spend(string energySpendSource, string energySpendAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("energySpendSource", energySpendSource);
			table.Add("energySpendAmount", energySpendAmount);
			string json = table.toJson();
			Kochava.FireEvent("Energy_Spend", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Gold_Earn(string goldEarnSource, string goldEarnAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("goldEarnSource", goldEarnSource);
			table.Add("goldEarnAmount", goldEarnAmount);
			string json = table.toJson();
			Kochava.FireEvent("Gold_Earn", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// Unlike the earn methods, the amount here is an int, so the table holds a number rather than
	/// text.
	/// </summary>
	public static void FireEvent_Gold_Spend(string goldPurchasedItem, int goldSpendAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("goldPurchasedItem", goldPurchasedItem);
			table.Add("goldSpendAmount", goldSpendAmount);
			string json = table.toJson();
			Kochava.FireEvent("Gold_Spend", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_WarBonds_Earn(string warBondsEarnSource, string warBondsEarnAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("warBondsEarnSource", warBondsEarnSource);
			table.Add("warBondsEarnAmount", warBondsEarnAmount);
			string json = table.toJson();
			Kochava.FireEvent("WarBonds_Earn", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// The spend amount is an int, as in FireEvent_Gold_Spend.
	/// </summary>
	public static void FireEvent_WarBonds_Spend(string warBondsPurchasedProduct, int warBondsSpendAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("warBondsPurchasedProduct", warBondsPurchasedProduct);
			table.Add("warBondsSpendAmount", warBondsSpendAmount);
			string json = table.toJson();
			Kochava.FireEvent("WarBonds_Spend", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Fuel_Earn(string fuelEarnSource, string fuelEarnAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("fuelEarnSource", fuelEarnSource);
			table.Add("fuelEarnAmount", fuelEarnAmount);
			string json = table.toJson();
			Kochava.FireEvent("Fuel_Earn", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Fuel_Spend(string fuelPurchasedProduct, string fuelSpendAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("fuelPurchasedProduct", fuelPurchasedProduct);
			table.Add("fuelSpendAmount", fuelSpendAmount);
			string json = table.toJson();
			Kochava.FireEvent("Fuel_Spend", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Supplies_Earn(string suppliesEarnSource, string suppliesEarnAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("suppliesEarnSource", suppliesEarnSource);
			table.Add("suppliesEarnAmount", suppliesEarnAmount);
			string json = table.toJson();
			Kochava.FireEvent("Supplies_Earn", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Supplies_Spend(string suppliesPurchasedProduct, string suppliesSpendAmount)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("suppliesPurchasedProduct", suppliesPurchasedProduct);
			table.Add("suppliesSpendAmount", suppliesSpendAmount);
			string json = table.toJson();
			Kochava.FireEvent("Supplies_Spend", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// Fires only when account.vip_data is non-empty, and parses that data as JSON. Its
	/// "bonus_count" is sent as the reward number. Its "bonus_occur" list of product ids is turned
	/// into product names.
	/// </summary>
	public static void FireEvent_DailyReward_Collect(JsonAccount account)
	{
		try
		{
			string vip_data = account.vip_data;
			if (!string.IsNullOrEmpty(vip_data))
			{
				Hashtable table = UT.JSON.Parser.ParseJSON(vip_data);
				// A missing key gives null, but a non-string value makes the cast throw, which
				// skips the event.
				string bonusCount = (string)table["bonus_count"];
				string bonus_occur = (string)table["bonus_occur"];
				string rewardItems = string.Empty;
				if (!string.IsNullOrEmpty(bonus_occur))
				{
					// Ids are split on commas, and each known id appends its product name plus a
					// trailing comma. For example, "p1,p9" with only p1 known as A gives "A,".
					// Unknown ids add nothing.
					string[] productIds = bonus_occur.Split(new char[] { ',' });
					for (int i = 0; i < productIds.Length; i++)
					{
						string productId = productIds[i];
						JsonProductType jsonProductType = null;
						if (Mode.meta.productTypes.TryGetValue(productId, out jsonProductType))
						{
							string[] parts = new string[] { rewardItems, jsonProductType.name, "," };
							rewardItems = string.Concat(parts);
						}
					}
				}
				Hashtable hashtable = StatisticsHelper.MakeHeader();
				hashtable.Add("dailyRewardNumber", bonusCount);
				hashtable.Add("dailyRewardItem", rewardItems);
				string json = hashtable.toJson();
				Kochava.FireEvent("DailyReward_Collect", json);
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// The mission type is "Event" when isEvent is set. Otherwise it is "Daily" when the mission's
	/// achievement type has a non-empty daily array, and "Normal" if not. A failed mission or
	/// achievement lookup is caught and no event is sent. The mission id is sent under the key
	/// "dailyRewardItem".
	/// </summary>
	public static void FireEvent_Mission_Complete(bool isEvent, string id)
	{
		try
		{
			string missionType = "Normal";
			if (isEvent)
			{
				missionType = "Event";
			}
			else
			{
				string achievementType = Mode.abs_me.missions[id].achievement_type;
				if (Mode.meta.achievementTypes[achievementType].daily.Length > 0)
				{
					missionType = "Daily";
				}
			}
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("missionType", missionType);
			table.Add("dailyRewardItem", id);
			string json = table.toJson();
			Kochava.FireEvent("Mission_Complete", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Unit_Acquire(string acquiredUnit, string acquisitionMethod)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("acquiredUnit", acquiredUnit);
			table.Add("acquisitionMethod", acquisitionMethod);
			string json = table.toJson();
			Kochava.FireEvent("Unit_Acquire", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Unit_MedalReroll(string rollType, string rollUnitType)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("rollType", rollType);
			table.Add("rollUnitType", rollUnitType);
			string json = table.toJson();
			Kochava.FireEvent("Unit_MedalReroll", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Unit_Rename(string unitType)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("unitType", unitType);
			string json = table.toJson();
			Kochava.FireEvent("Unit_Rename", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Aide_Appoint(string selectedAide)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("selectedAide", selectedAide);
			string json = table.toJson();
			Kochava.FireEvent("Aide_Appoint", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// Sends only the header string, which is "error" when serialization failed. The Facebook,
	/// raid-retaliate and coalition events below follow the same form.
	/// </summary>
	public static void FireEvent_Aide_MedalReroll()
	{
		try
		{
			Kochava.FireEvent("Aide_MedalReroll", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Facebook_VisitFriend()
	{
		try
		{
			Kochava.FireEvent("Facebook_VisitFriend", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Facebook_InviteFriend()
	{
		try
		{
			Kochava.FireEvent("Facebook_InviteFriend", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Facebook_Share()
	{
		try
		{
			Kochava.FireEvent("Facebook_Share", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Facebook_Login()
	{
		try
		{
			Kochava.FireEvent("Facebook_Login", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Raid_Retaliate()
	{
		try
		{
			Kochava.FireEvent("Raid_Retaliate", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// The key is written in snake case, "search_result", unlike most camelCase header and event
	/// keys.
	/// </summary>
	public static void FireEvent_Raid_SearchResult(string searchresult)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("search_result", searchresult);
			string json = table.toJson();
			Kochava.FireEvent("Raid_SearchResult", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Coalition_Join()
	{
		try
		{
			Kochava.FireEvent("Coalition_Join", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Coalition_Leave()
	{
		try
		{
			Kochava.FireEvent("Coalition_Leave", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Coalition_Chat()
	{
		try
		{
			Kochava.FireEvent("Coalition_Chat", StatisticsHelper.MakeHeaderString());
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// Sends all three collected amounts in one event rather than one event per resource.
	/// </summary>
	public static void FireEvent_Collect_Resource(string goldCollected, string fuelCollected, string suppliesCollected)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("goldCollected", goldCollected);
			table.Add("fuelCollected", fuelCollected);
			table.Add("suppliesCollected", suppliesCollected);
			string json = table.toJson();
			Kochava.FireEvent("Collect_Resource", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Achievement_Earn(string earnedAchievement)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("earnedAchievement", earnedAchievement);
			string json = table.toJson();
			Kochava.FireEvent("Achievement_Earn", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Tutorial_Complete(string result)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("complete_method", result);
			string json = table.toJson();
			Kochava.FireEvent("Tutorial_Complete", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Tutorial_Begin(string result)
	{
		try
		{
			Hashtable table = StatisticsHelper.MakeHeader();
			table.Add("begin_method", result);
			string json = table.toJson();
			Kochava.FireEvent("Tutorial_Begin", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// Carries only "result_method", with no player header, and fires under the name "Launch". The
	/// loading, title screen and title login senders below share this shape with their own event
	/// names.
	/// </summary>
	public static void FireEvent_Launch_Complete(string result)
	{
		try
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("result_method", result);
			string json = hashtable.toJson();
			Kochava.FireEvent("Launch", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Datasheet_Loading(string result)
	{
		try
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("result_method", result);
			string json = hashtable.toJson();
			Kochava.FireEvent("Datasheet_Loading", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_TitleScreen_Complete(string result)
	{
		try
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("result_method", result);
			string json = hashtable.toJson();
			Kochava.FireEvent("TitleScreen_Complete", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_Assetbundle_Loading(string result)
	{
		try
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("result_method", result);
			string json = hashtable.toJson();
			Kochava.FireEvent("Assetbundle_Loading", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	public static void FireEvent_TitleLogin(string result)
	{
		try
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("result_method", result);
			string json = hashtable.toJson();
			Kochava.FireEvent("TitleLogin", json);
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(string.Concat("Statistics Error: ", e));
			}
		}
	}
	
	/// <summary>
	/// Members are numbered from 0 in declaration order, so inserting or reordering one shifts the
	/// value of every later member wherever these values are stored or compared as integers.
	/// </summary>
	public enum SourceType
	{
		None,
		Regeneration,
		EnergyBox,
		LevelUp,
		UseItem,
		SecretBox,
		CampaignBattle,
		CoalitionBattle,
		SiegeBattle,
		SecretMission,
		RaidBattle,
		RankedPvP,
		BattleStrategy,
		MissionReward,
		BattleReward,
		DailyLogin,
		Collect,
		Purchase,
		Building,
		BuyProduct,
		Research,
		Recruit,
		Expansion,
		UnitRecovery,
		UnitRescue,
		UnitRevive,
		UpgradeBuilding,
		DestroyBuilding,
		Ad,
		LadderReward,
		dayInvestment,
		InApp,
		Gold,
		Energy,
		Units,
		Gacha,
		Supplies,
		Fuel,
		BuildCompletion,
		Landscaping,
		Missionreward,
		Completingbattles,
		AllCollect,
		Raidreward
	}
}
