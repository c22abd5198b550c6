/*
 * Holds process-wide static mode state: which basecamp or combat context is active, cached
 * neighbor data, and a count of pending neighbor requests. The state decides whether Player and me
 * resolve to the local player or to the neighbor, while abs_me always reads the local player's
 * data from Util.RPC. The lookup helpers walk the player's aides, flags, unlocks, events and
 * rankings, often pairing entries with metadata types. ResetStatic and ClearCombat set the state
 * to IDLE, and FixCombat stores the combat status on Warcloud.Instance.
 */
using System;
using UnityEngine;

public class Mode
{
	public enum STATE
	{
		BASECAMP_MINE,
		BASECAMP_NEIGHBOR,
		OPERATION,
		COMBAT_NEW,
		COMBAT_MINE,
		BASECAMP_INVASION,
		BASECAMP_VISIT,
		IDLE,
	} 

	/// <summary>
	/// Only meaningful during an invasion, because IsRevenge combines it with AtInvasion, so a
	/// value left over from an earlier invasion is ignored in other states.
	/// </summary>
	static bool isRevenge_ = false;
	public static string DefaultBasecampFence = "none";
	public static string DefaultBasecampTile = "default";

	/// <summary>
	/// Counts neighbor requests that are still running. SetJsonNeighbor and ResetStatic zero it,
	/// UpdateJsonNeighbor keeps it, and IsEnableSupport subtracts it from the neighbor's energy.
	/// </summary>
	static int mNeighborRequestCount = 0;
	
	public static WCombatIssueInterface CombatIssue = new WCombatIssueInterface();

	/// <summary>
	/// As a static enum field it starts at the first member, BASECAMP_MINE, until something assigns
	/// it.
	/// </summary>
	static STATE state_;
	public static STATE State {
		set { state_ = value; }
		get { return state_; }
	}

	public static bool IsState( STATE _s ) { return state_.Equals(_s); }

	static JsonNeighbor jneighbor_ = null;
	static string nationality_ = null;
	static string forcename_ = null;

	public static bool AtNeighbor	{
		get { return state_ == STATE.BASECAMP_NEIGHBOR;	}
	}

	public static bool AtHome	{
		get { return state_ == STATE.BASECAMP_MINE;	}
	}

	public static bool AtInvasion	{
		get { return state_ == STATE.BASECAMP_INVASION;	}
	}

	public static bool IsRevenge	{
		get { return AtInvasion && isRevenge_; }
	}

	/// <summary>
	/// Leaves the state at IDLE through ClearCombat, not at BASECAMP_MINE, so InitState or
	/// SetMyBasecamp is needed to return home. The cached nationality and forcename are read again
	/// on next access.
	/// </summary>
	public static void ResetStatic()	{
		ClearCombat();
		nationality_ = null;
		jneighbor_ = null;
		mNeighborRequestCount = 0;
		forcename_ = null;
	}



	/// <summary>
	/// At home this gives wPlayer, and in neighbor, invasion or visit states it gives wNeighbor.
	/// OPERATION, both combat states and IDLE fall back to wPlayer.
	/// </summary>
	public static WPlayer Player	{
		get {
			if ( state_ == STATE.BASECAMP_MINE )
				return Warcloud.Instance.wPlayer;
			else if ( state_ == STATE.BASECAMP_NEIGHBOR|| state_ == STATE.BASECAMP_INVASION || state_ == STATE.BASECAMP_VISIT)
				return Warcloud.Instance.wNeighbor;
			return Warcloud.Instance.wPlayer;
		}
	}

	/// <summary>
	/// Uses the same state mapping as Player, choosing between the RPC's me and neighbor data, so
	/// basecamp helpers that read me see the visited base.
	/// </summary>
	public static Me me {
		get {
			if ( state_ == STATE.BASECAMP_MINE )
				return Util.RPC.me;
			else if ( state_ == STATE.BASECAMP_NEIGHBOR|| state_ == STATE.BASECAMP_INVASION || state_ == STATE.BASECAMP_VISIT)
				return Util.RPC.neighbor;

			return Util.RPC.me;
		}
	}
	
