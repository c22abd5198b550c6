/*
 * Runs a single turn-based battle on the client and keeps it in a local save file so an unfinished
 * battle can be picked up again. A battle begins in one of two ways. LocalStart builds a new
 * combat state from a combat type and the chosen units, while OnJoin reloads the saved state or
 * rebuilds it from the server copy. Both paths end in OnStart, which stores the state in the
 * shared combat field and writes it to disk. The action methods (Auto, Attack, Tactic and the
 * rest) run Run as a coroutine; Run waits for the UI and then calls Battle, which advances the
 * simulation, saves again and passes the result to the static completion delegate. OnRetreat and
 * OnComplete delete the save once the battle is over.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

public class CombatSimulator
{
    /// <summary>
    /// Callback type that receives the updated combat state and the history of one simulated step.
    /// </summary>
    public delegate void BattleCompleted(StartBattle.Response response);
    /// <summary>
    /// The battle in progress, shared by every method here. It stays null until OnStart or Load
    /// sets it, and Battle refuses to run while it is null.
    /// </summary>
    public JsonCombatStatus combat;
    /// <summary>
    /// When true, the default completion handler updates the current combat but does not push
    /// battle history. LocalStart resets it to false for every new battle.
    /// </summary>
    public static bool enable_fast_result_only = false;
    /// <summary>
    /// Records the mode, action and target of each step for the current battle. It is reset
    /// whenever a battle starts or a save is loaded, and it is not written to the save file.
    /// </summary>
    public List<JsonCombatLog> logs;
    /// <summary>
    /// When false, Save does nothing, so the battle exists only in memory.
    /// </summary>
    public bool enable_file_save = true;

    /// <summary>
    /// Lazily created singleton behind Instance.
    /// </summary>
    private static CombatSimulator instance;
    /// <summary>
    /// Set to true when Battle catches an exception, and cleared again by OnJoin and LocalStart.
    /// </summary>
    public bool errorOccurred;

    /// <summary>
    /// The handler Run always passes to Battle. Steps started through the public action methods
    /// therefore report only here, never to a caller-supplied callback.
    /// </summary>
    private static BattleCompleted OnBattleCompleted;
    private static BattleCompleted bcg;
	/// <summary>
	/// Engine version for new battles. The CURRENT_VERSION setter clamps it to SUPPORT_VERSION.
	/// </summary>
	private static string _CURRENT_VERSION;

    /// <summary>
    /// Installs the default completion handler. When the shown current combat is in progress or
    /// ended, the handler copies the new combat state into it and, unless fast-result-only mode is
    /// on, records the step history through the network helper.
    /// </summary>
    static CombatSimulator()
    {
        _CURRENT_VERSION = "1.0.1";
        enable_fast_result_only = false;
        if (bcg == null)
        {
            bcg = delegate(StartBattle.Response response)
            {
				if (Mode.CurrentCombat != null && Mode.CurrentCombat.IsProgressOrEnded())
				{
					Mode.CurrentCombat.Update(response.combat);
					
					if ( !enable_fast_result_only )
					{
						Helper.Net.update_battle_history(response.combat, response.history);
					}
				}
            };
        }
        OnBattleCompleted = bcg;
    }
	
	/// <summary>
	/// Values above SUPPORT_VERSION are replaced by SUPPORT_VERSION rather than rejected. For
	/// example, "1.0.9" gives 1000009, which is more than 1000007, so the stored value becomes
	/// "1.0.7", while "1.0.3" is kept as is.
	/// </summary>
	public static string CURRENT_VERSION
	{
		get { return _CURRENT_VERSION; }
		set
		{
			if ( IsVersionSupported(value) )
			{
				_CURRENT_VERSION = value;
			}
			else
			{
				_CURRENT_VERSION = SUPPORT_VERSION;
			}
		}
	}
	
	/// <summary>
	/// Saves whose version is empty or older than this one are discarded by Load.
	/// </summary>
	private static string ENCRYPT_VERSION { get { return "1.0.1"; } }
	public static string SUPPORT_VERSION { get { return "1.0.7"; } }
	/// <summary>
	/// Feature-gate versions. Each is compared against CURRENT_VERSION through IsVersionUsable. Two
	/// gates share 1.0.6, so they switch on together.
	/// </summary>
	public static string VERSION_ADJUST_MAX_TURN_AND_FIX_RELATED_BUGS { get { return "1.0.3"; } }
	public static string VERSION_FIX_FURY_BUG { get { return "1.0.4"; } }
	public static string VERSION_HOWITZER_AI_IGNORE_WALL { get { return "1.0.5"; } }
	public static string VERSION_FIRE_DOT_FIX { get { return "1.0.6"; } }
	public static string VERSION_BUFF_TO_BUNKER_UNIT_FIX { get { return "1.0.6"; } }
	public static string VERSION_FIRE_ZOMBIE_FIX { get { return "1.0.7"; } }
	
	/// <summary>
	/// Packs a dotted version into one integer, with each component worth 1000 times the one to its
	/// right. "1.0.7" is read from the right as 7*1 + 0*1000 + 1*1000000, which is 1000007. The
	/// ordering only holds while each component stays below 1000. A token that is not numeric makes
	/// int.Parse throw.
	/// </summary>
	public static int VersionToInt(string v)
	{
		// A missing version counts as the oldest known one, "1.0.1".
		if ( string.IsNullOrEmpty(v) ) v = "1.0.1";
		string[] tokens = v.Split('.');
		int multi = 1;
		int value = 0;
		for ( int i=tokens.Length-1; i>=0; i-- )
		{
			value += int.Parse(tokens[i]) * multi;
			multi *= 1000;
		}
		return value;
	}
	
	public static bool IsVersionSupported(string ver)
	{
		// True when ver is not newer than the newest version this engine supports.
		return VersionToInt(SUPPORT_VERSION) >= VersionToInt(ver);
	}
	
	/// <summary>
	/// True when the active CURRENT_VERSION has reached ver. For example, with the current version
	/// at "1.0.3", the "1.0.4" fury gate is not usable yet.
	/// </summary>
	public static bool IsVersionUsable(string ver)
	{
		return VersionToInt(CURRENT_VERSION) >= VersionToInt(ver);
	}
	
	/// <summary>
	/// Identifies the save file. It is set by OnStart and OnJoin, and Load, Save and RemoveSave all
	/// read it.
	/// </summary>
	public string combatID { get; set; }

    public static CombatSimulator Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new CombatSimulator();
		    }
            return instance;
        }
    }

    // Save/Load
    public static string saveDir
    {
        get
        {
            // One save folder per player force and per host key, so saves from different accounts
            // or servers never overlap.
            return string.Format("{0}/saves/{1}/{2}", Metadata.GetDataPath(), Mode.abs_me.force.id, Util.RPC.host_key);
        }
    }

    public static string GetSaveFile(string combatID)
    {
        return string.Format("{0}/{1}.sav", saveDir, combatID);
    }

    public static void Prepare()
    {
        Directory.CreateDirectory(saveDir);
    }

    /// <summary>
    /// Reads the protobuf save for combatID into combat. A missing file throws
    /// FileNotFoundException. A token mismatch or an outdated version leaves combat null, so
    /// callers must check combat afterwards. When tokenValueToCompare is null or empty, the token
    /// is not checked.
    /// </summary>
    public void Load(string tokenValueToCompare)
    {
        Prepare();
        string saveFile = GetSaveFile(combatID);
        if (!File.Exists(saveFile))
        {
            Debug.LogError(saveFile + " file not exist");
            throw new FileNotFoundException();
        }
        if (DebugHelper.enableLog)
        {
            Debug.Log("Loading: " + saveFile);
        }
        using (Stream fs = File.OpenRead(saveFile))
        {
            combat = Serializer.Deserialize<JsonCombatStatus>(fs);
            logs = new List<JsonCombatLog>();
			// A stored token that is empty or different means the save belongs to another battle
			// session, so it is thrown away.
			if ( !string.IsNullOrEmpty(tokenValueToCompare) && combat != null )
			{
				if ( string.IsNullOrEmpty(combat.token) || combat.token != tokenValueToCompare )
				{
					Debug.LogWarning("tokens are not same " + combat.token + " != " + tokenValueToCompare);
					combat = null;
				}
			}
        }
		
		if ( combat != null )
		{
			// Saves written before ENCRYPT_VERSION are treated as unusable, and the caller
			// rebuilds from server data.
			if ( string.IsNullOrEmpty(combat.version) || VersionToInt(combat.version) < VersionToInt(ENCRYPT_VERSION) )
			{
				if ( DebugHelper.enableLog )
				{
					Debug.LogWarning("Need Encrypt Old Combat");
				}
				combat = null;
			}
		}
        if (DebugHelper.enableLog && combat != null)
        {
            Debug.LogWarning(string.Format("Loading Combat: id={0} turn={1}", combat.id, combat.turn));
        }
    }

    /// <summary>
    /// Written as a coroutine so it can be passed to Util.StartCoroutine, but all the work happens
    /// before the single yield break. File.Create overwrites any earlier save for the same combat.
    /// </summary>
    public IEnumerator Save()
    {
        if (enable_file_save)
        {
            Prepare();
            string saveFile = GetSaveFile(combatID);
            if (DebugHelper.enableLog)
            {
                Debug.Log("Saving Combat: " + saveFile);
            }
            if (DebugHelper.enableLog)
            {
                Debug.Log(string.Format("Saving Combat: id={0} turn={1}", combat.id, combat.turn));
            }
            // Serializes the whole combat state. The logs list is not part of it.
            using (Stream fs = File.Create(saveFile))
            {
                Serializer.Serialize<JsonCombatStatus>(fs, combat);
            }
        }
        yield break;
    }

    /// <summary>
    /// Deletes this battle's save. A missing file is only logged, so calling it twice is harmless.
    /// </summary>
    public void RemoveSave()
    {
        string saveFile = GetSaveFile(combatID);
        if (File.Exists(saveFile))
        {
            if (DebugHelper.enableLog)
            {
                Debug.Log("Remove Save File: " + saveFile);
            }
			
			File.Delete(saveFile);
        }
        else
        {
            if (DebugHelper.enableLog)
            {
                Debug.Log("Save File not found: " + saveFile);
            }
        }
    }

    /// <summary>
    /// Recursively deletes the save folder of the current force and host, clearing every saved
    /// battle at once.
    /// </summary>
    public static void RemoveAllSaves()
    {
        if (DebugHelper.enableLog)
        {
            Debug.Log("remove all saves: " + saveDir);
        }
		
		if ( Directory.Exists(saveDir) )
		{
			Directory.Delete(saveDir, true);
		}
    }

    // Battle Simulation
    public void OnStart(JsonCombatStatus _combat)
    {
        if (DebugHelper.enableLog)
        {
            Debug.Log("OnStart");
        }
        // Adopts the given state as the current battle, starts a fresh log list and writes the
        // first save. Both LocalStart and the rebuild path of OnJoin finish here.
        combatID = _combat.id;
        combat = _combat;
        logs = new List<JsonCombatLog>();
        Util.StartCoroutine(Save());
    }

    /// <summary>
    /// Resumes a battle the server already knows. A local save is preferred when its token and
    /// version are accepted. Otherwise the server copy is prepared the way LocalStart would prepare
    /// a new battle: aide bonuses, nickname abilities, obstacles and turn order. The issue argument
    /// is not read here.
    /// </summary>
    public void OnJoin(JsonCombatStatus server_combat, JsonCombatLog[] _logs, UT.CombatIssue _issue)
    {
		errorOccurred = false;
        if (DebugHelper.enableLog)
        {
            Debug.Log(string.Format("OnJoin Combat: id={0} turn={1}", server_combat.id, server_combat.turn));
        }
        // load combat from local file
        combatID = server_combat.id;
        // Load throws when the file is missing, so its existence is checked first.
        string saveFile = GetSaveFile(server_combat.id);
        bool saveFileExist = System.IO.File.Exists(saveFile);
        if ( saveFileExist )
        {
            Load(server_combat.token);
        }
        // The rebuild runs only when combat is still null after the optional load.
        if (combat == null)
        {
            if (DebugHelper.enableLog)
            {
                Debug.LogWarning("save file not found");
            }
			combat = server_combat;
			// A server turn of 0 becomes 1, because turns start at 1, as in LocalStart.
			combat.turn = Mathf.Max(1, combat.turn);
			combat.version = CURRENT_VERSION;
            JsonCombatType _ct = null;
            // The combat id doubles as the combat type key, since LocalStart copies combatType.id
            // into combat.id.
            Mode.meta.combatTypes.TryGetValue(server_combat.id, out _ct);
            foreach (JsonCombatForce force in combat.forces)
            {
                foreach (JsonCombatUnit unit in force.units)
                {
                    // Player units get the current player's aide bonus. Enemy units get the aides
                    // stored in the combat itself.
                    if ( unit.IsPlayerUnit )
                    {
                        ApplyMyAideBonus(unit, null);
                    }
                    else if ( unit.IsEnemyUnit )
                    {
                        ApplyEnemyAideBonus(combat.aides, unit);
                    }
                }
            }
            if (_ct != null)
            {
                foreach (JsonCombatForce force in combat.forces)
                {
                    foreach (JsonCombatUnit unit in force.units)
                    {
                        JsonUnitType _ut = null;
                        // A nickname that differs from the unit type's name marks a specially
                        // configured enemy. Its extra ability is copied again from the combat type
                        // definition.
                        if ( !string.IsNullOrEmpty(unit.nickname) && Mode.meta.unitTypes.TryGetValue(unit.unit_type, out _ut) && _ut.name != unit.nickname)
                        {
                            UpdateExtraUnitInfo(unit, _ct);
                        }
                    }
                }
            }
            // Obstacles are regenerated only when the server sent none. With skipBlock false,
            // ground obstacles of category "block" are kept in the list and the others are
            // dropped.
            if (combat.obstacles == null || combat.obstacles.Length == 0)
            {
                if (_ct != null)
                {
                    combat.obstacles = CreateCombatObstacles(_ct, null, false);
                }
            }
            // Splits whatever obstacles exist into normal and ground arrays, so the order of the
            // two steps before matters.
            PlaceGroundObstacles();
            // Turn order has to be recomputed after stats change through the bonuses above.
            combat.ResetBattleOrder();
            OnStart(combat);
        }
    }

    /// <summary>
    /// Splits combat.obstacles by the ground flag of each obstacle's type and replaces both arrays.
    /// Obstacles whose type is missing from metadata end up in neither array, and any previous
    /// groundObstacles are overwritten.
    /// </summary>
    void PlaceGroundObstacles()
    {
        if (combat.obstacles != null)
        {
            List<JsonCombatObstacle> _objects = new List<JsonCombatObstacle>();
            List<JsonCombatObstacle> _gObjects = new List<JsonCombatObstacle>();
            foreach (JsonCombatObstacle obst in combat.obstacles)
            {
                JsonCombatObstacleType _type = null;
                if (Mode.meta.combatObstacleTypes.TryGetValue(obst.obstacle_type, out _type))
                {
                    if (_type.isGroundObstacle)
                    {
                        _gObjects.Add(obst);
                    }
                    else
                    {
                        _objects.Add(obst);
                    }
                }
            }
            combat.obstacles = _objects.ToArray();
            combat.groundObstacles = _gObjects.ToArray();
        }
    }

    /// <summary>
    /// Copies the extra ability and visual from the first enemy definition whose nickname matches,
    /// then applies them. If nothing matches, the unit is left unchanged.
    /// </summary>
    void UpdateExtraUnitInfo(JsonCombatUnit unit, JsonCombatType jct)
    {
        if ( jct.enemy_units != null )
        {
            foreach (JsonCombatUnitType ut in jct.enemy_units)
            {
                if ( ut.nickname == unit.nickname )
                {
                    unit.extraAbility = ut.extraAbility;
                    unit.extraVisual = ut.extraVisual;
                    unit.ApplyExtraAbility();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Retreating ends the battle for good, so the save is dropped and cannot be resumed.
    /// </summary>
    public void OnRetreat()
    {
        if (DebugHelper.enableLog)
        {
            Debug.Log("OnRetreat");
        }
        RemoveSave();
    }

    public void OnComplete()
    {
        if (DebugHelper.enableLog)
        {
            Debug.Log("OnComplete");
        }
        RemoveSave();
    }

    // Combat Logic

    public JsonUnit GetMyUnit(JsonCombatType combatType, int unitID)
    {
        // Outside the battle editor the id must exist in the player's own units, because the
        // indexer is used with no fallback.
        if (!DebugConfig.isBattleEditor)
        {
            return Mode.me.units[unitID];
        }
        JsonUnit myUnit;
        // In the battle editor, missing ids fall back to NPC placements, which are identified by
        // position.
        if (Mode.me.units.TryGetValue(unitID, out myUnit))
        {
            return myUnit;
        }
        JsonCombatType _ct;
        if (Mode.meta.combatTypes.TryGetValue(combatType.id, out _ct))
        {
            // battle editor 에서 초기배치 전투는 npc 배열에서만 캐릭터를 가져온다.
            if (_ct.npc_units != null)
            {
                foreach (JsonCombatUnitType ut in _ct.npc_units)
                {
                    // The editor id encodes the grid cell as x*100+y, so x=2, y=3 gives 203.
                    int _id = ut.x * 100 + ut.y;
                    if (_id == unitID)
                    {
                        JsonUnitType ut2 = Mode.meta.unitTypes[ut.unit_type];
                        myUnit = new JsonUnit();
                        myUnit.unit_type = ut.unit_type;
                        myUnit.level = ut.level;
                        myUnit.exp = 0;
                        // The NPC is built from the unit type's base stats plus its extra ability.
                        // Experience starts at 0 out of 10000.
                        myUnit.exp_max = 10000;
                        myUnit.hp = ut2.hp;
                        myUnit.hp_max = ut2.hp;
                        myUnit.attack = ut2.attack;
                        myUnit.armor = ut2.armor;
                        myUnit.accuracy = ut2.accuracy;
                        myUnit.evade = ut2.evade;
                        myUnit.counter = ut2.counter;
                        myUnit.speed = ut2.speed;
                        myUnit.range = ut2.range;
                        myUnit.fury = ut2.fury;
                        myUnit.critical = ut2.critical;
                        myUnit.ApplyExtraAbility(ut.extraAbility);
                        return myUnit;
                    }
                }
            }
        }
        if (DebugHelper.enableLog)
        {
            Debug.LogError("Unknown Unit ID for BattleEditor: " + unitID);
        }
        // Null here makes JsonCombatUnit.Create in LocalStart receive no source unit.
        return null;
    }

    /// <summary>
    /// Extra enemy levels for campaign battles the player keeps winning. With the defaults (base
    /// 20, 5 wins per level), 32 wins gives (32-20)/5 = 2 levels, clamped to between 0 and
    /// MAX_EXTRA_ENEMY_UNIT_LEVEL. Any count of 20 or fewer gives 0.
    /// </summary>
    public static int GetExtraUnitLevel(JsonCombatType combatType)
    {
        int levelup = 0;
        // Both the config switch (default on) and a campaign combat type are required, and the
        // player's record for this combat must exist.
        if (Util_ServerValue.IsEnableConfig("enable_campaign_enemy_unit_extra_level", true) && combatType.isCampaign)
        {
            JsonCombat _jc;
            if (Mode.abs_me.combats.TryGetValue(combatType.id, out _jc))
            {
                int base_count = Util_ServerValue.GetConfigInt("combat_win_count_for_harder_enemy_unit", 20);
                if (_jc.win_count > base_count)
                {
                    int maxLevelup = GameConfig.MAX_EXTRA_ENEMY_UNIT_LEVEL;
                    int winCountPerLevel = Util_ServerValue.GetConfigInt("combat_extra_level_per_win_count", 5);
                    // A per-level step of zero or less turns the bonus off and avoids a division
                    // by zero.
                    if (winCountPerLevel > 0)
                    {
                        levelup = Mathf.Clamp((_jc.win_count - base_count) / winCountPerLevel, 0, maxLevelup);
                    }
                }
            }
        }
        return levelup;
    }

    /// <summary>
    /// Extra levels for allied NPCs when the player keeps losing a campaign battle. With the
    /// defaults (base 3, 3 per level), 8 losses and 2 wins give a net of 6, so (6-3)/3+1 = 2. A net
    /// of exactly 3 already gives 1 level.
    /// </summary>
    public static int GetExtraNPCUnitLevel(JsonCombatType combatType)
    {
        int levelup = 0;
        if (Util_ServerValue.IsEnableConfig("enable_campaign_npc_unit_extra_level", true) && combatType.isCampaign)
        {
            JsonCombat _jc;
            if (Mode.abs_me.combats.TryGetValue(combatType.id, out _jc))
            {
                int base_count = Util_ServerValue.GetConfigInt("combat_lose_count_for_easy", 3);
                // Counts net losses, so each win cancels out one loss.
                if (_jc.lose_count - _jc.win_count >= base_count)
                {
                    int maxLevelup = GameConfig.MAX_EXTRA_NPC_UNIT_LEVEL;
                    int loseCountPerLevel = Util_ServerValue.GetConfigInt("combat_extra_level_per_lose_count", 3);
                    if (loseCountPerLevel > 0)
                    {
                        // The +1 and the minimum of 1 make sure that reaching the threshold always
                        // grants at least one level.
                        levelup = Mathf.Clamp((_jc.lose_count - _jc.win_count - base_count) / loseCountPerLevel + 1, 1, maxLevelup);
                    }
                }
            }
        }
        return levelup;
    }

    /// <summary>
    /// In replays the attacker from the ladder history is shown instead of the current player. The
    /// two methods below follow the same rule for the enemy name and the player's nationality.
    /// </summary>
    string GetMyForceName(UT.CombatIssue _issue)
    {
        if (_issue != null && _issue.JCombatType.isReplay)
        {
            return _issue.LadderHistory.attacker.nickname;
        }
        return Mode.me.force.nickname;
    }
    string GetEnemyForceName(JsonCombatType combatType, UT.CombatIssue _issue)
    {
        if (_issue != null && _issue.JCombatType.isReplay)
        {
            return _issue.LadderHistory.defender.nickname;
        }
        return combatType.EnemyForceName;
    }
    string GetMyNationality(UT.CombatIssue _issue)
    {
        if (_issue != null && _issue.JCombatType.isReplay)
        {
            return _issue.LadderHistory.attacker.nationality;
        }
        return Mode.abs_me.force.nationality;
    }

    /// <summary>
    /// Builds a new combat state on the client and starts it through OnStart. The player side holds
    /// NPC allies first, then the player's units, which come from a corps force, a replay attacker
    /// or the units list. The enemy side comes from issue data or from the combat type. Obstacles
    /// are filtered by the removal lists, and the built state is returned.
    /// </summary>
    public JsonCombatStatus LocalStart(
        JsonCombatType combatType, 
        List<string> units, 
        List<JsonPosition> removeObstaclePositions, 
        List<JsonPosition> removeMinePositions, 
        string _difficulty, 
        UT.CombatIssue _issue, 
        int nonDeployCount, 
        JsonAide[] aides, 
        JsonCombatStatus serverCombatStatus = null, 
        string combat_version = null)
    {
        // Resets the per-battle flags so that nothing from the previous battle carries over.
        enable_fast_result_only = false;
		errorOccurred = false;
        string id = combatType.id;
        bool isBattleEditor = DebugConfig.isBattleEditor;
		if ( string.IsNullOrEmpty(combat_version) ) combat_version = CURRENT_VERSION;
        DebugHelper.Assert(combatType != null, "invalid combat id: " + id);
		// An empty difficulty falls back to the server-chosen difficulty for this combat type. The
		// result must be a key of GameConfig.Difficulties.
		string difficulty = string.IsNullOrEmpty(_difficulty) ? Util_ServerValue.Combat.GetCombatDifficulty(combatType) : _difficulty;
		CombatDifficulty _CombatDifficulty = GameConfig.Difficulties[difficulty];
        JsonCombatStatus combat = new JsonCombatStatus();
        combat.id = id;
        combat.status = "progress";
        combat.turn = 1;
		combat.difficulty = difficulty;
        combat.Stat.nondeployCount = nonDeployCount;
		combat.version = combat_version;
        // Server-provided state is merged into the new object before anything else is set on it.
        if (serverCombatStatus != null)
        {
            combat.UpdateServerCombat(serverCombatStatus);
        }
        // Ladder, replay and corps battles share the issue's seed, so both sides simulate the same
        // random outcomes.
        if (combatType.isLadder || combatType.isReplay || combatType.isCorpsCombat)
        {
            if (_issue != null)
            {
                combat.random_seed = _issue.LadderRandomSeed;
            }
        }
		// When the server option is on, the seed is offset by both current turn values, so each
		// corps turn plays out differently.
		if ( combatType.isCorpsCombat && _issue != null && Util_ServerValue.Corps.IsChangeRandomSeedByTurn() )
		{
			combat.random_seed += _issue.corpsCombat.GetCurrentTurn(true);
			combat.random_seed += _issue.corpsCombat.GetCurrentTurn(false);
		}
		// The first tutorial battle always uses a fixed seed, so its scripted outcome repeats.
		// This overrides every seed set above.
		if ( ContentsConfig.firstTutorialBattle )
		{
			combat.random_seed = 1234;
		}
		// Secret-weapon battles copy the season's shared unit hp and settings into the combat.
		// This reads _issue without a null check.
		if( combatType.isSecretWeapon && _issue.secretWeaponSeason != null)
		{
			combat.secretweapon_hp = _issue.secretWeaponSeason.unit_hp;
			combat.secretweapon_season = _issue.secretWeaponSeason.id;
			combat.secretweapon_hide_hp = _issue.secretWeaponSeason.hide_hp;
		}
		
        JsonCombatForce _myForce = new JsonCombatForce();
        _myForce.category = "player"; // player is human
        _myForce.name = GetMyForceName(_issue); // player is human
        _myForce.nationality = GetMyNationality(_issue); // player is human
        List<JsonCombatUnit> _myUnits = new List<JsonCombatUnit>();
        // Running index for player-side unit keys. NPCs take the first indices and the player's
        // units continue from there, so two NPCs take 0 and 1 and the first player unit takes 2.
        int _p = 0;
        int _extraNpcUnitLevel = GetExtraNPCUnitLevel(combatType);
        int _maxExtraNpcUnitLevel = GameConfig.MAX_EXTRA_NPC_UNIT_LEVEL;

        if (combatType.npc_units != null)
        {
            for(int i=0; i<combatType.npc_units.Length; i++)
            {
                // 예외처리
                if (combatType.npc_units[i].incoming_turn != 0) // 적 출현을 위한 기능
                    continue;
                // In the editor, NPC entries named "player" are placement slots and are not real
                // allies.
                if (isBattleEditor)
                {
                    if (combatType.npc_units[i].nickname == "player")
                    {
                        continue;
                    }
                }
                // NPCs are scaled by difficulty and by the extra NPC level from losing streaks.
                JsonCombatUnit unit = JsonCombatUnit.Create(combatType.npc_units[i], "n", _p++, _CombatDifficulty, _extraNpcUnitLevel, _maxExtraNpcUnitLevel);
                _myUnits.Add(unit);
                DebugHelper.Assert(unit.hp <= unit.hp_max, string.Format("npc hp={0}/{1}", unit.hp,unit.hp_max));
            }
        }

        // Corps battles take the player's units from the corps force together with that force's
        // own aides, not the current player's aides.
        if (combatType.isCorpsCombat)
        {
            for(int i=0; i<_issue.corpsCombat.myForce.units.Length; i++)
            {
                var unit = _issue.corpsCombat.myForce.units[i];
                var cloned = JsonCombatUnit.Create(unit, "p", _p++, unit.x, unit.y);
                cloned.original = unit.original;
                Helper.Net.FixMyUnit(cloned);
                ApplyMyAideBonus(cloned, _issue.corpsCombat.myForce.aides);
                _myUnits.Add(cloned);
            }
        }
        else if (combatType.isReplay)
        {
            // Replays rebuild the attacker exactly as recorded, including its aides and the
            // obstacles it placed.
            JsonLadderForce atk = _issue.LadderHistory.attacker;
            foreach (JsonCombatUnit unit in atk.units)
            {
                JsonCombatUnit cloned = JsonCombatUnit.Create(unit, "p", _p++, unit.x, unit.y);
                Helper.Net.FixMyUnit(cloned);
                ApplyMyAideBonus(cloned, atk.aides);
                _myUnits.Add(cloned);
            }
            AddMyCombatObstacles(combatType, atk.obstacles);
        }
        else if (units != null)
        {
            // units contains all user units (ids and positions)
            for (int i = 0; i < units.Count; i += 3)
            {
                // The units list is flat triples of id, x and y. For example, {"17","1","2"}
                // places unit 17 at (1,2). Its length must be a multiple of three.
                int unitID = int.Parse(units[i]);
                int posX = int.Parse(units[i + 1]);
                int posY = int.Parse(units[i + 2]);
                JsonUnit myUnit = GetMyUnit(combatType, unitID);
                JsonCombatUnit cloned = JsonCombatUnit.Create(myUnit, "p", _p++, posX, posY);
                ApplyMyAideBonus(cloned, null);
                cloned.original = unitID;
                _myUnits.Add(cloned);
            }
            // Secret-weapon battles add the server's obstacles to the combat type before the
            // obstacles are generated below. This reads serverCombatStatus without a null check.
            if (combatType.isSecretWeapon == true)
            {
                AddMyCombatObstacles(combatType,serverCombatStatus.obstacles);
            }
        }

        _myForce.units = _myUnits.ToArray();

        JsonCombatForce _enemyForce = new JsonCombatForce();
        _enemyForce.category = "enemy"; // enemy is com
        _enemyForce.name = GetEnemyForceName(combatType, _issue); // enemy is com
        string enemyNationality = null;
        // Extra enemy levels from winning streaks apply only when enemy units are built from the
        // combat type.
        int extraEnemyUnitLevel = GetExtraUnitLevel(combatType);
        int maxExtraUnitLevel = GameConfig.MAX_EXTRA_ENEMY_UNIT_LEVEL;

        JsonCombatUnitType[] enemy_units = combatType.enemy_units;

        // Without enemy definitions the enemy force keeps no units and no nationality. The
        // nationality worked out here is not stored on the force.
        if (enemy_units == null)
        {
            Debug.LogError("enemy_units is null!!!!");

            if (!TypeUtil.isUS(Mode.me.force.nationality))
            {//유저 국가
                enemyNationality = "us";
            }else{
                enemyNationality = "germany";
            }
            

        }else{

            List<JsonCombatUnit> _enemyUnits = new List<JsonCombatUnit>();

            for (int i = 0; i < enemy_units.Length; i++)
            {
                JsonCombatUnitType ut = enemy_units[i];
                

                JsonUnitType jsonUnitType;
                // The nationality comes from the first enemy type found in metadata. This check
                // runs before late arrivals are skipped, so a late arrival can also set it.
                if (ut != null && string.IsNullOrEmpty(enemyNationality) && Mode.meta.unitTypes.TryGetValue(ut.unit_type, out jsonUnitType))
                {
                    enemyNationality = jsonUnitType.nationality;
                }

                // 예외처리
                if (ut != null && ut.incoming_turn != 0) // 적 출현을 위한 기능
                    continue;

                JsonCombatUnit unit = null;
                // Enemy sources in priority order are defense units, invasion units, ladder or
                // replay opponent, corps enemy, secret weapon, and otherwise the combat type
                // definition. The first four match by position i, so they follow the order of the
                // definition.
                if( _issue != null && _issue.JDefenseEnemyUnits != null && i < _issue.JDefenseEnemyUnits.Length )
                {
                    JsonCombatUnit defUnit = _issue.JDefenseEnemyUnits[i];
                    unit = JsonCombatUnit.Create(defUnit, "e", i, defUnit.x, defUnit.y);
                    Helper.Net.FixEnemyUnit(unit);
                    unit.original = defUnit.id;
                }
                else if( _issue != null && _issue.JInvasion != null && _issue.JInvasion.enemy_units != null && i < _issue.JInvasion.enemy_units.Length )
                {
                    // Invasion and ladder units, like defense units, keep their own positions and
                    // link back to their source id through original.
                    JsonCombatUnit invUnit = _issue.JInvasion.enemy_units[i];
                    unit = JsonCombatUnit.Create(invUnit, "e", i, invUnit.x, invUnit.y);
                    Helper.Net.FixEnemyUnit(unit);
                    unit.original = invUnit.id;
                }
                else if (_issue != null && _issue.JCombatType != null && (_issue.JCombatType.isLadder || _issue.JCombatType.isReplay) && _issue.JLadderEnemy != null && i < _issue.JLadderEnemy.units.Length)
                {
                    JsonCombatUnit ladUnit = _issue.JLadderEnemy.units[i];
                    unit = JsonCombatUnit.Create(ladUnit, "e", i, ladUnit.x, ladUnit.y);
                    Helper.Net.FixEnemyUnit(unit);
                    unit.original = ladUnit.id;
                }
                else if ( _issue != null && _issue.JCombatType != null && _issue.JCombatType.isCorpsCombat && _issue.corpsCombat != null && _issue.corpsCombat.enemyForce != null )
                {
                    // Corps enemy units are indexed by i without a length check against the corps
                    // force.
                    var corpsUnit = _issue.corpsCombat.enemyForce.units[i];
                    unit = JsonCombatUnit.Create(corpsUnit, "e", i, corpsUnit.x, corpsUnit.y);
                    Helper.Net.FixEnemyUnit(unit);
                    unit.original = corpsUnit.original;
                }
                else if ( _issue != null && _issue.JCombatType != null && _issue.JCombatType.isSecretWeapon == true)
                {
                    // The secret-weapon boss uses the season's shared hp pool, and damage already
                    // dealt is subtracted. For example, hp 10000 with damage 2500 starts at 7500.
                    unit = JsonCombatUnit.Create(ut, "e", i, _CombatDifficulty, extraEnemyUnitLevel, maxExtraUnitLevel);
					if(_issue.secretWeaponSeason != null)
					{
						unit.hp_max = _issue.secretWeaponSeason.hp;
						unit.hp = unit.hp_max - _issue.secretWeaponSeason.damage;
					}
                }
                else
                {
                    // Keys use i rather than a running counter, so late-arrival slots leave gaps
                    // in the "e" keys.
                    unit = JsonCombatUnit.Create(ut, "e", i, _CombatDifficulty, extraEnemyUnitLevel, maxExtraUnitLevel);
                }

                // Every enemy gets the passed aides' bonus. Passing null aides adds nothing.
                ApplyEnemyAideBonus(aides, unit);
                _enemyUnits.Add(unit);

                DebugHelper.Assert(unit.hp <= unit.hp_max, string.Format("enemy hp={0}/{1}", unit.hp,unit.hp_max));
            }

            _enemyForce.nationality = enemyNationality; // enemy is com
            _enemyForce.units = _enemyUnits.ToArray();
        }


        // Forces are always ordered player first, enemy second.
        combat.forces = new JsonCombatForce[]{_myForce, _enemyForce};
        // This overload skips every ground obstacle. Ground obstacles are built separately on the
        // next line.
        combat.obstacles = CreateCombatObstacles(combatType, removeObstaclePositions);
        combat.groundObstacles = CreateCombatGrounds(combatType, removeObstaclePositions, removeMinePositions);
        combat.reward = new CombatReward();
        // Turn order is computed only after all units and bonuses are in place.
        combat.ResetBattleOrder();

        OnStart(combat);
        return combat;
    }

    /// <summary>
    /// Appends cloned obstacles to the combat type's own obstacle list, which changes the combat
    /// type object that was passed in. Every call adds more, so later obstacle generation for that
    /// object includes them.
    /// </summary>
    void AddMyCombatObstacles(JsonCombatType combatType, JsonCombatObstacle[] obstacles)
    {
        int count = (combatType.obstacles == null) ? 0 : combatType.obstacles.Length;
        int count2 = (obstacles == null) ? 0 : obstacles.Length;
        JsonCombatObstacleInstance[] obstacles2 = new JsonCombatObstacleInstance[count + count2];
        for (int i = 0; i < count; i++)
        {
            obstacles2[i] = combatType.obstacles[i];
        }
        for (int i = 0; i < count2; i++)
        {
            JsonCombatObstacleInstance cloned = obstacles[i].CreateCombatObstacleInstance();
            Helper.Net.FixMyObstacles(cloned);
            obstacles2[count + i] = cloned;
        }
        combatType.obstacles = obstacles2;
    }

    /// <summary>
    /// Adds the bonus to both the current and the max value of each stat, which keeps their gap the
    /// same. Units whose type is missing from metadata get nothing.
    /// </summary>
    public static void ApplyAideBonus(AideBonus bonus, JsonCombatUnit unit)
    {
        JsonUnitType locType;
        if (Mode.meta.unitTypes.TryGetValue(unit.unit_type, out locType))
        {
            unit.attack += bonus.attack;
            unit.attack_max += bonus.attack;
            // 원래 100% 값에 증가 비율 값을 더한다.
            unit.accuracy += bonus.accuracy;
            unit.accuracy_max += bonus.accuracy;
            unit.armor += bonus.armor;
            unit.armor_max += bonus.armor;
            unit.critical += bonus.critical;
            unit.critical_max += bonus.critical;
            unit.evade += bonus.evade;
            unit.evade_max += bonus.evade;
            unit.speed += bonus.speed;
            unit.speed_max += bonus.speed;
            unit.counter += bonus.counter;
            unit.counter_max += bonus.counter;
        }
    }

    /// <summary>
    /// With history aides, the bonus is rebuilt from recorded aides, as in replays and corps
    /// battles. Otherwise the current player's aides are used.
    /// </summary>
    public static void ApplyMyAideBonus(JsonCombatUnit unit, JsonAide[] historyAides = null)
    {
        JsonUnitType locType;
        if (Mode.meta.unitTypes.TryGetValue(unit.unit_type, out locType))
        {
            AideBonus aideBonus = null;
            if (historyAides != null)
            {
                aideBonus = AideBonus.GetAideCategoryBonus(historyAides, locType.category);
            }
            else
            {
                aideBonus = Mode.GetMyAideCategoryBonus(locType.category);
            }
            ApplyAideBonus(aideBonus, unit);
        }
    }

    /// <summary>
    /// Null aides mean the enemy has no aide bonus at all.
    /// </summary>
    public static void ApplyEnemyAideBonus(JsonAide[] aides, JsonCombatUnit enemyUnit)
    {
        if (aides != null)
        {
            JsonUnitType ut;
            if (Mode.meta.unitTypes.TryGetValue(enemyUnit.unit_type, out ut))
            {
                AideBonus aideBonus = AideBonus.GetAideCategoryBonus(aides, ut.category);
                ApplyAideBonus(aideBonus, enemyUnit);
            }
        }
    }

    /// <summary>
    /// Turns a flat list of alternating x and y strings into positions. For example,
    /// {"3","4","6","1"} becomes (3,4) and (6,1). A trailing x without a y is dropped, and a null
    /// list returns null.
    /// </summary>
    List<JsonPosition> ConvertObstaclePositions(List<string> removeGroundObstacles)
    {
        // require even number
        List<JsonPosition> removeObstaclePositions = null;
        if (removeGroundObstacles != null)
        {
            removeObstaclePositions = new List<JsonPosition>();
            int x = 0;
            int i = 0;
            foreach (string s in removeGroundObstacles)
            {
                if (i % 2 != 0)
                {
                    int y = int.Parse(s);
                    removeObstaclePositions.Add(new JsonPosition(x, y));
                }
                else
                {
                    x = int.Parse(s);
                }
                i++;
            }
        }
        return removeObstaclePositions;
    }

    JsonCombatObstacle[] CreateCombatObstacles(JsonCombatType combatType, List<JsonPosition> removeObstaclePositions)
    {
        return CreateCombatObstacles(combatType, removeObstaclePositions, true);
    }
    
    /// <summary>
    /// Creates runtime obstacles from the combat type. When skipBlock is true, every ground
    /// obstacle is skipped. When it is false, only ground obstacles of category "block" are kept.
    /// Any obstacle at a removed position is also dropped.
    /// </summary>
    JsonCombatObstacle[] CreateCombatObstacles(JsonCombatType combatType, List<JsonPosition> removeObstaclePositions, bool skipBlock)
    {
        List<JsonCombatObstacle> _objects = new List<JsonCombatObstacle>();
        if (combatType.obstacles != null)
        {
            for (int i = 0; i < combatType.obstacles.Length; i++)
            {
                JsonCombatObstacleInstance obst = combatType.obstacles[i];
                JsonCombatObstacleType _type = Mode.meta.combatObstacleTypes[obst.obstacle_type];
                if (_type.isGroundObstacle)
                {
                    if ( skipBlock || (!skipBlock && _type.category != "block") )
                    {
                        continue;
                    }
                }
                if (removeObstaclePositions != null)
                {
                    if (HasPosition(removeObstaclePositions, obst.x, obst.y))
                    {
                        continue;
                    }
                }
                bool hasResource = !string.IsNullOrEmpty(obst.resource);
                JsonCombatObstacle _obst = new JsonCombatObstacle();
                // Corps battles keep the template's obstacle id. Other battles use the template
                // index.
                if (combatType.isCorpsCombat)
                {
                    _obst.id = obst.id;
                }else{
                    _obst.id = i;
                }
                // The key uses the template index, so keys stay the same when earlier obstacles
                // are removed.
                _obst.key = "o"+i;
                _obst.obstacle_type = obst.obstacle_type;
                _obst.x = obst.x;
                _obst.y = obst.y;
                // A template hp above 0 overrides the type's default hp.
                _obst.hp = (obst.hp > 0) ? obst.hp : _type.hp;
                // Obstacles that carry a resource measure their max against the template hp. Plain
                // obstacles use the type's hp.
                _obst.hp_max = (!hasResource) ? _type.hp : obst.hp;
                _obst.resource = obst.resource;
                _obst.amount = obst.amount;
                _objects.Add(_obst);
            }
        }
        return _objects.ToArray();
    }

    /// <summary>
    /// Linear search for an exact grid match.
    /// </summary>
    bool HasPosition(List<JsonPosition> posList, int x, int y)
    {
        bool has = false;
        foreach (JsonPosition pos in posList)
        {
            if (pos.x == x && pos.y == y)
            {
                has = true;
                break;
            }
        }
        return has;
    }

    /// <summary>
    /// Builds the ground obstacles. Mines are filtered by the mine removal list, and other ground
    /// obstacles by the obstacle removal list. Every ground obstacle starts at full type hp and
    /// carries no resource.
    /// </summary>
    JsonCombatObstacle[] CreateCombatGrounds(JsonCombatType combatType, List<JsonPosition> removeObstaclePositions, List<JsonPosition> removeMinePositions)
    {
        List<JsonCombatObstacle> _gObjects = new List<JsonCombatObstacle>();
        if (combatType.obstacles != null)
        {
            for (int i = 0; i < combatType.obstacles.Length; i++)
            {
                JsonCombatObstacleInstance obst = combatType.obstacles[i];
                JsonCombatObstacleType _type = Mode.meta.combatObstacleTypes[obst.obstacle_type];
                if (!_type.isGroundObstacle)
                    continue;

                if (_type.isMine && removeMinePositions != null)
                {
                    if (HasPosition(removeMinePositions, obst.x, obst.y))
                        continue;
                }
                else if (!_type.isMine && removeObstaclePositions != null)
                {
                    if (HasPosition(removeObstaclePositions, obst.x, obst.y))
                        continue;
                }
                JsonCombatObstacle _obst = new JsonCombatObstacle();
                _obst.id = i;
                // The "g" prefix keeps ground keys apart from the "o" keys of normal obstacles
                // that share the same template index.
                _obst.key = "g"+i;
                _obst.obstacle_type = obst.obstacle_type;
                _obst.x = obst.x;
                _obst.y = obst.y;
                _obst.hp = _type.hp;
                _obst.hp_max = _type.hp;
                _obst.resource = string.Empty;
                _obst.amount = 0;
                _gObjects.Add(_obst);
            }
        }
        return _gObjects.ToArray();
    }

    /// <summary>
    /// Battle the specified mode, action and target.
    /// </summary>
    /// <param name="mode">Mode.</param>
    /// <param name="action">Action.</param>
    /// <param name="target">Target.</param>
    /// <param name="forceCategory">Force category.</param>
    /// <param name="onComplete">On complete.</param>
    /// <param name="option">Option.</param>
    public IEnumerator Battle(string mode, string action, JsonPosition target, string forceCategory, BattleCompleted onComplete, string option)
    {
        // Without a started or joined battle, there is nothing to simulate.
        if (combat == null)
        {
            if (DebugHelper.enableLog)
            {
                Debug.LogError("Start/Join required");
            }
            yield break;
        }
        
        JsonCombatLog log = new JsonCombatLog();
        StartBattle.Response response = new StartBattle.Response();

        try
        {
            // Any failed check or exception from here on is caught below. The step is then
            // dropped, no callback fires and errorOccurred is set.
            DebugHelper.Assert(combat.status == "progress", "combat already ended. status>" + combat.status);

            // Outside ladder and corps modes, the state is verified before each step when the
            // server's validation mode is "hard", which is also the default.
            if ( !ContentsConfig.ladderCombatMode && !ContentsConfig.corpsCombatMode )
            {
                if ( Util_ServerValue.GetConfig("validate_combat_mode", "hard") == "hard" )
                {
                    bool verify = VerifyHelper.IsValidCombat(combat);
                    if (!verify)
                    {
                        throw new System.Exception("verify failed");
                    }
                }
            }

            // Auto mode lets the simulator choose, so any given action is discarded.
            if (mode == "auto")
            {
                action = null;
            }
            else if (mode == "manual")
            {
                // Manual attack, defense and dodge need the player to act first this turn. The
                // first tutorial battle is exempt.
                if (action == "attack" || action == "defense" || action == "dodge")
                {
					if ( !ContentsConfig.firstTutorialBattle )
					{
						DebugHelper.Assert(combat.is_player_first, "not player turn");
					}
                }
            }
            else if (mode == "tactic")
            {
                // An unknown tactic name fails here, before the simulation runs.
                JsonTacticType tactic = Mode.meta.tacticTypes[action];
                DebugHelper.Assert(tactic != null, "invalid tactic: " + action);
            }

            JsonCombatType combat_type = Mode.CurrentCombat.Type;
            // A fresh simulator is built on every step from the combat state. Save then writes its
            // results back into that same object.
            BattleSimulator simulator = new BattleSimulator(combat, combat_type);
            DebugHelper.Assert(!simulator.is_ended, "simulation completed");
            simulator.Run(mode, action, target, forceCategory, option);
            simulator.Save(combat);

            if (mode == "auto")
            {
                combat.stat.auto += 1;
            }
            else if (mode == "manual")
            {
                combat.stat.manual += 1;
            }

            log.mode = mode;
            log.action = action;
            log.target = target;
            // The log records the inputs of the step, not its results.
            logs.Add(log);

            response.combat = combat;
            response.history = new JsonCombatHistory[simulator.history.Count];
            for (int i = 0; i < response.history.Length; i++)
            {
                response.history[i] = simulator.history[i];
            }
			
            // The updated state is saved before the callback runs, so the callback sees state that
            // is already on disk.
            Util.StartCoroutine(Save());
            if (onComplete != null)
            {
                onComplete(response);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged only when debug logging is on, but they are always reported
            // through the external error call.
            if (DebugHelper.enableLog)
            {
                Debug.LogWarning(ex);
            }
            BaseExternalAPICaller.CallFlurryError("CombatSimulator", ex.ToString(), "EXCEPTION");
			
			errorOccurred = true;
        }
    }
	
    private static bool CheckAITactic(JsonCombatStatus combat, ref string mode, ref string action, ref JsonPosition target)
    {
		return false;
    }    

    /// <summary>
    /// Waits until the battlefield is ready, checks the tutorial script in the first tutorial
    /// battle, then runs Battle with the shared completion handler.
    /// </summary>
    private IEnumerator Run(string mode, string action, JsonPosition target, string forceCategory, string option)
    {
		bool is_turn_end = true;
        // In replay mode, waiting lasts as long as the replay is paused. In normal play, it lasts
        // as long as a unit is being dragged.
        if (ContentsConfig.combatReplayMode)
        {
            while (ContentsConfig.combatReplayPause)
            {
                yield return null;
            }
        }
		else if ( !ContentsConfig.combatReplayMode && !ContentsConfig.ladderCombatMode && !ContentsConfig.corpsCombatMode )
		{
			// 유닛 드래그 중 실행되는 케이스가 있어 유닛 arrow 없애고 들어옴.
			while ( MouseControl_Battle.isDraggingUnit )
			{
				yield return null;
			}
		}
		
		#region 튜토리얼 검증 코드
		if(ContentsConfig.firstTutorialBattle)
		{
			string autoRun = TutorialHelper.instance.GetAutoRun();
			string actionType = TutorialHelper.instance.GetActionType();

			string[] objectTag = TutorialHelper.instance.GetObjectTag();

			// When the tutorial step runs automatically, the scripted action and target replace
			// the caller's values.
			if("auto" == autoRun)
			{
				// 정말 유저가 선택한 좌표로 갔는지 확인
				if("auto" != actionType)
				{
					// The first object tag holds the target as "x,y".
					string[] pos = objectTag[0].Split(',');
					mode = "manual";
					action = actionType;
					target = new JsonPosition(Int32.Parse(pos[0]),Int32.Parse(pos[1]));

					// 에너지유닛일 경우 에너지 좌표까지체크해야함. 유니크 좌표가 있는데 멀티히팅가능한 좌표가 오면 엔진에 넘기는값이 잘못 들어간다	.
					WarcloudBattlefield wbf_ = WarcloudApp.Main.Object.GetComponent<WarcloudBattlefield>();
					string unit_type = wbf_.ActiveFighter.bunit.Type.id_;

					// For nurse and mechanic units, the target is mapped through the field unit to
					// its canonical position before it reaches the engine.
					if(unit_type.Contains("nurse") || unit_type.Contains("mechanic") )
					{
						FieldUnit fu = wbf_.GetFieldUnit(target.x, target.y, false);
						target = WarcloudBattlefield.GetJsonPosition(fu);
					}
				}

				// Reports the scripted target to the tutorial for checking.
				TutorialHelper.instance.VerifyTarget(actionType,objectTag[0]);
			}
			else if("click" == actionType)
			{
				DebugHelper.Assert(null != target,"empty target");
				string tag = "ally";
				int x = target.x;
				int y = target.y;
				
				// Columns 0 to 4 are the ally side, mirrored on both axes. Columns from 5 on are
				// the enemy side, shifted left by 5 with y mirrored. For example, (1,3) becomes
				// "ally#3,1" and (7,0) becomes "enemy#2,4".
				if(target.x < 5 )
				{
					x = 4 - target.x;
					y = 4 - target.y;
				}
				else
				{
					tag = "enemy";
					x = (target.x - 5);
					y = 4 - target.y;
				}

				bool ret = TutorialHelper.instance.VerifyTarget("click", tag + "#" + x + "," + y);
				// The click step needs the tutorial to accept the target.
				DebugHelper.Assert(is_turn_end == ret,"not proper target");
			}
		}
		#endregion
		
		string strpos = "X,X";
        if (target != null)
        {
            strpos = target.x+","+target.y;
        }
        Debug.LogWarning(">>>>>SIM-Run---------------"+mode+":"+action+":"+strpos+":"+forceCategory);
        // Run waits for Battle to finish, so callers that wait on Run also wait for the step.
        yield return Util.StartCoroutine(Battle(mode, action, target, forceCategory, OnBattleCompleted, option));
    }

    /// <summary>
    /// The action methods below start Run and return at once. Results arrive through the completion
    /// handler, and errors through errorOccurred.
    /// </summary>
    public void Auto()
    {
        Util.StartCoroutine(this.Run("auto", string.Empty, null, string.Empty, null));
    }

    public void Attack(JsonPosition target)
    {
        Util.StartCoroutine(this.Run("manual", "attack", target, string.Empty, null));
    }

    public void Fury(JsonPosition target)
    {
        Util.StartCoroutine(this.Run("manual", "fury", target, string.Empty, null));
    }

    public void Dodge()
    {
        Util.StartCoroutine(this.Run("manual", "dodge", null, string.Empty, null));
    }

    public void Pass()
    {
        Util.StartCoroutine(this.Run("manual", "pass", null, string.Empty, null));
    }

    public void Tactic(string action, JsonPosition target, string forceCategory, string option)
    {
        Util.StartCoroutine(this.Run("tactic", action, target, forceCategory, option));
    }

    /// <summary>
    /// Same as Tactic for the player's force, but returns the coroutine so a caller can wait for
    /// the step to finish.
    /// </summary>
    public IEnumerator TacticWait(string action, JsonPosition target, string option)
    {
        yield return Util.StartCoroutine(this.Run("tactic", action, target, "player", option));
    }

    /// <summary>
    /// Moves the first unit with this key in either force. An unknown key changes nothing, and
    /// nothing is saved here.
    /// </summary>
    public void MoveUnit(string key, int x, int y)
    {
        foreach (JsonCombatForce force in combat.forces)
        {
            foreach (JsonCombatUnit unit in force.units)
            {
                if (unit.key == key)
                {
                    unit.x = x;
                    unit.y = y;
                    return;
                }
            }
        }
    }
}
