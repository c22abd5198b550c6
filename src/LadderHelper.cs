/*
 * Caches the ladder season list fetched over RPC and builds ladder combat definitions from an
 * opponent's force. GetCachedSeasons returns null and starts a fetch while the cache is empty or
 * older than fifteen minutes, so callers must ask again later; RefreshSeasons blocks overlapping
 * requests with a static flag that both callbacks clear. CreateCombat layers enemy units and
 * obstacles over the base from CreateCombatType, and StartDeploy feeds that into a coroutine that
 * sets the ladder flags and loads the battlefield. The remaining methods pick a side of a history,
 * find the ladder building and sum a force's score.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class LadderHelper
{
	/// <summary>
	/// Last season response; null until the first reply arrives and again after expiry. Its
	/// create_time drives the fifteen-minute refresh.
	/// </summary>
	private static GetLadderSeasons.Response cachedSeasons;
	/// <summary>
	/// True while a GetLadderSeasons request is pending; the success and error callbacks both reset
	/// it.
	/// </summary>
	private static bool isAlreadyRequestSeasons = false;

	/// <summary>
	/// Reads only the cache and never starts a fetch, so it returns null until a GetCachedSeasons
	/// call has filled it; if several seasons are flagged current, the first in list order wins.
	/// </summary>
	public static GetLadderSeasons.Season GetCurrentSeason()
	{
		if (cachedSeasons == null)
			return null;
		
		foreach (GetLadderSeasons.Season season in cachedSeasons.seasons)
		{
			if (season.current) return season;
		}
		
		return null;
	}

	public static GetLadderSeasons.Response GetCachedSeasons()
	{
		// An empty cache starts a fetch and yields null at once; the response lands in
		// cachedSeasons later.
		if (cachedSeasons == null)
		{
			RefreshSeasons();
			return null;
		}
		
		bool refresh = false;
		
		try
		{
			// Example: a response created at 10:00 is served until 10:15 and refetched after. If
			// the comparison throws, the cache is treated as stale.
			refresh = DateTime.Now > cachedSeasons.create_time.AddMinutes(15);
		}
		catch(Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogWarning(e);
			refresh = true;
		}
		
		if (refresh)
		{
			// The cache is dropped before refetching, so callers get null until the new response
			// arrives, even when a request is already pending.
			cachedSeasons = null;
			RefreshSeasons();
			return null;
		}
		
		return cachedSeasons;
	}
	
	public static void RefreshSeasons()
	{
		// 이미 다른 곳에서 요청하고 있다면,
		if(isAlreadyRequestSeasons == true)
			return;
		
		GetLadderSeasons req = new GetLadderSeasons();
		// The request object carries the parsed response, so it is cast back and its response
		// stored; a failed cast is logged and the cache is left as it was.
		Delegate.MyOKHandler ok = delegate(object _req, RPCClient _client)
		{
			isAlreadyRequestSeasons = false;
			try
			{
				GetLadderSeasons r = (GetLadderSeasons)_req;
				// 리퀘스트가 response가 되는 거임!!
				cachedSeasons = r.response;
			}
			catch (Exception e)
			{
				if (DebugHelper.enableLog) Debug.LogWarning(e);
			}
		};
		
		// Clearing the flag on error lets the next GetCachedSeasons call retry.
		Delegate.MyErrorHandler error = delegate(object _req, RPCClient _client)
		{
			isAlreadyRequestSeasons = false;
			Debug.LogError("GetLadderSeasons error");
		};

		Util.RPC_Send(req, new RPCHandlers(ok, error));
		isAlreadyRequestSeasons = true;
	}

	public static JsonCombatType CreateCombatType(string enemyID, string combatVersion, int max_turn)
	{
		// A max_turn of zero or less means the server value for this combat version is used;
		// CreateDummyCombat passes -1 to get it.
		if (max_turn <= 0)
		{
			max_turn = Util_ServerValue.Ladder.GetMaxTurn(combatVersion); 
		}
		
		JsonCombatType jct = new JsonCombatType();
		// The id is the ladder prefix followed by the enemy id, for example the prefix plus
		// "ladder_test" for the dummy combat.
		jct.id = JsonCombatType.LadderPrefix + enemyID;
		jct.name = Localization.instance.Get("LadderEditMapName");
		jct.category = "local";
		jct.mode = "kill-them-all";
		jct.mode_arg = string.Empty;
		jct.objective = Localization.instance.Get("LadderEditMapObjective");
		jct.difficulty = "normal";
		jct.terrain = "city";
		jct.combat_group_type = string.Empty;
		
		// The unit cap comes from the player's leadership server value, not from the enemy force.
		jct.max_unit = Util_ServerValue.Ladder.GetMyLeadership();
		jct.max_turn = max_turn;
		return jct;
	}
	
	public static JsonCombatType CreateCombat(string myForceName, JsonLadderForce enemy, string combatVersion, int max_turn)
	{
		JsonCombatType jct = CreateCombatType(enemy.user_id, combatVersion, max_turn);
		
		// The generic map name set by CreateCombatType is replaced with a replay name built from
		// both force names.
		jct.name = string.Format(LangConf.GetText("ReplayCombatName"), myForceName, enemy.nickname);
		
		List<JsonCombatUnitType> enemyUnits = new List<JsonCombatUnitType>();
		foreach (JsonCombatUnit jcu in enemy.units)
		{
			// Each enemy unit becomes a unit type, is passed through Helper.Net.FixEnemyUnit and
			// is added in the order of enemy.units.
			JsonCombatUnitType jcut = JsonCombatUnitType.Create(jcu); 
			Helper.Net.FixEnemyUnit(jcut);
			enemyUnits.Add(jcut);
		}
		jct.enemy_units = enemyUnits.ToArray();

		// With no obstacles, jct.obstacles ends up as an empty array rather than null.
		List<JsonCombatObstacleInstance> combatObstacles = new List<JsonCombatObstacleInstance>();
		// enemy.obstacles may be null, as in GetForceScore.
		if (enemy.obstacles != null)
		foreach (JsonCombatObstacle jco in enemy.obstacles)
		{
			JsonCombatObstacleInstance jcoi = jco.CreateCombatObstacleInstance();
			Helper.Net.FixEnemyObstacles(jcoi);
			combatObstacles.Add(jcoi);
		}
		jct.obstacles = combatObstacles.ToArray();

		return jct;
	}
	
	public static JsonCombatType CreateDummyCombat()
	{
		// Dummy opponent with the current simulator version and -1 turns, so the server max turn
		// applies; it gets four units parsed from fixed text and no obstacles.
		JsonCombatType jct = CreateCombatType("ladder_test", CombatSimulator.CURRENT_VERSION, -1);
		
		jct.name = string.Format(LangConf.GetText("ReplayCombatName"), Mode.abs_me.force.nickname, "Player2");
		
		List<JsonCombatUnitType> enemyUnits = new List<JsonCombatUnitType>();
		enemyUnits.Add(JsonCombatUnitType.Parse("volksgrenadier 1 9 4 low 'Enemy1' 0"));
		enemyUnits.Add(JsonCombatUnitType.Parse("volksgrenadier 1 8 4 low 'Enemy2' 0"));
		enemyUnits.Add(JsonCombatUnitType.Parse("stug-3 1 6 3 low 'Art4' 0"));
		enemyUnits.Add(JsonCombatUnitType.Parse("tiger 1 6 1 low 'Tank3' 0"));
		jct.enemy_units = enemyUnits.ToArray();
		
		return jct;
	}
	
	public static void StartDeploy(JsonLadderField myField, JsonLadderForce enemy, string combatVersion, int max_turn, int random_seed)
	{
		// Runs the deploy as a coroutine through Util, so this returns before the battlefield is
		// loaded.
		Util.StartCoroutine(CO_StartDeploy(myField, enemy, combatVersion, max_turn, random_seed));
	}
	
	private static IEnumerator CO_StartDeploy(JsonLadderField myField, JsonLadderForce enemy, string combatVersion, int max_turn, int random_seed)
	{
		JsonCombatType jct = CreateCombat(Mode.abs_me.force.nickname, enemy, combatVersion, max_turn);

		// These global flags are set before loading and are not reset here: ladder mode and hidden
		// deploy on, secret weapon mode off.
		ContentsConfig.ladderCombatMode = true;
		ContentsConfig.combatHiddenDeploy = true;
		ContentsConfig.secretWeaponMode = false;

		UT.CombatIssue issue = new UT.CombatIssue();
		issue.ResetLadder(jct, myField, enemy, random_seed);

		// Waits on the nested coroutine that loads the battlefield from the prepared issue.
		yield return Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(issue));
	}
	
	public static JsonLadderForce GetEnemyLadderForce(GetLadderHistory.LadderHistory history)
	{
		// Only the attacker id is checked: if it is the player's, the defender is the enemy;
		// otherwise the attacker is returned.
		if (UIHelper.IsMyUserID(history.attacker.user_id))
		{
			return history.defender;
		}
		else
		{
			return history.attacker;
		}
	}
	
	public static JsonLadderForce GetMyLadderForce(GetLadderHistory.LadderHistory history)
	{
		// Mirror of GetEnemyLadderForce: any history whose attacker is not the player yields the
		// defender.
		if (UIHelper.IsMyUserID(history.attacker.user_id))
		{
			return history.attacker;
		}
		else
		{
			return history.defender;
		}
	}
	
	public static JsonBuilding GetLadderBuilding()
	{
		// Nationality "us" picks the US ladder building and any other value picks the German one;
		// the first match in the dictionary is returned, or null when none exists.
		string buildingType = (Mode.nationality == "us") ? "us-ladder" : "ger-ladder";
		
		foreach (JsonBuilding building in Mode.abs_me.buildings.Values)
		{
			if (building.building_type == buildingType)
			{
				return building;
			}
		}
		
		return null;
	}
	
	public static int GetForceScore(JsonLadderForce force)
	{
		int ret = 0;
		// Sums unit scores plus the scores of obstacles whose type is found in meta data; unknown
		// obstacle types add nothing. Example: units worth 10 and 20 plus one known obstacle worth
		// 5 give 35.
		foreach (JsonCombatUnit unit in force.units)
		{
			ret += unit.GetUnitScore();
		}
		
		if (force.obstacles != null)
		{
			foreach (JsonCombatObstacle obs in force.obstacles)
			{
				JsonCombatObstacleType type;
				if (Mode.meta.combatObstacleTypes.TryGetValue(obs.obstacle_type, out type))
				{
					ret += type.GetObstacleScore();
				}
			}
		}
		
		return ret;
	}

}