	public static Me abs_me {
		get {
			return Util.RPC.me;
		}
	}
	
	public static Metadata meta {
		get {
			return Util.RPC.metadata;
		}
	}

	/// <summary>
	/// True only when the player's missions already contain the first tutorial mission id.
	/// </summary>
	public static bool IsFirstLogin()
	{
		string missionId = Util.GetFirstTutorialMissionID();

		if (abs_me.missions.ContainsKey(missionId))
		{
			return true;	
		}

		return false;
	}

	public static bool IsEnablePVPEdit()
	{
		// The comparison is inclusive, so a force exactly at the configured level can edit.
		return (abs_me.force.level >= Util_ServerValue.PVP.EnableLevel);
	}

	public static bool HasNPC(JsonAideType info)
	{
		// Default aide types count as owned even without an entry in the player's aides.
		return info.isDefault ||  abs_me.aides.ContainsKey(info.id);
	}

	public static JsonAide GetNPC(string npcType)
	{
		JsonAide target = null;
		abs_me.aides.TryGetValue(npcType,out target);
		return target;
	}

	public static void SetNPCType(string npcType)
	{
	}

	/// <summary>
	/// Returns the force's chosen aide only when the face setting is enabled and the aide is
	/// non-empty; otherwise it returns a default key picked by isDefaultUS.
	/// </summary>
	public static string GetNPCType(bool isDefaultUS)
	{
		if (ContentsConfig.enable_npc_face && !string.IsNullOrEmpty(abs_me.force.aide))
			return abs_me.force.aide;
		else
			return isDefaultUS ? "default-us" : "default-ger";
	}

