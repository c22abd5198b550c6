/*
 * Static helper that keeps the client's corps data and runs corps combat setup. Corps, corps
 * history, season leaderboards, the season list and chat live in static collections; the lookups
 * return a cached entry while its create_time plus a timeout has not passed, and otherwise send a
 * request through Util.RPC_Send whose success or failure handler updates the cache and calls the
 * listener. CreateCombatType registers a placeholder combat type in Mode.meta, which StartGame's
 * coroutine adapts, fills with both sides' forces and obstacles and hands to CO_LoadBattlefield.
 * The rest converts, sums and checks corps data for combat, field editing and naming.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CorpsHelper {

	/// <summary>
	/// Minutes a cached corps stays valid, counted from its create_time in GetCorps.
	/// </summary>
	const int timeout_cache_corps 			= 10;
	/// <summary>
	/// Minutes a cached history stays valid in GetCorpsHistory.
	/// </summary>
	const int timeout_cache_corps_history 	= 5;
	/// <summary>
	/// Minutes a cached season leaderboard stays valid in GetSeason; the season list's own limit is
	/// the literal in GetCachedSeasonList.
	/// </summary>
	const int timeout_cache_seasonLeaderboard = 10;

	/// <summary>
	/// Keyed by corps id, written only through UpdateCorps.
	/// </summary>
	static Dictionary<string, JsonCorps> cachedCorps 			= new Dictionary<string, JsonCorps>();
	static Dictionary<string, GetCorpsHistory.Response> cachedCorpsHistory 	= new Dictionary<string, GetCorpsHistory.Response>();
	/// <summary>
	/// Null means not loaded yet or dropped as stale; GetCachedSeasonList then starts a request.
	/// </summary>
	static GetCorpsSeasons.Response cachedSeasonList;
	/// <summary>
	/// Keyed by season id; only non-null responses are stored.
	/// </summary>
	static Dictionary<string, GetCorpsLeaderboard.Response> cachedSeasons 	= new Dictionary<string, GetCorpsLeaderboard.Response>();
	/// <summary>
	/// Chat grows in arrival order with no deduplication until ClearChatCache or ClearCache empties
	/// it.
	/// </summary>
	static List<JsonChatObj> cachedChat 	= new List<JsonChatObj>();

	/// <summary>
	/// One flag for all season ids, so while any leaderboard request is pending, RequestSeason
	/// answers at once with a null response.
	/// </summary>
	static bool isAlreadyRequestSeasons = false;
	/// <summary>
	/// Keeps RefreshSeasonList to one pending season-list request.
	/// </summary>
	static bool isAlreadyRequestSeasonList = false;

	public static float chat_refresh_elapsedtime = 0.0f;

	/// <summary>
	/// Appends the batch, then passes the same array to the three chat views; a null array throws
	/// at objs.Length before anything is stored.
	/// </summary>
	public static void ReceivedChat(JsonChatObj[] objs){
		for (int i=0; i<objs.Length; ++i) {
			cachedChat.Add(objs[i]);
		}
		ObjectTag.SendMessage( ObjectType.Dialog, "corps_info", "OnChatReceive", objs );
		ObjectTag.SendMessage( ObjectType.Environment, "topmenu", "OnChatReceive", objs );
		ObjectTag.SendMessage( ObjectType.Dialog, "corps_chat", "OnChatReceive", objs );
	}

	//! Get chat list
	public static JsonChatObj[] GetCachedChat(){
		// Returns a new array, so callers cannot change the cache through it.
		return cachedChat.ToArray();
	}

	/// <summary>
	/// The in-flight flags are left as they are, so a response that arrives after this call is
	/// still stored.
	/// </summary>
	public static void ClearCache(){
		ClearChatCache ();
		cachedCorps.Clear ();
		cachedCorpsHistory.Clear();
		cachedSeasons.Clear ();
		cachedSeasonList = null;
	}

	public static void ClearChatCache(){
		cachedChat.Clear ();
	}

	//! Send chat to server
	public static void SendChat(string text){

		// Without a corps, nothing is sent and the refresh timer is not reset.
		if (string.IsNullOrEmpty (GetMyCorpsId ()))
			return;

		chat_refresh_elapsedtime = 0;

		Util.RPC_Send (new SendCorpsChat (text)
		               , new RPCHandlers(
		               (req, client) => {
			// The reply's chats go through ReceivedChat, so the sent message reaches the cache and
			// views the same way as any other message; the failure handler does nothing.
			SendCorpsChat gc_field = req as SendCorpsChat;
			if(gc_field.response != null) {
				ReceivedChat(gc_field.response.chats);
			}
		},
		(req, client) => {}));

	
	}

	/// <summary>
	/// Returns the first season marked current, or null when the list is not loaded or none is
	/// marked.
	/// </summary>
	public static GetCorpsSeasons.Season GetCurrentSeason(){
		if (cachedSeasonList == null)
			return null;
		foreach (var season in cachedSeasonList.seasons) {
			if (season.current)
				return season;
		}
		return null;
	}

	//! Get cached season list.
	public static GetCorpsSeasons.Response GetCachedSeasonList(){
		// Callers get null on the first call and must ask again once the request has filled the
		// cache.
		if (cachedSeasonList == null) {
			RefreshSeasonList();
			return null;
		}
		
		bool shouldRefresh = false;
		try {
			// For example, a list created at 10:00 is served until 10:15; at 10:16 it is dropped,
			// a new request starts and null is returned.
			shouldRefresh = DateTime.Now > cachedSeasonList.create_time.AddMinutes(15);
		}catch(Exception e) {
			if(DebugHelper.enableLog) Debug.LogWarning(e);
			// An unreadable create_time counts as stale.
			shouldRefresh = true;
		}

		if(shouldRefresh) {
			cachedSeasonList = null;
			RefreshSeasonList();
			return null;
		}
		
		return cachedSeasonList;
	}

	public static void RefreshSeasonList(){
		if (isAlreadyRequestSeasonList == false) {
			Util.RPC_Send (new GetCorpsSeasons ()
			               , new RPCHandlers(
			               (req, client) => {
				isAlreadyRequestSeasonList = false;
				try {
					// If the cast fails, it is logged and the old value stays; the flag was
					// already cleared above, so a later call may request again.
					GetCorpsSeasons gcl = (GetCorpsSeasons) req;
					cachedSeasonList = gcl.response;
				}catch(Exception e) {
					if(DebugHelper.enableLog) Debug.LogWarning(e);
				}
			}, 
			               (req, client) => {
				isAlreadyRequestSeasonList = false;
				Debug.LogError ("GetCorpsSeasons error");
			}));
			// Set after sending; both handlers reset it.
			isAlreadyRequestSeasonList = true;
		}
	}

	/// <summary>
	/// Dropping the current season's entry makes the next GetSeason for it go to the server;
	/// nothing happens without a loaded season list.
	/// </summary>
	public static void ClearCurrentSeasonLeaderboard(){
		try {
			GetCorpsSeasons.Season season = GetCurrentSeason();
			if(season != null)
				cachedSeasons.Remove(season.id);
		} catch(Exception e) {
			Debug.LogError(e.ToString());
		}
	}
	public static void GetSeason(string seasonid, FetchCorpsLeaderboardListener listener){
		// An empty id returns without calling the listener.
		if (string.IsNullOrEmpty(seasonid))
						return;
		GetCorpsLeaderboard.Response history;
		if (cachedSeasons.TryGetValue (seasonid, out history)) {
						bool shouldRefresh = false;
			try {
				// For example, a leaderboard created at 12:00 is served until 12:10.
				shouldRefresh = DateTime.Now > history.create_time.AddMinutes (timeout_cache_seasonLeaderboard) ;
			}catch(Exception e) {
				if(DebugHelper.enableLog) Debug.LogWarning(e);
				shouldRefresh = true;
			}


						//만료시간까지 캐쉬 유효
						if (!shouldRefresh) {
								// The early return sits inside the listener check, so a null
								// listener or one that throws still leads to a request below.
								try {
										if (listener != null) {
												listener (seasonid, history);
												return;
										}
								} catch (Exception e) {
										Debug.LogError (e.ToString ());
								}

						}
		}

				RequestSeason (seasonid, listener);
		}
		/// <summary>
		/// On success the listener gets (id, response), where the response may be null and is then
		/// not cached; on failure it gets (null, null), with no season id.
		/// </summary>
		private static void RequestSeason(string id, FetchCorpsLeaderboardListener listener){
				if (isAlreadyRequestSeasons == true) {
						if (listener != null)
								listener(id, null);
						return;
				}

				isAlreadyRequestSeasons = true;
				GetCorpsLeaderboard gcl = new GetCorpsLeaderboard (id);
				Util.RPC_Send (gcl, new RPCHandlers((req, client) => {
				GetCorpsLeaderboard gcl1 = (GetCorpsLeaderboard) req;
						isAlreadyRequestSeasons = false;
						if (gcl1.response != null) {
								// Overwrites any older entry for this season.
								cachedSeasons [id] = gcl1.response;
						}
						try {
								if (listener != null) {
										listener (id, gcl1.response);
								}
						} catch (Exception e) {
								Debug.LogError (e.ToString ());
						}
				}, (req, client) => {
						isAlreadyRequestSeasons = false;
						try {
								if (listener != null) {
										listener (null, null);
								}
						} catch (Exception e) {
								Debug.LogError (e.ToString ());
						}
				}));
		}



	//! Get cached corps
	public static JsonCorps GetCorpsImmediately(string corpsid){
		// Reads the cache only: no expiry check and no request, so it may return stale data or
		// null.
		if (string.IsNullOrEmpty (corpsid))
			return null;
		
		JsonCorps corps;
		if (cachedCorps.TryGetValue (corpsid, out corps)) {
			
		    return corps;
		}

		return null;
	}

	//! Get corps
	public static void GetCorps(string corpsid, FetchCorpsListener listener, bool force = false){
		if (string.IsNullOrEmpty (corpsid))
			return;
		
		JsonCorps corps;
		if (!force && cachedCorps.TryGetValue (corpsid, out corps)) {
		
			bool shouldRefresh = false;
			try {
				// For example, corps data created at 09:00 is served until 09:10.
				shouldRefresh = DateTime.Now > corps.create_time.AddMinutes (timeout_cache_corps) ;
			}catch(Exception e) {
				if(DebugHelper.enableLog) Debug.LogWarning(e);
				shouldRefresh = true;
			}

			//만료시간까지 캐쉬 유효
			if (!shouldRefresh) {
				try {
					if (listener != null) {
						listener (corps);
						return;
					}
				} catch (Exception e) {
					Debug.LogError (e.ToString ());
				}
				
			}
		}
		
		RequestCorpsInfo (corpsid, listener);
	}

	/// <summary>
	/// There is no in-flight guard here, so concurrent calls for one id each send a request.
	/// </summary>
	private static void RequestCorpsInfo(string id, FetchCorpsListener listener){
		GetCorps gc = new GetCorps (id);
		
		Util.RPC_Send (gc, new RPCHandlers((req, client) => {
			GetCorps gc1 = (GetCorps) req;

			if (gc1.response.corps != null) {
				// Stored under the id carried by the returned corps, not under the requested id.
				UpdateCorps(gc1.response.corps);
			}

			try {
				if (listener != null) {
					listener (gc1.response.corps);
				}
			} catch (Exception e) {
				Debug.LogError (e.ToString ());
			}
		}, (req, client) => {
			try {
				if (listener != null) {
					listener (null);
				}
			} catch (Exception e) {
				Debug.LogError (e.ToString ());
			}
		}));
	}

	/// <summary>
	/// Replaces any entry with the same id; a null corps throws.
	/// </summary>
	public static void UpdateCorps(JsonCorps corps){
		cachedCorps [corps.id] = corps;
	}

	public static void ClearCache(string corpsid){
		try {
			// Removing a missing id does nothing; a null id throws inside Dictionary.Remove and is
			// swallowed here.
			cachedCorps.Remove (corpsid);
		} catch (Exception) {
			
		}
	}

	public static void ClearHistoryCache(string corpsid){
		try {
			cachedCorpsHistory.Remove (corpsid);
		} catch (Exception) {
			
		}
	}

	//! Get corpsHistory
	public static void GetCorpsHistory(string corpsid, FetchCorpsHistoryListener listener){
		if (string.IsNullOrEmpty (corpsid))
			return;

		GetCorpsHistory.Response history;
		if (cachedCorpsHistory.TryGetValue (corpsid, out history)) {

			bool shouldRefresh = false;
			try {
				shouldRefresh = DateTime.Now > history.create_time.AddMinutes (timeout_cache_corps_history) ;
			}catch(Exception e) {
				if(DebugHelper.enableLog) Debug.LogWarning(e);
				shouldRefresh = true;
			}

			//만료시간까지 캐쉬 유효
			if (!shouldRefresh) {
				try {
					if (listener != null) {
						listener (history);
						return;
					}
				} catch (Exception e) {
					Debug.LogError (e.ToString ());
				}
				
			}
		}
		
		RequestCorpsHistory (corpsid, listener);
	}

	private static void RequestCorpsHistory(string id, FetchCorpsHistoryListener listener){
		GetCorpsHistory gc = new GetCorpsHistory (id);

		Util.RPC_Send (gc, new RPCHandlers((req, client) => {
			GetCorpsHistory gc1 = req as GetCorpsHistory;
			
			
			if (gc1.response != null) {
				// Stored under the requested id, unlike RequestCorpsInfo.
				UpdateCorpsHistory(id, gc1.response);
			}
			try {
				if (listener != null) {
					listener (gc1.response);
				}
			} catch (Exception e) {
				Debug.LogError (e.ToString ());
			}
		}, (req, client) => {
			try {
				if (listener != null) {
					listener (null);
				}
			} catch (Exception e) {
				Debug.LogError (e.ToString ());
			}
		}));
	}
	
	public static void UpdateCorpsHistory(string corpsid, GetCorpsHistory.Response corps){
		cachedCorpsHistory [corpsid] = corps;
	}

	//****************************************************
	// combat

	//! Craete dummy otype for simulate
	public static JsonCombatType CreateCombatType(string version, int max_turn){
		
		if (max_turn <= 0)
			max_turn = Util_ServerValue.Corps.GetMaxTurn(version);


		JsonCombatType ret = new JsonCombatType ();
		// The id is fixed, so every call builds the same key and the registered entry is replaced
		// rather than added twice.
		ret.id 				= JsonCombatType.CorpsPrefix + "00000000";
		ret.name 			= Localization.instance.Get("CorpsFieldEditMapName");
		ret.category 		= "local";
		ret.mode 			= "kill-them-all";
		ret.mode_arg 		= string.Empty;
		ret.objective 		= Localization.instance.Get("CorpsFieldEditMapObjective");
		ret.difficulty 		= "normal";
		ret.terrain 		= "ruin";
		ret.combat_group_type 	= string.Empty;
		ret.max_unit 		= Util_ServerValue.Corps.GetMaxLeadeship();
		ret.clear_group 	= false;
		ret.max_turn		= max_turn;
		
		string fakeId = ret.id;
		// Dictionary.Add throws on an existing key, so the older entry is removed first.
		if (Mode.meta.combatTypes.ContainsKey (fakeId)) {
			Mode.meta.combatTypes.Remove(fakeId);
		}
		Mode.meta.combatTypes.Add(fakeId, ret);

        return ret;
	}

	//! Start combat.
	public static void StartGame(JsonCorpsForce myCorps, JsonCorpsForce enemyCorps
	                             , string[] deployOrder, int random_seed
	                             , string version, int max_turn
	                             , bool bReplay)
	{

		// Returns at once; the combat is set up and loaded later by the coroutine.
		Util.StartCoroutine (CO_StartDeploy (myCorps, enemyCorps, deployOrder, random_seed, version, max_turn, bReplay));
	}
	
	private static IEnumerator CO_StartDeploy(JsonCorpsForce myCorps, JsonCorpsForce enemyCorps
	                                          , string[] deployOrder, int random_seed
	                                          , string version, int max_turn
	                                          , bool bReplay)
	{
		// Without any defending forces the coroutine ends and nothing is loaded or reported.
		if (enemyCorps.defense_list == null || enemyCorps.defense_list.Length <= 0) {
			yield break;		
		}
		
		JsonCombatType jct = CreateCombatType (version, max_turn);
		// The returned object stays registered under the placeholder key, so changing its id here
		// does not move the dictionary entry.
		jct.id = enemyCorps.combat_type;
		jct.name = LangConf.GetText ("CorpsFieldCombatName");
		
		// These global flags are set before the battlefield loads, putting it in corps mode with
		// the other combat modes off.
		ContentsConfig.corpsCombatMode = true;
		ContentsConfig.ladderCombatMode = false;
		ContentsConfig.combatHiddenDeploy = false;
		ContentsConfig.combatReplayMode = bReplay;
		ContentsConfig.secretWeaponMode = false;
		
		CorpsCombat cc = new CorpsCombat ();
		cc.myOriginalCorps = myCorps;
		cc.enemyOriginalCorps = enemyCorps;
		cc.combatVersion = (!string.IsNullOrEmpty(version) ? version : CombatSimulator.CURRENT_VERSION);
			
		JsonLadderForce[] myForces;
		JsonLadderForce[] enemyForces;
		
		// Live combat with an order: own forces follow deployOrder, and the entry owned by the
		// current account is rebuilt from its current corps field, keeping the force id; enemy
		// forces follow defense_list.
		if (!bReplay && deployOrder != null) {
			myForces = new JsonLadderForce[deployOrder.Length];
			for(int i=0; i<myForces.Length;++i) {
				JsonLadderForce f = myCorps.GetForceByID(deployOrder[i]);
				if(f.user_id == Mode.abs_me.account.id) {
					myForces[i] = ConvertToLadderForceFromCorpsField(Mode.GetCorpsField());
					myForces[i].id = f.id;
					myForces[i].user_id = Mode.abs_me.account.id;
					myForces[i].nickname = Mode.abs_me.force.nickname;
				}else {
					myForces[i] = f;
				}
			}
			
			enemyForces = new JsonLadderForce[enemyCorps.defense_list.Length];
			for(int i=0; i<enemyCorps.defense_list.Length; ++i) {
				enemyForces[i] = enemyCorps.GetForceByID(enemyCorps.defense_list[i]);
			}
			
		}else {
			// Replay or no order: both sides take their first forces by index, as many as the
			// enemy defense list has, so myCorps.forces must hold at least that many; with three
			// defenders, forces 0 to 2 are used.
			myForces = new JsonLadderForce[enemyCorps.defense_list.Length];
			for(int i=0; i<myForces.Length; ++i) {
				myForces[i] = myCorps.forces[i];
			}
			
			enemyForces = new JsonLadderForce[enemyCorps.defense_list.Length];
			for(int i=0; i<enemyCorps.defense_list.Length; ++i) {
				enemyForces[i] = enemyCorps.forces[i];
			}
		}
		
		cc.myCorps = myForces;
		cc.enemyCorps = enemyForces;
		
		
		// The combat is reset and its units and tactics organized before BuildObstacles; the
		// coroutine then waits for the battlefield to load.
		UT.CombatIssue ci = new UT.CombatIssue ();
		ci.ResetCorpsCombat (jct, cc, random_seed);
		ci.corpsCombat.Reset ();
		ci.corpsCombat.OrganizeMyCombatUnits ();
		ci.corpsCombat.OrganizeEnemyCombatUnits ();
		ci.corpsCombat.OrganizeTactics ();
		BuildObstacles (ci.corpsCombat, ci.JCombatType);
		yield return Util.StartCoroutine (WarcloudApp.Main.Script.CO_LoadBattlefield (ci));
		
	}

	/// <summary>
	/// Returns null unless the item, its item type and a combat obstacle type with that same id all
	/// exist.
	/// </summary>
	static JsonCombatObstacle CreateObstacle(JsonDefenseObstacle jdo, bool isMyField, int index){
		JsonGameItem gameItem;
		JsonGameItemType gameItemType;							
		if (Mode.me.items.TryGetValue (jdo.id, out gameItem) 
		    && Mode.meta.gameItemTypes.TryGetValue (gameItem.item_type, out gameItemType)) {
			string fakeObstacleType = gameItemType.id;
			
			JsonCombatObstacleType jcot;
			if(Mode.meta.combatObstacleTypes.TryGetValue(fakeObstacleType, out jcot)) {
				JsonCombatObstacle jco = new JsonCombatObstacle();
				jco.id = index;
				jco.obstacle_type = fakeObstacleType;
				
				// The enemy side is mirrored on x: an obstacle at x 2 is placed at 7.
				int x = (isMyField ? jdo.x : (9 - jdo.x));
				int y = jdo.y;
				jco.x = x;
				jco.y = y;
				// New obstacles start at full hp from the obstacle type.
				jco.hp = jco.hp_max = jcot.hp;
				if (isMyField) {
					// The key is "m" or "e" plus the index, so keys stay distinct between sides.
					jco.key = "m" + jco.id.ToString();
				} else {
					jco.key = "e" + jco.id.ToString();
				} 

				return jco;				
			}
		}
		return null;
	}

	/// <summary>
	/// A null field gives an empty force whose units and obstacles stay null.
	/// </summary>
	public static JsonLadderForce ConvertToLadderForceFromCorpsField(JsonCorpsField field){
		JsonLadderForce jlf = new JsonLadderForce();
		
		if (field == null) {
			if (DebugHelper.enableLog)
				Debug.LogError ("corps field is null");
			return jlf;		
		}
		
		if (field.units != null) {
			// The arrays keep the field's length; null or unknown units and obstacles
			// CreateObstacle could not build leave null slots in place, so indices still match the
			// field.
			jlf.units = new JsonCombatUnit[field.units.Length];						
			for (int i=0; i<field.units.Length; ++i) {
				JsonDefenseUnit jdu = field.units[i];
				if(jdu == null)
					continue;

				JsonUnit unit = Helper.Model.Me.Unit(jdu.id);
				if (unit == null) {
					Debug.LogError("cannot find the unit " + jdu.id);					
					continue;
				}
			
				// The combat unit takes the field position, and original keeps the source unit id,
				// which GetUnitsArray later writes out.
				JsonCombatUnit jcu = JsonCombatUnit.Create (unit, "p", unit.id, jdu.x, jdu.y);
				jcu.original = unit.id;
			

				jlf.units [i] = jcu;
			}
		} else {
			if(DebugHelper.enableLog)
				Debug.LogError("corps field units is null ");
		}
		
		
		if (field.obstacles != null) {
			jlf.obstacles = new JsonCombatObstacle[field.obstacles.Length];
			for (int i=0; i<field.obstacles.Length; ++i) {
				JsonDefenseObstacle jdu = field.obstacles[i];
				if(jdu == null)
					continue;

				jlf.obstacles[i] = CreateObstacle(jdu, true, i);
			}
		}else {
			
			if(DebugHelper.enableLog)
				Debug.LogError("corps field obstacles is null ");
		}
		
		return jlf;

	}

	public static void BuildEnemies(CorpsCombat corpsCombat, JsonCombatType jct) {
		// Replaces the type's enemy unit list with one unit type per enemy unit, in the same
		// order.
		jct.enemy_units = new JsonCombatUnitType[corpsCombat.enemyForce.units.Length];
		for (int i=0; i<jct.enemy_units.Length; ++i) {
			jct.enemy_units[i] = JsonCombatUnitType.Create(corpsCombat.enemyForce.units[i]);
		}
	}

	/// <summary>
	/// Collects obstacles with hp above zero, own side first and enemy second, and replaces the
	/// type's obstacle list with instances of them; destroyed ones are dropped.
	/// </summary>
	public static void BuildObstacles(CorpsCombat combat, JsonCombatType jct) {
		List<JsonCombatObstacle> ret = new List<JsonCombatObstacle> ();
		
		if (combat.myForce.obstacles != null) {
			for(int i=0; i<combat.myForce.obstacles.Length;++i) {
				if(combat.myForce.obstacles[i].hp > 0)
					ret.Add(combat.myForce.obstacles[i]);
			}
		}
		if (combat.enemyForce.obstacles != null) {
			for(int i=0; i<combat.enemyForce.obstacles.Length;++i) {
				if(combat.enemyForce.obstacles[i].hp > 0)
					ret.Add(combat.enemyForce.obstacles[i]);
			}
		}
		
		jct.obstacles = new JsonCombatObstacleInstance[ret.Count];
		for (int i=0; i<ret.Count; ++i) {
			jct.obstacles[i] = ret[i].CreateCombatObstacleInstance();
		}
	}

	//! Check game is continued or just over after this combat.
	public static bool CanContinue(CorpsCombat combat, string result){
		// Both sides on their last turn means no turns remain, whatever the result.
		if (combat.IsMyLastTurn () && combat.IsEnemyLastTurn ()) {
			//시간만료
			
			return false;
		}
		
		// A loss ends the game only on my last turn and a win only on the enemy's; any other
		// result string passes. For example, "win" on my last turn alone still returns true.
		if (result == "lose") {
			//나의 마지막턴에 패배면 게임이 종료됨.
			if(combat.IsMyLastTurn()) {
				//나의 마지막 턴에 패배 끝.
				return false;
			}
		}
		else if (result == "win") {
			//적의 마지막 턴에 승리하면 게임이 종료됨.
			if(combat.IsEnemyLastTurn()) {
				//적의 마지막 턴에 승리, 끝.
				return false;
			}
		}
		return true;
	}

	//! Defense force's id list
	public static string[] GetDefenseForceIDs (CorpsCombat combat, bool isMyCorps) {
		if (isMyCorps) {
			return combat.GetMyCorpsForceList();
		}else {
			return combat.GetEnemyCorpsForceList();
		}
	}

	//! Sum the combat stat. used only corps field
	public static JsonCombatStat SumStats(CorpsCombat combat) {
		JsonCombatStatus[] statusList = combat.GetCombatResults ();

		JsonCombatStat jcs = new JsonCombatStat ();

		for (int i=0; i<statusList.Length; ++i) {
			if(i==0){
				jcs.damage 	= statusList[i].stat.damage;
				jcs.damageTaken = statusList[i].stat.damageTaken;
				jcs.critical 	= statusList[i].stat.critical;
				jcs.tactic 		= statusList[i].stat.tactic;
				jcs.score 		= statusList[i].stat.score;
				jcs.rank			= statusList[i].stat.rank;
				jcs.auto    = statusList[i].stat.auto;
				jcs.manual  = statusList[i].stat.manual;
				jcs.nondeployCount = statusList[i].stat.nondeployCount;
				jcs.score_combat = statusList[i].stat.score_combat;
				jcs.score_survival = statusList[i].stat.score_survival;
				jcs.score_turn = statusList[i].stat.score_turn;
				jcs.score_extra = statusList[i].stat.score_extra;
				jcs.score_non_deploy = statusList[i].stat.score_non_deploy;
				jcs.score_multi_kill = statusList[i].stat.score_multi_kill;
			}
			else {
				jcs.damage += statusList[i].stat.damage;
				jcs.damageTaken += statusList[i].stat.damageTaken;
				jcs.critical += statusList[i].stat.critical;
				jcs.tactic += statusList[i].stat.tactic;
				jcs.score += statusList[i].stat.score;
				jcs.rank += statusList[i].stat.rank;

				jcs.auto += statusList[i].stat.auto;
				jcs.manual += statusList[i].stat.manual;
				jcs.nondeployCount += statusList[i].stat.nondeployCount;
				jcs.score_combat += statusList[i].stat.score_combat;
				jcs.score_survival += statusList[i].stat.score_survival;
				jcs.score_turn += statusList[i].stat.score_turn;
				jcs.score_extra += statusList[i].stat.score_extra;
				jcs.score_non_deploy += statusList[i].stat.score_non_deploy;
				jcs.score_multi_kill += statusList[i].stat.score_multi_kill;
			}
		}
		return jcs;
	}

	/// <summary>
	/// Flattens units into triples of original id, x and y; two units give six strings.
	/// </summary>
	public static string[] GetUnitsArray(CorpsCombatForce myCorpsCombatForce){
		List<string> ret = new List<string> ();
		
		for (int i=0; i<myCorpsCombatForce.units.Length; ++i) {
			ret.Add (myCorpsCombatForce.units [i].original.ToString ());
			ret.Add (myCorpsCombatForce.units [i].x.ToString ());
			ret.Add (myCorpsCombatForce.units [i].y.ToString ());
		}
		
		return ret.ToArray ();
	}

	/// <summary>
	/// Flattens obstacles into triples of obstacle type, x and y.
	/// </summary>
	public static string[] GetObstaclesArray(CorpsCombatForce myCorpsCombatForce){
		List<string> ret = new List<string> ();
		
		for (int i=0; i<myCorpsCombatForce.obstacles.Length; ++i) {
			ret.Add (myCorpsCombatForce.obstacles [i].obstacle_type);
			ret.Add (myCorpsCombatForce.obstacles [i].x.ToString ());
			ret.Add (myCorpsCombatForce.obstacles [i].y.ToString ());
		}
		
		return ret.ToArray ();
	}

	/// <summary>
	/// Matches the commander against member ids and returns that member's user_id, or an empty
	/// string if none matches.
	/// </summary>
	public static string GetCommanderUserId (JsonCorps corps)
	{
		string commander = corps.commander;
		for (int i=0; i<corps.members.Length; ++i) {
			if (commander == corps.members[i].id) {
				return corps.members[i].user_id;
			}
		}
		return string.Empty;	
	}

	public static string GetCommanderNickname (JsonCorps corps)
	{
		string commander = corps.commander;
		for (int i=0; i<corps.members.Length; ++i) {
			if (commander == corps.members[i].id) {
				return corps.members[i].nickname;
			}
		}
		return string.Empty;	
	}

	/// <summary>
	/// Empty when there is no player or force; otherwise the force's corps value, which may itself
	/// be empty.
	/// </summary>
	public static string GetMyCorpsId () {
		if (Mode.abs_me == null || Mode.abs_me.force == null)
			return string.Empty;
		
		return Mode.abs_me.force.corps;
	}

	//! Calculate total fuel by defense units
	public static int CalculateTotalFuel (JsonLadderForce force){
		int totalFuel = 0;

		if (force != null && force.units != null) {
			for (int i=0; i<force.units.Length; ++i) {
				if(force.units[i] == null)
					continue;
				string ot = force.units[i].unit_type;
				JsonUnitType jut;
				if (Mode.meta.unitTypes.TryGetValue (ot, out jut)) {
					totalFuel += jut.combat_cost.fuel;				
				}
			}
		} else {
			if (DebugHelper.enableLog)
				Debug.LogError ("ladder force is null");
		}
		return totalFuel;
	}

	//! Calculate total supply by defense units
	public static int CalculateTotalSupply (JsonLadderForce force){
		int total = 0;
		
		if (force != null && force.units != null) {
			for (int i=0; i<force.units.Length; ++i) {
				if(force.units[i] == null)
					continue;
				string ot = force.units[i].unit_type;
				JsonUnitType jut;
				if (Mode.meta.unitTypes.TryGetValue (ot, out jut)) {
					total += jut.combat_cost.supply;				
				}
			}
		} else {
			if (DebugHelper.enableLog)
				Debug.LogError ("ladder force is null");
		}
		return total;
	}

	//! Edit field	
	public static void EditCorpsField(){
		
		// Does nothing unless the server setting enables corps.
		if (!Util_ServerValue.Corps.IsEnabled())
			return;
		
		Util.StartCoroutine (CO_CorpsFieldEdit ());
	}
	
	/// <summary>
	/// The loading wait stays up until the request answers; success stores any returned field,
	/// builds the placeholder type with the server turn limit, enables the map editor flag and
	/// loads the battlefield, while failure only hides the wait.
	/// </summary>
	private static IEnumerator CO_CorpsFieldEdit(){
		
		Util.ShowLoadingWait (true);
		
		//방어부대의 유닛, 장애물 배치도를 서버에서 새로 갱신받는다.
		GetCorpsField snd = new GetCorpsField ();
		Util.RPC_Send (snd
		               , new RPCHandlers(
		               (req1, client1) => {
			Util.ShowLoadingWait (false);

			GetCorpsField snd_reserve1 = (GetCorpsField) req1;
			if(snd_reserve1.response != null && snd_reserve1.response.corps_field != null) {
				Mode.me.corps_fields.update(snd_reserve1.response.corps_field.id, snd_reserve1.response.corps_field);			
			}

			JsonCombatType jct = CreateCombatType (CombatSimulator.CURRENT_VERSION, -1);	

			UT.CombatIssue ci = new UT.CombatIssue ();
			ci.Reset (jct);
			ci.SetCorpsField();

			ContentsConfig.corpsMapEditor = true;
			Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(ci));
		
		}, (req1, client1) => {
			Util.ShowLoadingWait (false);
		}));

		// Yields once and ends without waiting for the request.
		yield return null;
	}

	/// <summary>
	/// True only when a corps building exists and construct_remain_time has no value.
	/// </summary>
	public static bool IsOwnCorpsBuilding () {
		JsonBuilding corpsBld = GetCorpsBuilding ();
		if (corpsBld == null) {
			return false;
		}else {
			if (corpsBld.construct_remain_time == null || !corpsBld.construct_remain_time.HasValue) {
				return true;			
			}else {
				return false;
			}
		}
	}

	/// <summary>
	/// Nationality "us" selects us-corps and any other value ger-corps; the first matching building
	/// is returned.
	/// </summary>
	public static JsonBuilding GetCorpsBuilding () {
		string buildingType = "us-corps";
		if (Mode.nationality == "us") {
			buildingType = "us-corps";
		}else {
			buildingType = "ger-corps";
		}

		foreach(JsonBuilding jb in Mode.abs_me.buildings.Values) {
			if(jb.building_type == buildingType) {
				return jb;
			}
		}
		
		return null;		
	}

	//! Check corps name
	public static bool CheckCorpsName(string text, UIInput input){
		if (string.IsNullOrEmpty (text)) {
			Util.ShowMessageBox (LangConf.GetText ("text_corps_name_empty"));
			return false;
		}
		
		if (text.Length < Util_ServerValue.Corps.GetNameMimimumLength ()) {
			Util.ShowMessageBox (LangConf.GetText ("text_corps_name_too_short"));
			return false;
		}

		int maxlen = 12;
		
		if (text.Length > maxlen) {
			Helper.View.Modal.ShowSimpleConfirm ("text_corps_name_too_long", null);
			// A name over 12 characters is also cut to 12 in the input field, so a 15-character
			// entry keeps its first 12 and still fails this call.
			input.text = input.text.Substring (0, maxlen);
			return false;
		}
		
		if (TextUtil.hasJamo (text)) {
			Helper.View.Modal.ShowSimpleConfirm ("text_include_unavailable_character", null);
			return false;
		}

		if (!UIHelper.IsValidFont (text, input.label.font, "name")) {
			Helper.View.Modal.ShowSimpleConfirm ("text_include_unavailable_character", null);
			return false;
		}

		if (!UIHelper.IsValidWord (text)) {
			Helper.View.Modal.ShowSimpleConfirm ("text_name_invalid_word", null);
			return false;
		}

		if (!UIHelper.IsValidCorpsName (text)) {
			Helper.View.Modal.ShowSimpleConfirm ("text_include_unavailable_character", null);
			return false;
		}

		return true;
	}

	//! Get random position for corps combatlog
	public static JsonPosition GetCorpsRandomPosition(string forceCategory, string tactic, int random_seed){
		// An unknown tactic throws here, because the indexer is used rather than TryGetValue.
		JsonTacticType tacticType = Mode.meta.tacticTypes [tactic];
		WRandom random = new WRandom ();
		random.SetBaseSeed (random_seed);
		
		Vector2 p = UI.TacticHandler.GetAmmoTargetPosition (tacticType);	


		JsonPosition ret = new JsonPosition ();
		// A negative coordinate from the tactic means it gets none, so a seeded draw modulo 5 is
		// used in its place.
		if (p.x >= 0) {
			ret.x = (int)p.x;
		} else {
			ret.x = random.RandSeed(0) % 5;
		}

		if (p.y >= 0) {
			ret.y = (int)p.y;
		} else {
			ret.y = random.RandSeed(1) % 5;
		}

		// The player side is shifted five columns: a tactic target of (-1, 2) with a draw of 3
		// gives (8, 2).
		if (forceCategory == "player") {
			ret.x += 5;
		}
		Debug.LogWarning ("Tactic Random " + tactic + " " + forceCategory + " " + random_seed.ToString () + " " + ret.x.ToString () + "," + ret.y.ToString ());
		return ret;
	}

	/// <summary>
	/// Receives the history response, or null when the request fails.
	/// </summary>
	public delegate void FetchCorpsHistoryListener (GetCorpsHistory.Response history);
	/// <summary>
	/// Receives the season id and leaderboard, or nulls when busy or failed, as described in
	/// RequestSeason.
	/// </summary>
	public delegate void FetchCorpsLeaderboardListener (string seasonid, GetCorpsLeaderboard.Response history);

	/// <summary>
	/// Receives the corps, or null when the request fails or returns no corps.
	/// </summary>
	public delegate void FetchCorpsListener(JsonCorps corps);
	
}