	/// <summary>
	/// Uses the first aide whose type matches the category, strips "%" and scales the value, so
	/// "15%" becomes 15 and then 0.15. It returns 0 when no aide matches.
	/// </summary>
	public static float GetNPCCombatExpBonus(string category)
	{
		float ret = 0;
		foreach (JsonAide aide in abs_me.aides.Values)
		{
			JsonAideType info;
			if (meta.aideTypes.TryGetValue(aide.id, out info) == true && info.category == category)
			{
				float exp_bonus_value = float.Parse(info.exp_bonus.Replace("%", string.Empty));
				ret = (exp_bonus_value * 0.01f);
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Only aides whose id equals the force's selected aide contribute their type's
	/// deploy_leadership. It is 0 when none is selected or the type is missing from metadata.
	/// </summary>
	public static int GetNPCExtraCombatLeadership()
	{
		int nRet = 0;
		foreach(JsonAide aide in abs_me.aides.Values)
		{
			if( aide.id != abs_me.force.aide ) 
				continue;

			JsonAideType info;
			if (meta.aideTypes.TryGetValue(aide.id, out info) == true )
			{
				nRet += info.deploy_leadership;
			}
		}

		return nRet;
	}

	public static AideBonus GetMyAideCategoryBonus(string unitCategory)
	{
		return GetAideCategoryBonus(unitCategory, abs_me);
	}
	
	/// <summary>
	/// The first aide whose type category matches fills the bonus. With no match, the freshly
	/// constructed AideBonus is returned unchanged.
	/// </summary>
	public static AideBonus GetAideCategoryBonus(string unitCategory, Me _me)
	{
		AideBonus bonus = new AideBonus();
		foreach (JsonAide aide in _me.aides.Values)
		{
			JsonAideType info;
			if (meta.aideTypes.TryGetValue(aide.id, out info) == true && info.category == unitCategory)
			{
				bonus.Reset(aide);
				break;	// 1가지 기능만 하기 때문
			}
		}
		return bonus;
	}

	/// <summary>
	/// Picks the first defense field in dictionary enumeration order, then returns null unless some
	/// building type ends with "-defense". It is also null when there are no fields.
	/// </summary>
	public static JsonDefenseField GetDefenseField()
	{
		JsonDefenseField field = null;
		if(me.defense_fields != null && me.defense_fields.Count > 0)
		{
			foreach ( JsonDefenseField deField in me.defense_fields.Values)
			{
					field = deField;
					break;
			}
			
			// 맵다가들갔는지조사.
			if ( field != null )
			{
				bool bDefense = false;
				foreach ( JsonBuilding building in me.buildings.Values )
				{
					if(building.building_type.EndsWith("-defense"))
					{
						bDefense = true;
						break;
					}
				}

				if( bDefense == false )
					field = null;
			}

		}
		return field;
	}

	/// <summary>
	/// Mirrors GetDefenseField, but requires a building type ending with "-corps".
	/// </summary>
	public static JsonCorpsField GetCorpsField()
	{
		JsonCorpsField field = null;
		if(me.corps_fields != null && me.corps_fields.Count > 0)
		{
			foreach ( JsonCorpsField deField in me.corps_fields.Values)
			{
				field = deField;
				break;
			}

			// 맵다가들갔는지조사.
			if ( field != null )
			{
				bool bCorps = false;
				foreach ( JsonBuilding building in me.buildings.Values )
				{
					if(building.building_type.EndsWith("-corps"))
					{
						bCorps = true;
						break;
					}
				}
				
				if( bCorps == false )
					field = null;
			}
		}
		return field;
	}

    #region ; Ranking
	/// <summary>
	/// Returns -1 when the ranking type is absent or the local user id is not among its items.
	/// </summary>
	public static int GetMyRanking(string rankingType)
	{
		if (abs_me.rankings.ContainsKey(rankingType))
		{
			string userId = abs_me.account.user_id;
			JsonSocialRanking ranking = abs_me.rankings[rankingType];
			foreach (JsonSocialRankingItem rankingItem in ranking.rankings)
			{
				if (rankingItem.user_id == userId)
				{
					return rankingItem.rank;
				}
			}
		}
		return -1;
	}
	#endregion ; Ranking

	/// <summary>
	/// Reads the first "fence" flag of me, which means the neighbor's flags while visiting. It
	/// falls back to DefaultBasecampFence.
	/// </summary>
	public static string basecamp_fence
	{
		get
		{
			foreach( JsonFlag flag in me.force.flags)
			{
				if(flag.name == "fence")
					return flag.value;
			}

			return DefaultBasecampFence;
		}
	}

	public static string basecamp_tile
	{
		get
		{
			foreach( JsonFlag flag in me.force.flags)
			{
				if(flag.name == "tile")
					return flag.value;
			}
			
			return DefaultBasecampTile;
		}
	}
	
	public static bool hasCashEvent
	{
		get
		{
			// True when any game event has the "purchase-reward" category.
			return !(GetGameEvent("purchase-reward") == null);
		}
	}
	
	public static JsonGameEvent GetGameEvent(string category)
	{
		foreach ( JsonGameEvent gameEvent in abs_me.game_events.Values)
		{
			if( gameEvent.category == category)
				return gameEvent;
		}
		
		return null;
	}

	public static bool hasBasecampDecoration( string decoID )
	{
		// These ids match the default fence and tile values, so they count as owned without an
		// unlock.
		if ( decoID == "default" || decoID == "none" )
			return true;

		foreach (JsonGenericType gentype in abs_me.force.unlocks)
		{
			if (gentype.kind == "DecorationType" )
			{
				if ( gentype.id == decoID )
					return true;
			}
		}
		
		return false;
	}

	
    #region ; Neighbor Info

	public static JsonNeighbor JNeighbor		{	get { return jneighbor_; }	}

	public static void SetJsonNeighbor( JsonNeighbor _jvalue)
	{
		// Replacing the neighbor zeroes the pending request count, while UpdateJsonNeighbor keeps
		// it so requests still in flight go on being counted.
		jneighbor_ = _jvalue;
		mNeighborRequestCount = 0;
	}
	
	public static void UpdateJsonNeighbor( JsonNeighbor _jvalue)
	{
		jneighbor_ = _jvalue;
	}
    #endregion ; Neighbor Info

	public static bool IsEnableSupport()
	{
		return IsEnableSupport(1);
	}
	
	/// <summary>
	/// Never true at home. For example, energy 3 with 1 pending request and energyCount 1 gives
	/// 3-1-1=1, so it is allowed; 2 pending requests and energyCount 2 give -1, so it is refused.
	/// </summary>
	public static bool IsEnableSupport(int energyCount)
	{
		return	!IsMine() && 
				null != JNeighbor && 
				0 < JNeighbor.energy && 
				0 <= (JNeighbor.energy - neighborRequestCount - energyCount);
	}
	
	public static bool IsEnemyNeighbor()
	{
		// Compares with the local force's nationality directly, not with the cached nationality
		// property.
		return !IsMine() && JNeighbor != null && JNeighbor.nationality != Mode.abs_me.force.nationality;
	}


	#region ; Neighbor Request Count
	public static  int neighborRequestCount{	get { return mNeighborRequestCount;	}	}

	public static bool HasNeighborRequest()	{	return mNeighborRequestCount > 0;	}
	/// <summary>
	/// Each Start should be matched by one End, because the count feeds IsEnableSupport's energy
	/// check.
	/// </summary>
	public static void StartNeighborRequest() {	++mNeighborRequestCount;			}	
	public static void EndNeighborRequest()	{	--mNeighborRequestCount;			}	
	#endregion ; Neighbor Request Count

	public static void SetMyBasecamp()					{ 	state_ = STATE.BASECAMP_MINE; 		}
	public static void SetNeighborBasecamp()			{	state_ = STATE.BASECAMP_NEIGHBOR;	}
	public static void SetInvasionBasecamp(bool _isRevenge)			{	state_ = STATE.BASECAMP_INVASION;	isRevenge_ = _isRevenge;}
	public static void SetBasecampVisit()				{	state_ = STATE.BASECAMP_VISIT;		}

	public static void InitState()				{ state_ = STATE.BASECAMP_MINE; }

	public static bool IsMine()					{	return state_ == STATE.BASECAMP_MINE;		}

	public static bool IsVisitingBasecamp()		{	return state_ == STATE.BASECAMP_VISIT;		}

	/// <summary>
	/// Passes through Warcloud.Instance.CurrentCombat, which is null when no combat has been fixed.
	/// </summary>
	public static WCombatStatus CurrentCombat	{
		get {
			if ( Warcloud.Instance.CurrentCombat != null )
				return Warcloud.Instance.CurrentCombat;
			else 
				return null;
		}
	}

	public static void ClearCombat()
	{
		state_ =STATE.IDLE;
	}

	/// <summary>
	/// Both combat states build the status from the server json and the issue's combat type.
	/// COMBAT_NEW only logs a mismatch of type ids and still stores the result, and any other state
	/// logs and leaves CurrentCombat as it was. state_ is not changed here.
	/// </summary>
	public static void FixCombat(UT.CombatIssue _issue, STATE _state, JsonCombatStatus _jvalue)
	{
		if( _state == STATE.COMBAT_MINE )
		{
			Warcloud.Instance.CurrentCombat = new WCombatStatus( _jvalue, _issue.JCombatType);
		}
		else if (_state == STATE.COMBAT_NEW ) 
		{
			WCombatStatus tServerType = new WCombatStatus(_jvalue, _issue.JCombatType);

			if( _issue.JCombatType.id != tServerType.Type.id ){
				if (DebugHelper.enableLog) Debug.LogError("Not Same Combat");
			}

			Warcloud.Instance.CurrentCombat = tServerType;
		}
		else
		{
			if (DebugHelper.enableLog) Debug.LogError("NOT COMBAT STATE");
		}
	}

	public static string nationality
	{
		get
		{
			// Cached on first read and cleared only by ResetStatic, so later changes to the
			// force's nationality are not seen.
			if( nationality_ == null )
				nationality_ = abs_me.force.nationality;
			return Mode.nationality_;
		}
	}	
	
	public static string forcename
	{
		get {
			if( forcename_ == null )
			{
				// Stays null until Util.RPC and its me exist, which lets a later read fill the
				// cache.
				if( null != Util.RPC && Util.RPC.me != null)
					forcename_ = abs_me.force.nickname;
			}
			return forcename_;
		}
	}
}
