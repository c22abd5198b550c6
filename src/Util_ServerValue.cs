/*
 * Reads game tuning values from the server config held in Mode.meta and turns them into the
 * numbers the client uses: prices, caps, reward ratios, VIP bonuses, feature switches and PvP
 * values. Most reads go through GetConfig, GetConfigInt, GetConfigFloat, GetConfigDouble or
 * IsEnableConfig, which return a caller-supplied default when the key is missing or unparsable.
 * Other members call Mode.meta.GetConfig and parse it directly, with no default. VIP-based values
 * parse the account's vip_data JSON again on every access. A few values are cached in static
 * fields, and ResetStatic clears the two lazily parsed arrays so the next call parses the config
 * again.
 */
using UnityEngine;
using System.Collections;
using UT;

public class Util_ServerValue {
	public const int LEADERSHIP_MAX = 100;
    public const string AND_BUNDLE_ID = "com.fenrevio.warstory"; 
    public const string IOS_BUNDLE_ID = "com.jaltatro.warstory.one"; 
	
	/// <summary>
	/// Off unless the server config says "true" (case-insensitive).
	/// </summary>
	public static bool show_billing_notice() {
		return IsEnableConfig("show_billing_notice", false);	
	}

    public static bool facebook_desc_IsEnable()
    {
        return IsEnableConfig("facebook_description", false);
    }

	/// <summary>
	/// Cache for COMBAT_SPEED_FACTOR; zero means not yet read, so a configured value of 0 is
	/// fetched and parsed again on every access.
	/// </summary>
	static float combat_speed_factor;
	public static float COMBAT_SPEED_FACTOR {
		get{
			if(combat_speed_factor == 0){
				// No default here: the key is parsed straight from the config, so GetCost depends
				// on it being present and numeric.
				combat_speed_factor = float.Parse(Mode.meta.GetConfig("combat_speed_factor"));
			}
			return combat_speed_factor;
		}
	}
	
	static int combat_day_max;
	/// <summary>
	/// Parsed on every access; the static field only holds the latest base value. Adds the VIP
	/// challenge bonus when the account has VIP data whose "vip"+level key exists in vipInfos.
	/// Example: combat_day_max 5, vip level "3", vip3 challenge bonus 2, gives 7.
	/// </summary>
	public static int COMBAT_DAY_MAX {
        get {
			
			combat_day_max = int.Parse(Mode.meta.GetConfig("combat_day_max"));
			string vip_data = Mode.abs_me.account.vip_data;
			if (string.IsNullOrEmpty(vip_data) == false) {
				Hashtable jsonData=UT.JSON.Parser.ParseJSON(vip_data);
				// Read with "as string", so a level that is not a JSON string becomes null and the
				// key becomes just "vip", which falls through to the base value unless such a key
				// exists.
				string level = jsonData["level"] as string;
				string key;
				key = "vip" + level;
				
				if (Mode.meta.vipInfos.ContainsKey(key) == true) {
					JsonVipInfo vipinfo;
					vipinfo = Mode.meta.vipInfos[key];
					return combat_day_max + vipinfo.battle_bonus.challenge;
				}
			}
			return combat_day_max;
        }		
	}
	
	static int combat_day_reset_cash;
	public static int COMBAT_DAY_RESET_CASH {
		get{
			if(combat_day_reset_cash == 0){
				combat_day_reset_cash = int.Parse(Mode.meta.GetConfig("combat_day_reset_cash"));
			}
			return combat_day_reset_cash;
		}
		
	}
	
	/// <summary>
	/// Cached once non-zero; a missing key or a ratio of 0 leaves it at 0, so the config is read
	/// again on each access.
	/// </summary>
	static float _elite_combat_reward_rate = 0.0f;
	public static float elite_combat_reward_rate{
		get{
			if(_elite_combat_reward_rate == 0f){			
				_elite_combat_reward_rate = GetConfigFloat("combat_elite_win_reward_ratio", 0f);
			}
			return _elite_combat_reward_rate;
		}
	}
	
	
	/// <summary>
	/// Defaults to true when the key is absent, unlike most switches here.
	/// </summary>
	public static bool elite_combat_check_clear{
		get{
			return IsEnableConfig("elite_combat_check_clear", true);
		}
	}
	
	
    /// <summary>
    /// Extra daily resets granted by the VIP level only; no base config value is added, so accounts
    /// without VIP data or without a matching vipInfos entry get 0.
    /// </summary>
    public static int combat_reset_max {
		get {
			string vip_data = Mode.abs_me.account.vip_data;
			if (string.IsNullOrEmpty(vip_data) == false) {
				Hashtable jsonData=UT.JSON.Parser.ParseJSON(vip_data);
				string level = jsonData["level"] as string;
				string key;
				key = "vip" + level;
				
				if (Mode.meta.vipInfos.ContainsKey(key) == true) {
					JsonVipInfo vipinfo;
					vipinfo = Mode.meta.vipInfos[key];
					return vipinfo.battle_bonus.reset;
				}
			}
			return 0;
		}
    }
	
	/// <summary>
	/// Returns "0" when the account has no VIP data; the parsed value can be null when "level" is
	/// not a string.
	/// </summary>
	public static string vip_level {
		get {
			string vip_data = Mode.abs_me.account.vip_data;
			if (string.IsNullOrEmpty(vip_data) == false) {
				Hashtable jsonData=UT.JSON.Parser.ParseJSON(vip_data);
				string level = jsonData["level"] as string;
				return level;
			}
			return "0";
		}
	}
	
	/// <summary>
	/// Reads vip_data.period.remain; -999999 is returned when there is no VIP data or the remain
	/// value is empty.
	/// </summary>
	public static int PeriodicCashRemainCount{
		get{
			string vip_data = Mode.abs_me.account.vip_data;
			if (string.IsNullOrEmpty(vip_data) == false) {
				Hashtable jsonData=UT.JSON.Parser.ParseJSON(vip_data);
				Hashtable periodonData = jsonData["period"] as Hashtable;
				string remainCashCount = periodonData["remain"] as string;
				if(string.IsNullOrEmpty(remainCashCount) == false){
					return int.Parse(remainCashCount);					
				}
			}
			
			return -999999;
		}	
	}	
	
	
	/// <summary>
	/// True only when vip_data.period.last is a non-empty string; the remain count is not
	/// consulted.
	/// </summary>
	public static bool PeriodicCashExist{
		get{
			string vip_data = Mode.abs_me.account.vip_data;
			if (string.IsNullOrEmpty(vip_data) == false) {
				Hashtable jsonData=UT.JSON.Parser.ParseJSON(vip_data);
				
				Hashtable periodonData = jsonData["period"] as Hashtable;
				string lastTime = periodonData["last"] as string;
				if(string.IsNullOrEmpty(lastTime) == false){
					return true;
				}
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Returns the "medalshop" object from the VIP JSON, or null when there is no VIP data or that
	/// entry is not a JSON object.
	/// </summary>
	public static Hashtable MedalShopItems{
		get{
			string vip_data = Mode.abs_me.account.vip_data;
			if (string.IsNullOrEmpty(vip_data) == false) {
				Hashtable jsonData=UT.JSON.Parser.ParseJSON(vip_data);
				
				Hashtable medalShopItems = jsonData["medalshop"] as Hashtable;
				return medalShopItems;				
			}	
						
			return null;
		}
	}
	
	
    /// <summary>
    /// Parses the "advertise" entry of the VIP JSON as an int; 0 when the account has no VIP data.
    /// </summary>
    public static int show_ad_count {
        get
        {
            string vip_data = Mode.abs_me.account.vip_data;
            if (string.IsNullOrEmpty(vip_data) == false)
            {
                Hashtable jsonData = UT.JSON.Parser.ParseJSON(vip_data);

                string advertiseCount = jsonData["advertise"] as string;
                return int.Parse(advertiseCount);
            }
            return 0;
        }
    }

    /// <summary>
    /// Falls back to 5 when advertise_reward_max is missing or empty; a non-empty value must parse
    /// as an int.
    /// </summary>
    public static int show_ad_max
    {
        get
        {
            string countString = Mode.meta.GetConfig("advertise_reward_max");
            if (string.IsNullOrEmpty(countString))
            {
                return 5;
            }
            else
            {
                int count = int.Parse(countString);
                return count;
            }
        }
    }
	
	/// <summary>
	/// Same fallback of 5 as show_ad_max, read from advertise_after_combat.
	/// </summary>
	public static int advertise_after_combat
    {
        get
        {
            string countString = Mode.meta.GetConfig("advertise_after_combat");
            if (string.IsNullOrEmpty(countString))
            {
                return 5;
            }
            else
            {
                int count = int.Parse(countString);
                return count;
            }
        }
    }
	
	
	
	
	/// <summary>
	/// Scores a unit as effective HP plus twice its effective damage plus a fury term. Example:
	/// hp_max 100, armor 100, evade 0 gives 150 HP; attack 10, accuracy 5, critical 10, counter 0
	/// gives 12 damage per hit; speed factor 100, speed 25 gives a turn factor of 200/60;
	/// AreaFactor 1 makes damage 40; fury 2 adds 10; cost is 150+80+10 = 240.
	/// </summary>
	public static int GetCost(JsonUnit u) {
		JsonUnitType ut = Mode.meta.unitTypes[u.unit_type];
		float base_hp = u.hp_max;
		// Armor and evade each add the share armor/(100+armor) of base HP, so 100 armor adds half
		// of hp_max and the share approaches but never reaches hp_max.
		float effective_defence = base_hp*(1f-100f/(100f+u.armor));
		float effective_avoidance = base_hp*(1f-100f/(100f+u.evade));
		float effective_hp = (base_hp+effective_defence+effective_avoidance);
		// At accuracy 5 the full attack value counts; each accuracy point adds one percent of
		// attack.
		float base_damage = u.attack*(95f+u.accuracy)/100f;
		// A critical is valued at double damage, weighted by the critical chance in percent.
		float extra_critical = base_damage*2f*u.critical/100f;
		float extra_counter = base_damage*u.counter/100f;
		// Faster units get a larger turn factor, which grows steeply as 1.6*speed approaches
		// COMBAT_SPEED_FACTOR.
		float extra_turn = 200f/((float)COMBAT_SPEED_FACTOR-1.6f*u.speed);
		float effective_damage = (base_damage+extra_critical+extra_counter)*extra_turn*ut.AreaFactor;
	
		// Fury is weighted 5 per point; heal units add 5 per point of their buff_effect, which
		// must parse as an int.
		float fury = u.fury*5;
		if (ut.buff_category == "heal"){			
			float heal = (int.Parse(ut.buff_effect)*5);			
			fury += heal;
		}
		// Only one of these fury buff bonuses applies, chosen by exact category name.
		if(ut.fury_buff_category == "invincible"){
			fury += 140f;	
		}
		else if(ut.fury_buff_category == "repair"){
			fury += 200f;
		}
		else if(ut.fury_buff_category == "confusion"){
			fury += 220f;
		}

		// The sum is truncated to int, not rounded.
		int cost = (int)(effective_hp+effective_damage*2+fury);
		return cost;
	}
	
	/// <summary>
	/// Reads enable_client_dump only once the RPC object exists and metadata is loaded; before
	/// that, or if the read throws, the result is false.
	/// </summary>
	public static bool IsEnableClientDump(){
		string isSendFlag = string.Empty;
		try{
			if(Util.RPC != null && Util.RPC.metadata_loaded){
				isSendFlag = Mode.meta.GetConfig("enable_client_dump");
				
			}
		}
		catch(System.Exception e){
			
		}		
		
		// Only the text "true" in any letter case enables dumps; null or any other value disables
		// them.
		if(isSendFlag != null && isSendFlag.ToLower() == "true"){
			return true;
		}
		return false;
	}
	
	
	
	/// <summary>
	/// Defaults to true when the key is absent.
	/// </summary>
	public static bool IsEnabledActionHistory() {
		return IsEnableConfig("enable_action_history_for_debug", true);		
	}
	
	public static bool IsEnabledGuestPurchase() {
		return IsEnableConfig("enable_guest_purchase", false);
	}
	
	/// <summary>
	/// The config value is a newline-separated list and the category must match an entry exactly,
	/// with no trimming or case folding; the default list holds two entries.
	/// </summary>
	public static bool IsPopupGameEventCategory(string checkCategory) {
		string gameEventCategory = GetConfig("popup_game_event_category", "register-reward\nlogin-reward");
		if(!string.IsNullOrEmpty(gameEventCategory)) {
			string[] gameEventCategories = gameEventCategory.Split(new char[]{'\n'});
			foreach(string category in gameEventCategories) {
				if(checkCategory == category)
					return true;	
			}
		}
		return false;
	}
	
	/// <summary>
	/// Active only when both date strings are non-empty and JsonProductType.IsOnSaleDate accepts
	/// the range; an empty config value turns the event off.
	/// </summary>
	public static bool IsActiveSummerEvent() {
		string startDate = GetConfig("summer_sale_event_start_date", "2013-07-18");
		string endDate = GetConfig("summer_sale_event_end_date", "2013-08-14");
		return !string.IsNullOrEmpty(startDate) && !string.IsNullOrEmpty(endDate) 
			&& JsonProductType.IsOnSaleDate(startDate, endDate);
	}
	
	/// <summary>
	/// Same rule as IsActiveSummerEvent, using the chusok date keys.
	/// </summary>
	public static bool IsActiveChusokEvent() {
		string startDate = GetConfig("chusok_sale_event_start_date", "2013-08-30");
		string endDate = GetConfig("chusok_sale_event_end_date", "2013-09-20");
		return !string.IsNullOrEmpty(startDate) && !string.IsNullOrEmpty(endDate) 
			&& JsonProductType.IsOnSaleDate(startDate, endDate);
	}
	
	/// <summary>
	/// Same rule as the other sale events, using the campaign bonus date keys.
	/// </summary>
	public static bool IsActiveExpGoldEvent() {
		string campaign_bonus_start_date = GetConfig("campaign_bonus_start_date", "2015-07-01");
		string campaign_bonus_end_date = GetConfig("campaign_bonus_end_date", "2015-07-30");
		return !string.IsNullOrEmpty(campaign_bonus_start_date) &&
			!string.IsNullOrEmpty(campaign_bonus_end_date) && 
			JsonProductType.IsOnSaleDate(campaign_bonus_start_date, campaign_bonus_end_date);
	}
	
	/// <summary>
	/// Highest fever level; GetFeverPoint clamps into 1..3 and GetFeverLevel scans down from this
	/// value.
	/// </summary>
	private const int MaxFeverLevel = 3;
	
	/// <summary>
	/// True when the region-specific cap differs from the raw coin_max. On Korean or OneWorld
	/// builds GetCoinMax returns coin_max itself, so this is false there.
	/// </summary>
	public static bool is_flexible_coin_max {
		get{
			int GET_COIN_MAX = int.Parse(Mode.meta.GetConfig("coin_max"));
			return !(GetCoinMax() == GET_COIN_MAX);
		}
	}
	
	public static int GetTotalWarRequiredLevel() {
		return GetConfigInt("totalwar_required_level", 5);
	}	
	
	public static int GetTotalWarScoreFormulaVersion() {
		return GetConfigInt("totalwar_score_formula_version", 1);
	}	
	
	/// <summary>
	/// Flat cap taken straight from coin_max, with no level scaling.
	/// </summary>
	public static int GetCoinMax_Korean() {
		int GET_COIN_MAX = int.Parse(Mode.meta.GetConfig("coin_max"));
		return GET_COIN_MAX;
	}
	
	/// <summary>
	/// Uses the player's force level from Mode.abs_me.
	/// </summary>
	public static int GetCoinMax_Vietnam() {
		int level = Mode.abs_me.force.level;		
		return GetCoinMax_Vietnam(level);
	}
	
	/// <summary>
	/// Cap grows by one step every COIN_MAX_DIV_LEVEL levels and never exceeds coin_max. Example
	/// with the defaults: level 12 gives 20000 + (12/5)*20000 = 60000, then min with coin_max.
	/// </summary>
	public static int GetCoinMax_Vietnam(int level) {
		int GET_COIN_MAX = int.Parse(Mode.meta.GetConfig("coin_max"));	
		int BASE_COIN_MAX = GetConfigInt("base_coin_max", 20000);
		int COIN_MAX_DIV_LEVEL = GetConfigInt("coin_max_div_level", 5);
		int COIN_MAX_INCREASE_PER_DIV_LEVEL = GetConfigInt("coin_max_increase_by_div_level", 20000);
		
		// level / COIN_MAX_DIV_LEVEL is integer division, so FloorToInt only receives whole
		// numbers; levels 10 to 14 share one cap.
		int currentLevel = BASE_COIN_MAX + Mathf.FloorToInt((level / COIN_MAX_DIV_LEVEL)) * COIN_MAX_INCREASE_PER_DIV_LEVEL;
		return Mathf.Min(currentLevel, GET_COIN_MAX);
	}	
	
	/// <summary>
	/// Finds the first higher level whose cap differs from the current one. Example with the
	/// defaults: from level 12 it checks 13 to 17 and stops at 15, giving next_level 15 and 80000.
	/// </summary>
	public static int GetNextCoinMax_Vietnam(int level, out int next_level) {		
		int COIN_MAX_DIV_LEVEL = GetConfigInt("coin_max_div_level", 5);
		int currentCoinMax = GetCoinMax_Vietnam(level);
				
		// Looks at most one step width ahead, since the cap can change at most once in that many
		// levels.
		for(int i = level+1; i <= level+COIN_MAX_DIV_LEVEL; i++) {
			int findCoinMax = GetCoinMax_Vietnam(i);
			if(findCoinMax != currentCoinMax) {
				next_level = i;
				return findCoinMax;	
			}
		}
		
		// No higher cap within reach, as when coin_max already limits the cap; next_level then
		// equals the level passed in.
		next_level = level;
		return currentCoinMax;
	}	
		
	/// <summary>
	/// Korean and OneWorld builds use the flat coin_max; every other build uses the level-based
	/// cap.
	/// </summary>
	public static int GetCoinMax() {
        if (Version.isKorean() || Version.isOneWorld())
        {
			return GetCoinMax_Korean();	
		}
		else {
			return GetCoinMax_Vietnam();
		}
	}
	
	/// <summary>
	/// When building by aides is enabled, the limit is 1 plus one per medal whose id starts with
	/// "construct" on aides whose id starts with "default". Example: two such medals give 3.
	/// Otherwise the fixed config limit applies, default 12.
	/// </summary>
	public static int concurrentlyConstructLimit {
		get {
			if(IsEnableConfig("concurrently_construct_by_aides", true)) {
				int addedLimit = 0;
				foreach(JsonAide aide in Mode.abs_me.aides.Values) {
					if(aide.id.StartsWith("default")) {
						 foreach(string medal in aide.medals) {
							if(medal.StartsWith("construct"))
								addedLimit++;
						 }
					}
				}
				
				return 1 + addedLimit;
			}
			return GetConfigInt("concurrently_construct_limit", 12);
		}
	}
	
	public static int max_building_count {
		get {
			return GetConfigInt("max_building_count", 2000);	
		}
	}

	/// <summary>
	/// Android bundle id from config, falling back to AND_BUNDLE_ID.
	/// </summary>
	public static string GetBundleID() {
		return GetConfig("android_bundle_id", AND_BUNDLE_ID);
	}

	
	/// <summary>
	/// app01 wins over pubgame when both are true. Every branch strips leading and trailing
	/// backslash, double-quote and space characters, so a config value stored with quotes around it
	/// yields the bare address.
	/// </summary>
	public static string GetMarketAddress(bool app01, bool pubgame) {
		string marketAddress;
		
		if(app01) {
			marketAddress = GetConfig("redirect_pritadex", "http://store.partner-shop.example/app.aspx?SQ=221");
			return marketAddress.TrimStart(new char[]{'\\', '"', ' '}).TrimEnd(new char[]{'\\', '"', ' '});
		}
		else if(pubgame) {
			marketAddress = GetConfig("redirect_pubgame", "http://store.partner-shop.example/app.aspx?SQ=221");
			return marketAddress.TrimStart(new char[]{'\\', '"', ' '}).TrimEnd(new char[]{'\\', '"', ' '});
		}
		else {
			// The default store address is built from GetBundleID, so it follows the
			// android_bundle_id config key.
			marketAddress = GetConfig("redirect_google_play", "https://play.google.com/store/apps/details?id=" + GetBundleID());
			return marketAddress.TrimStart(new char[]{'\\', '"', ' '}).TrimEnd(new char[]{'\\', '"', ' '});
		}
	}

	/// <summary>
	/// Store address used when neither partner flag is set.
	/// </summary>
	public static string GetReviewPage() {
		return GetMarketAddress(false, false);
	}	

	/// <summary>
	/// Looks up the name as an ability type first; failing that, treats it as a unique unit type id
	/// and resolves that unit's ability field. Returns null when neither lookup succeeds.
	/// </summary>
	public static JsonUnitAbilityType GetAbilityType(string ability) {
		JsonUnitAbilityType ability_type;
		if (Mode.meta.unitAbilityTypes.TryGetValue(ability, out ability_type)) {
			return ability_type;
		}
		else {
			JsonUniqueUnitType unit_type;
			if (Mode.meta.uniqueUnitTypes.TryGetValue(ability, out unit_type)) {
				if (!string.IsNullOrEmpty(unit_type.ability) && Mode.meta.unitAbilityTypes.TryGetValue(unit_type.ability, out ability_type)) {
					return ability_type;
				}
			}
		}	
		return null;
	}
	
	/// <summary>
	/// No default: sell_building_ratio must be present and numeric.
	/// </summary>
	public static float GetSellBuildingRatio() {
		float sell_building_ratio = float.Parse(Mode.meta.GetConfig("sell_building_ratio"));
		return sell_building_ratio;				
	}
	
	/// <summary>
	/// No default: cancel_build_ratio must be present and numeric.
	/// </summary>
	public static float GetCancelBuildRatio() {
		float cancel_build_ratio = float.Parse(Mode.meta.GetConfig("cancel_build_ratio"));
		return cancel_build_ratio;		
	}
	
	
	public static float GetTotalWarNonDeployBonusRatio() {
		return GetConfigFloat("totalwar_nondeploy_bonus", 0.2f);
	}
	
	/// <summary>
	/// Parsed from unit_promote_ability_intel on first use and kept until ResetStatic clears it.
	/// </summary>
	static int[] promoteItemCounts = null;
	/// <summary>
	/// The result is indexed by openCount. Example with the default "0,1,3": openCount 2 gives 3,
	/// and any openCount past the list gives 0.
	/// </summary>
	public static int GetUnitPromoteItemCount(int openCount) {
		if(promoteItemCounts == null) {
			string itemCounts = GetConfig("unit_promote_ability_intel", "0,1,3");
			string[] itemCountParts = itemCounts.Split(new char[]{','});
			
			promoteItemCounts = new int[itemCountParts.Length];
			int i = 0;
			foreach(string itemCountPart in itemCountParts){
				// Each comma-separated part must parse as an int; spaces around a number are
				// accepted by int.Parse.
				promoteItemCounts[i++] = int.Parse(itemCountPart);
			}
		}
		
		if(openCount < promoteItemCounts.Length){
			return promoteItemCounts[openCount];
		}
		return 0;
	}
	
	public static string GetUnitPromoteItemID() {
		return "intel-3";
	}
	
	/// <summary>
	/// Remaining time under free_seconds costs nothing; otherwise the cost is the number of
	/// seconds_per_cash blocks, rounded up and at least 1. Example: seconds_per_cash 60 and
	/// free_seconds 300; 250 s gives 0, 301 s gives ceil(5.02) = 6.
	/// </summary>
	public static int GetInstantCash(float remain_seconds) {
		int seconds_per_cash = int.Parse(Mode.meta.GetConfig("seconds_per_cash"));
		int free_seconds = int.Parse(Mode.meta.GetConfig("free_seconds"));
		if (remain_seconds < free_seconds){
            return 0;
		}
		return Mathf.Max(1, Mathf.CeilToInt ((float)remain_seconds / seconds_per_cash));
	}
	
	/// <summary>
	/// The building, build type and building type arguments do not affect the price; all three
	/// wrappers use only the remaining time.
	/// </summary>
	public static int GetCashInstantBuild(Building _bdg, BuildType _bt, float _remainTime) {
		return GetInstantCash(_remainTime);
	}
	public static int GetCashInstantConstruct(JsonBuildingType _bt, float _remainTime) {
		return GetInstantCash(_remainTime);
	}
	public static int GetCashInstantUpgrade(JsonBuildingType _bt, float _remainTime) {
		return GetInstantCash(_remainTime);
	}
	
	public static int GetScoutFuelCost() {
		return GetConfigInt("scout_cost_fuel", 10);
	}
	
	public static float GetBulkHealDiscount() {
		return GetConfigFloat("bulk_heal_discount", 0.05f);
	}
	
	public static int GetCoinUnitRename() {
		return GetConfigInt("unit_rename_coin", 900);
	}
	
	public static int GetCashUnitRename() {
		return GetConfigInt("unit_rename_cash", 9);	
	}
	
	public static int GetCashForceRename()
	{
		return GetConfigInt("force_rename_cash", 35);
	}
	
	public static int GetCashRefillNeighborEnergy() {
		return GetConfigInt("neighbor_energy_refill_cash", 5);
	}
	
	public static int GetGuestLevelMax() {
		return GetConfigInt("guest_level_max", 5);
	}
	
	public static int GetMaxMineDetectorCount() {
		return GetConfigInt("max_mine_detect_count", 3);
	}
	
	public static int GetMaxDynamiteCount() {
		return GetConfigInt("max_dynamite_count", 1);
	}
	
	/// <summary>
	/// Returns _default when the key is absent or when reading or parsing throws, including when
	/// Mode.meta is null; the exception is swallowed without logging.
	/// </summary>
	public static int GetConfigInt(string key,  int _default) {
		int val = _default;
		try {
			if(Mode.meta.HasConfig(key)){
				val = int.Parse(Mode.meta.GetConfig(key));
			}    		
		}
		catch(System.Exception e){
			
		}
		return val;
	}
	
	/// <summary>
	/// Same fallback rules as GetConfigInt, parsing a float.
	/// </summary>
	public static float GetConfigFloat(string key,  float _default) {
		float val = _default;
		try {
			if(Mode.meta.HasConfig(key)){
				val = float.Parse(Mode.meta.GetConfig(key));
			}    		
		}
		catch(System.Exception e){
			
		}
		return val;
	}
	
	/// <summary>
	/// Same fallback rules as GetConfigInt, parsing a double.
	/// </summary>
	public static double GetConfigDouble(string key,  double _default) {
		double val = _default;
		try {
			if(Mode.meta.HasConfig(key)){
				val = double.Parse(Mode.meta.GetConfig(key));
			}    		
		}
		catch(System.Exception e){
			
		}
		return val;
	}
	
	/// <summary>
	/// Returns the raw string when the key exists, otherwise _default; the string is not trimmed or
	/// checked.
	/// </summary>
	public static string GetConfig(string key, string _default) {
        string val = _default;
        try
        {
            if (Mode.meta.HasConfig(key))
            {
                val = Mode.meta.GetConfig(key);
            }
        }
        catch (System.Exception e)
        {

        }
        return val;
    }
    
	
	
	public static string GetEULAVersion() {
		return GetConfig("EULA_VERSION", "0");
	}
	
	public static bool IsEnabledTotalWar() {
		return IsEnableConfig("enable_totalwar_on_android", true);		
	}
	
	/// <summary>
	/// A null Mode.meta returns false even when defaultEnable is true. An existing key enables only
	/// on "true" in any letter case, so any other text disables even a default-on switch. An
	/// exception keeps the default and logs a warning when DebugHelper.enableLog is set.
	/// </summary>
	public static bool IsEnableConfig(string key, bool defaultEnable = false) {
		bool isEnable = defaultEnable;
		try {
			if(Mode.meta == null){
				return false;
			}
			
    		if(Mode.meta.HasConfig(key)){
        		string isEnableStr = Mode.meta.GetConfig(key);
        		isEnable = (isEnableStr.ToLower() == "true");
    		}    		
		}
		catch(System.Exception e){
            if (DebugHelper.enableLog && e != null)
            {
                Debug.LogWarning(key + " Error:" + e);
            }
		}
		return isEnable;
	}

    /// <summary>
    /// Compares the player's fame level with the threshold, default 5, inclusive.
    /// </summary>
    public static bool is_enable_bulk_support_level
    {
        get
        {
            int bulkSupportLevel = Util_ServerValue.GetConfigInt("bulk_support_neighbor_fame_level", 5);
            return Mode.abs_me.force.fame_level >= bulkSupportLevel;
        }
    }
	
	/// <summary>
	/// Same inclusive fame check as bulk support, with its own key.
	/// </summary>
	public static bool is_enable_quick_support_level {
		get {
			int quickSupportLevel = Util_ServerValue.GetConfigInt("quick_support_neighbor_fame_level", 5);
			return Mode.abs_me.force.fame_level >= quickSupportLevel;
		}
	}

    /// <summary>
    /// Full price is GetCost times the coin modifier, rounded up, then scaled by the missing HP
    /// share. Example: cost 240, ratio 0.5 gives 120; hp 25 of 100 gives 120*0.75 = 90. A unit at
    /// full HP costs 0.
    /// </summary>
    public static int GetInfantryHeal(JsonUnit _u)
    {
        float ratio = float.Parse(Mode.meta.GetConfig("heal_infantry_coin_modifier"));
        int base_heal = Mathf.CeilToInt(GetCost(_u) * ratio);
        return Mathf.CeilToInt(base_heal*((_u.hp_max - _u.hp) / (float)_u.hp_max));
    }
    /// <summary>
    /// Revive price does not depend on current HP: GetCost times the supply modifier, rounded up.
    /// </summary>
    public static int GetInfantryRevive(JsonUnit _u)
    {
        float ratio = float.Parse(Mode.meta.GetConfig("revive_infantry_supply_modifier"));
        return Mathf.CeilToInt(GetCost(_u) * ratio);
    }

    /// <summary>
    /// Same formula as GetInfantryHeal with the mechanic supply modifier.
    /// </summary>
    public static int GetMechanicHeal(JsonUnit _u)
    {

        float ratio = float.Parse(Mode.meta.GetConfig("heal_mechanic_supply_modifier"));
        int base_heal = Mathf.CeilToInt(GetCost(_u) * ratio);
        return Mathf.CeilToInt(base_heal * ((_u.hp_max - _u.hp) / (float)_u.hp_max));
    }
    /// <summary>
    /// Same formula as GetInfantryRevive with the mechanic fuel modifier.
    /// </summary>
    public static int GetMechianicRevive(JsonUnit _u)
    {
        float ratio = float.Parse(Mode.meta.GetConfig("revive_mechanic_fuel_modifier"));
        return Mathf.CeilToInt(GetCost(_u) * ratio);
  
    }

	/// <summary>
	/// Price is base, plus perArea for each expansion beyond 4, plus perTier times (areaFactor -
	/// 2). Example: 6 expansions and factor 3 give base + 2*perArea + perTier; factor 1 subtracts
	/// one perTier.
	/// </summary>
	public static int GetExpansionPrice(JsonForce f, int area) {
		int[] AreaFactors  = new int[]
        {
            3,      //1
            3,
            3,
            3,
            3,
            3,
            3,      //@7
            2,
            2,      //@9
            2,
            2,      //@11
            3,
            3,      //@13
            2,
            1,      //@15
            1,
            2,      //@17
            3,
            3,      //@19
            2,
            1,      //@21
            1,
            2,      //@23
            3,
            3,      //@25
            2,
            2,      //@27
            2,
            2,      //@29
            3,
            3,      //@31
            3,
            3,      //@33
            3,
            3,
            3,      //@36
        };
		
		// area indexes the table from 0 directly, so it must be within 0 to 35.
		int areaFactor = AreaFactors[area];
		
		int priceBase = int.Parse(Mode.meta.GetConfig("expand_price_base"));
		int pricePerArea = int.Parse(Mode.meta.GetConfig("expand_price_per_area"));
		int pricePerTier = int.Parse(Mode.meta.GetConfig("expand_price_per_tier"));
		
		
		return priceBase + (f.expansions.Length - 4) * pricePerArea + (areaFactor - 2) * pricePerTier;
	}
	
	/// <summary>
	/// Base coin plus a per-medal charge for each medal the unit already has. Example: base 1000,
	/// 500 per medal, 2 medals gives 2000. Both keys are parsed with no default.
	/// </summary>
	public static int GetCoinUnitBonusRefresh(JsonUnit unit) {
		int baseRefreshCoin = int.Parse(Mode.meta.GetConfig("unit_medal_refresh_coin"));
		int perMedalRefreshCoin = int.Parse(Mode.meta.GetConfig("unit_medal_refresh_coin_per_medal"));
		
		return baseRefreshCoin + perMedalRefreshCoin * unit.medals.Length;
	}
	
	/// <summary>
	/// Same shape as the unit refresh price, with config defaults of 1000 each.
	/// </summary>
	public static int GetCoinNPCBonusRefresh(JsonAide npc) {
		int baseRefreshCoin = GetConfigInt("aide_medal_refresh_coin", 1000);
		int perMedalRefreshCoin = GetConfigInt("aide_medal_refresh_coin_per_medal", 1000);
		return baseRefreshCoin + perMedalRefreshCoin * npc.medals.Length;
	}
	
	public static int GetEnableFeverLevel() {
		return GetConfigInt("unit_medal_refresh_fever_level", 20);
	}
	
	/// <summary>
	/// The level is clamped into 1..3 before building the key, so level 0 reads level 1. The
	/// defaults are 10, 30 and 50 points.
	/// </summary>
	public static int GetFeverPoint(int level) {
		level = Mathf.Clamp(level, 1, MaxFeverLevel);
		return GetConfigInt("unit_medal_refresh_fever_point_" + level, 10 + (level-1) * 20);
	}
	
	/// <summary>
	/// The scaled point is truncated toward zero.
	/// </summary>
	public static int GetFeverChangePoint(int base_point) {
		float applyFeverRatio = GetConfigFloat("unit_medal_fever_point_ratio", 1f);
		return (int)(applyFeverRatio * base_point);
	}
	
	public static int MaxFeverPoint {
		get {
			return GetFeverPoint(MaxFeverLevel);
		}
	}
	
	/// <summary>
	/// Returns the highest level whose threshold the points reach. Example with default thresholds
	/// 0, 10, 30, 50: 35 points gives level 2, 5 gives 0, 60 gives 3.
	/// </summary>
	public static int GetFeverLevel(int feverPoint) {
		int[] feverPoints = new int[]{0, GetFeverPoint(1), GetFeverPoint(2), GetFeverPoint(3)};
		int feverLevel = 0;
		for(int i = MaxFeverLevel; i >= 0; i--) {
			if(feverPoint >= feverPoints[i]) {
				feverLevel = i;
				break;
			}
		}
		return feverLevel;
	}
	
	/// <summary>
	/// Coin = refresh price times the price ratio times the point threshold of the current fever
	/// level, truncated and then rounded down to a multiple of 10. Level 0 still uses the level 1
	/// threshold because GetFeverPoint clamps. Example: price 1500, ratio 0.295, 10 points gives
	/// 4425, stored as 4420.
	/// </summary>
	public static int GetCoinUnitBonusFeverRefresh(JsonUnit unit, int feverPoint) {
		int baseRefreshCoin = GetCoinUnitBonusRefresh(unit);
		int feverLevel = GetFeverLevel(feverPoint);
		int discountLevel = GetFeverPoint(feverLevel);
		
		double discountFactor = GetConfigDouble("unit_medal_refresh_fever_price_ratio", 0.295);
		
		int discountCoin = (int)(baseRefreshCoin*discountFactor*discountLevel);
		discountCoin = (int)(discountCoin*0.1)*10;

		return discountCoin;
	}
	
	/// <summary>
	/// Unknown medal ids cost 0. Otherwise the price is (base + perMedal * current medal count)
	/// times the medal type's priceRatio, floored. Example with defaults: 2 medals, ratio 1.5 gives
	/// 16000*1.5 = 24000.
	/// </summary>
	public static int GetCoinUnitBonusInstantBuy(JsonUnit unit, string medalID) {
		int instantBuyCoin = 0;
		JsonUnitMedalType medalType;
		if(Mode.meta.unitMedalTypes.TryGetValue(medalID, out medalType)) {
			int priceBase = GetConfigInt("unit_medal_price_base", 14000);
			int pricePerMedal = GetConfigInt("unit_medal_price_per_medal", 1000);
			instantBuyCoin = priceBase + pricePerMedal * unit.medals.Length;
			instantBuyCoin = Mathf.FloorToInt(instantBuyCoin * medalType.priceRatio);
		}
		
		return instantBuyCoin;
	}
	
	/// <summary>
	/// Uses the unit type's leadership as the item count; an unknown unit_type makes the dictionary
	/// indexer throw.
	/// </summary>
	public static int GetReviveItemCount(JsonUnit ju) {
		JsonUnitType ut = Mode.meta.unitTypes[ju.unit_type];
		return ut.leadership;
	}
	
	/// <summary>
	/// Defaults give 20 + level*20, so level 10 costs 220.
	/// </summary>
	public static int GetCoinDefenseEdit()
	{
		int priceBase = GetConfigInt("pvp_defense_field_update_coin_base", 20);
		int pricePerLevel = GetConfigInt(
			"pvp_defense_field_update_coin_per_level", 20);
		return priceBase + Mode.abs_me.force.level * pricePerLevel;
	}
	
	/// <summary>
	/// Both keys are parsed with no default; the price scales with fame level, not force level.
	/// </summary>
	public static int GetCoinFindEnemy()
	{
		int priceBase 		= int.Parse(Mode.meta.GetConfig("pvp_invasion_coin_base"));
		int pricePerLevel 	= int.Parse(Mode.meta.GetConfig("pvp_invasion_coin_per_fame_level"));
		return priceBase + Mode.abs_me.force.fame_level * pricePerLevel;		
	}
	
	/// <summary>
	/// Per-level bonus is truncated after multiplying. Example with defaults: fame level 12 gives 0
	/// + (int)2.4 = 2.
	/// </summary>
	public static int GetFriendPVPCountLimit()
	{
		int maxLimit 		= GetConfigInt("neighbor_pvp_limit_base", 0);
		float bonusPerLevel = GetConfigFloat("neighbor_pvp_limit_per_fame_level", 0.2f);
		int bonus = (int)(Mode.abs_me.force.fame_level * bonusPerLevel);
		int maxPVPCount = maxLimit + bonus;
		
		return maxPVPCount;
	}
	
	public static int GetCashBossWinReplay(bool isEasy) {
		int replayCash = 0;
		
		if(isEasy)
			replayCash = GetConfigInt("boss_easy_win_replay_cash", 2);
		else
			replayCash = GetConfigInt("boss_hard_win_replay_cash", 5);
		
		return replayCash;
	}
	
	public static int GetCoinBossLoseReplay(bool isEasy) {
		int replayCoin = 0;
		
		if(isEasy)
			replayCoin = GetConfigInt("boss_easy_lose_replay_coin", 1000);
		else
			replayCoin = GetConfigInt("boss_hard_lose_replay_coin", 3000);
		
		return replayCoin;
	}
	
	/// <summary>
	/// Defaults to true; like IsEnableConfig, only "true" in any case enables once the key exists.
	/// A null Mode.meta throws inside the try and keeps true.
	/// </summary>
	public static bool IsEnableCombatExceptionReset() {
		bool enableReset = true;
		try {
    		if(Mode.meta.HasConfig("enable_combat_exception_reset")){
        		string isEnableResetStr = Mode.meta.GetConfig("enable_combat_exception_reset");
        		enableReset = (isEnableResetStr.ToLower() == "true");
    		}
		}		
		catch(System.Exception e) {
	        if(DebugHelper.enableLog)
                Debug.LogWarning("enable_combat_exception_reset Error:" + e);			
		}
		
		return enableReset;
	}
	
	/// <summary>
	/// Defaults to 30 when the key is missing or fails to parse.
	/// </summary>
	public static float GetResourceTooltipRatio() {
		float ratio = 30f;
		try {
    		if(Mode.meta.HasConfig("resource_tooltip_ratio")){
        		string ratioStr = Mode.meta.GetConfig("resource_tooltip_ratio");
        		ratio = float.Parse(ratioStr);
    		}
		}
		catch(System.Exception e){
        	if(DebugHelper.enableLog)
                Debug.LogWarning("resource_tooltip_ratio Error:" + e);			
		}
		
		return ratio;
	}
	
	/// <summary>
	/// Defaults to 300 when the key is missing or fails to parse.
	/// </summary>
	public static int GetSendDumpRatio() {
		int senRatio = 300;
		try {
			if(Mode.meta.HasConfig("send_dump_ratio")){
				string ratioStr = Mode.meta.GetConfig("send_dump_ratio");
				senRatio = int.Parse(ratioStr);
			}
			
		}
		catch(System.Exception e){
        	if(DebugHelper.enableLog)
                Debug.LogWarning("send_dump_ratio Error:" + e);	
		}
		return senRatio;
	}
	
	public static int GetCombatMaxWinCount() {
		return GetConfigInt("combat_max_win_count", 10);
	}
	
	public static int GetCombatMaxWinCountToHard() {
		return GetConfigInt("combat_max_win_count_to_hard", 9998);
	}
	
	public static int GetCombatMaxWinCountToHell() {
		return GetConfigInt("combat_max_win_count_to_hell", 9999);
	}
	
	/// <summary>
	/// Full reward below the win limit, the over-win ratio from that point on. Example with the
	/// default limit 10: 9 wins gives 1.0, 10 wins gives the configured ratio. If reading or
	/// parsing throws, 0.5 stays.
	/// </summary>
	public static float GetCombatRewardRatio(int winCount) {
		int maxWinCount = GetCombatMaxWinCount();
		float overWinRewardRatio = 0.5f;
		try {
			overWinRewardRatio = float.Parse(Mode.meta.GetConfig("combat_over_win_reward_ratio"));
		}
		catch(System.Exception e){
        	if(DebugHelper.enableLog)
                Debug.LogWarning("combat_over_win_reward_ratio Error:" + e);	
		}
		if(winCount < maxWinCount)
			return 1.0f;
		
		return overWinRewardRatio;
	}
	
	/// <summary>
	/// Clears only the two lazily parsed arrays, so the next GetLandmarkCombatBonus or
	/// GetUnitPromoteItemCount call reads the config again.
	/// </summary>
	public static void ResetStatic() {
		landmarkCombatBonus = null;
		promoteItemCounts = null;
	}
	
	/// <summary>
	/// Counts every owned building whose type contains "landmark" anywhere in its name.
	/// </summary>
	public static int GetLandmarkCount() {
		int landmarkCount = 0;
		foreach(JsonBuilding building in Mode.abs_me.buildings.Values) {
			if(building.building_type.IndexOf("landmark") >= 0) {
				landmarkCount++;
			}
		}		
		return landmarkCount;
	}
	
	/// <summary>
	/// Index 0 is left at 0 and parsed values start at index 1, so the array is indexed directly by
	/// landmark count.
	/// </summary>
	static float[] landmarkCombatBonus = null;
	/// <summary>
	/// Counts beyond the list use the last entry. Example with the default list: the array becomes
	/// 0,0,0,5,5,5,10,10,15, so 3 landmarks give 5 and 20 give 15.
	/// </summary>
	public static float GetLandmarkCombatBonus(int landmarkCount) {
		if(landmarkCombatBonus == null) {
			string combatBonus = GetConfig("landmark_combat_exp", "0,0,5,5,5,10,10,15");
			string[] combatBonusParts = combatBonus.Split(new char[]{','});
			
			landmarkCombatBonus = new float[combatBonusParts.Length+1];
			int i = 1;
			foreach(string combatBonusPart in combatBonusParts){
				landmarkCombatBonus[i++] = float.Parse(combatBonusPart);
			}
		}
		
		if(landmarkCombatBonus.Length > 0) {
			int index = Mathf.Min(landmarkCount, landmarkCombatBonus.Length-1);
			return landmarkCombatBonus[index];
		}
		
		return 0;
	}
	
	public static float GetLandmarkCombatBonus() {
		int landmarkCount = GetLandmarkCount();
		return GetLandmarkCombatBonus(landmarkCount);
	}
	
	/// <summary>
	/// The bonus is a percentage of exp, truncated. Example: 250 exp with a bonus of 10 gives 25.
	/// </summary>
	public static int GetLandmarkCombatBonusExp(int exp) {
		float combatBonusRate = GetLandmarkCombatBonus();
		int landmarkCombatExp = (int)(exp*combatBonusRate*0.01f);
		return landmarkCombatExp;
	}
	
	/// <summary>
	/// Adjusts only when ContentsConfig.limitCombatMaxWinCount is set and a combat record exists;
	/// otherwise the same object comes back. In that branch a new reward object always carries only
	/// exp, coin, fuel, supply and fame, so the input object is not modified.
	/// </summary>
	public static JsonRewardType GetAdjustCombatReward(JsonRewardType _reward, JsonCombat jc) {
		JsonRewardType retVal = _reward;
		
		if(ContentsConfig.limitCombatMaxWinCount && jc != null) {
			// Combat ids starting with "-" keep their values unchanged, though they are still
			// copied into the new object.
			bool isPvPOrTotalBattle = jc.id.StartsWith("-");
			
			int retExp = retVal.exp;
			int retCoin = retVal.coin;
			int retFuel = retVal.fuel;
			int retSupply = retVal.supply;
			int retFame = retVal.fame;
			
			if(!isPvPOrTotalBattle) {
				// Once a combat has been won, exp drops to 0 when enable_campaign_exp_one_time is
				// on; the ratio below then leaves it at 0.
				if(jc.win_count >= 1 && IsEnableConfig("enable_campaign_exp_one_time", false)) {
					retExp = 0;
				}
				
				float rewardRatio = GetCombatRewardRatio(jc.win_count);
				
				// Ratio 1.0 means below the win limit, so the values are left as they are.
				if(rewardRatio != 1.0f) {
					retExp = AdjustReward(retExp, rewardRatio);
					retCoin = AdjustReward(retCoin, rewardRatio);
					retFuel = AdjustReward(retFuel, rewardRatio);
					retSupply = AdjustReward(retSupply, rewardRatio);
					retFame = AdjustReward(retFame, rewardRatio);
				}
			}
			
			retVal = new JsonRewardType();
			retVal.exp = retExp;
			retVal.coin = retCoin;
			retVal.fuel = retFuel;
			retVal.supply = retSupply;
			retVal.fame = retFame;
		}
		
		return retVal;
	}

    /// <summary>
    /// Looks up a per-rank ratio under the lowercased rank name; 1 when there is none.
    /// </summary>
    public static float GetAdjustRankRate(string rank)
    {
        if (Mode.meta.HasConfig("combat_reward_ratio_rank_" + rank.ToLower()))
        {
            string rate = Mode.meta.GetConfig("combat_reward_ratio_rank_" + rank.ToLower());
            return float.Parse(rate);
        }
        return 1f;
    }

	/// <summary>
	/// A positive value never drops below 1 and non-positive values become 0. Example: ratio 0.5
	/// turns 7 into 3 and 1 into 1.
	/// </summary>
	public static int AdjustReward(int v, float rewardRatio) {
		if(v > 0) {
			return Mathf.Max(1, (int)(v * rewardRatio));
		}
		return 0;
	}
	
	public static bool enable_buy_unit_medal {
		get{
			return IsEnableConfig("enable_buy_unit_medal", false);
		}
	}
	
	/// <summary>
	/// Compares the digit of the device's local DayOfWeek, with Sunday as 0 and Saturday as 6,
	/// against the configured string as a substring. The default "60" opens the shop on Saturday
	/// and Sunday.
	/// </summary>
	public static bool is_open_buy_unit_medal_day {
		get{
			
			System.DateTime current = System.DateTime.Now;
			
			System.DayOfWeek weekDay = current.DayOfWeek;
			string dayList = open_buy_unit_medal_day;
			if(dayList.IndexOf(((int)weekDay).ToString()) >= 0){
				return true;
			}
			
			return false;
		}
	}
	
	public static string open_buy_unit_medal_day {
		get{
			return GetConfig("open_buy_unit_medal_day", "60");
		}
	}
	
	
	#region combat server value
    /// <summary>
    /// Combat values; the three pass-heal getters parse their keys on each access with no default.
    /// </summary>
    public class Combat
    {

        public static float PassHealRatioMax
        {
            get
            {
                return float.Parse(Mode.meta.GetConfig("pass_heal_ratio_max"));
            }
        }

        public static float PassHealRatio
        {
            get
            {
                return float.Parse(Mode.meta.GetConfig("pass_heal_ratio"));
            }
        }

        public static int PassHealMax
        {
            get
            {
                return int.Parse(Mode.meta.GetConfig("pass_heal_max"));
            }
        }
		
		/// <summary>
		/// Repeat play of ordinary combats raises the difficulty one step at the hard win count and
		/// another at the hell win count (defaults 9998 and 9999). Boss and campaign combats then
		/// take the difficulty stored on the first owned combat whose combat_type matches,
		/// replacing the stepped value, and fall back to the type's difficulty if that is empty.
		/// </summary>
		public static string GetCombatDifficulty(JsonCombatType jct){
			string difficulty = jct.difficulty;
			if(!(jct.isDefense || jct.isInvasion)){
				int winCount = 0;
				JsonCombat jc;
				if(Mode.abs_me.combats.TryGetValue(jct.id, out jc)){
					winCount = jc.win_count;
				}
				// Both checks can fire, so a win count at or past the hell threshold advances two
				// steps.
				if(winCount >= Util_ServerValue.GetCombatMaxWinCountToHard())
					difficulty = GameConfig.NextDifficulty(difficulty);

				if(winCount >= Util_ServerValue.GetCombatMaxWinCountToHell())
					difficulty = GameConfig.NextDifficulty(difficulty);
			}
			
			if (jct.isBoss || jct.isCampaign) {
				foreach (var combat in Mode.abs_me.combats.Values) {
					if (combat.combat_type == jct.id) {
						difficulty = combat.difficulty;
						break;
					}
				}
				if (string.IsNullOrEmpty(difficulty)) {
					difficulty = jct.difficulty;
				}
			}
			
			return difficulty;
		}
		
		/// <summary>
		/// Scales base exp by 1 plus the NPC combat bonus for the category, truncated; with no
		/// positive bonus it stays unchanged. Example: 100 exp with a 0.25 bonus gives 125.
		/// </summary>
		public static int GetUnitExp(int baseExp, string category) {
			int retVal = baseExp;
			float combatBonus = Mode.GetNPCCombatExpBonus(category);
			if(combatBonus > 0) {
				float commandExpBonusRatio = 1f + combatBonus;		
				retVal = (int)(retVal * commandExpBonusRatio);	
			}
			
			return retVal;
		}
		
		public static int GetExtraCombatLeadership() {
			return Mode.GetNPCExtraCombatLeadership();
		}
		
		/// <summary>
		/// Sums deploy_leadership of the given aides whose id matches an aide type; unknown ids add
		/// nothing and a null array gives 0.
		/// </summary>
		public static int GetExtraCombatLeadership(JsonAide[] aides)
		{
			int retVal = 0;
			
			if(aides != null) {
				foreach(var aide in aides) {
					JsonAideType aideType;
					if(Mode.meta.aideTypes.TryGetValue(aide.id, out aideType)) {
						retVal += aideType.deploy_leadership;
					}
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// With the formula on and supply_max above supply, the cost moves linearly from supply at
		/// level 0 to supply_max at level 100, floored. Example: supply 10, max 30, level 50 gives
		/// 20. Levels over 100 go past supply_max.
		/// </summary>
		public static int GetTacticSupplyCost(int level, JsonTacticType tactic) {
			int baseSupplyCost = tactic.supply;			
			
			if(Util_ServerValue.IsEnableConfig("tactic_supply_formula_enabled", false)) {
				//apply new formula. diff is 0 then apply old formula
				int diff = (tactic.supply_max - tactic.supply);
				if(diff > 0) {
					double ratio = level / 100d;
					
					double increaseCost =  (tactic.supply * (1f - ratio) + tactic.supply_max * ratio);
					baseSupplyCost = Mathf.FloorToInt((float)increaseCost);
				}
			}
			
			return baseSupplyCost;
		}
	}
	#endregion
	#region pvp server value
	public class PVP {
		/// <summary>
		/// Defaults to 15 when the key is missing.
		/// </summary>
		public static int MaxInvasionCount {
			get{
				return Util_ServerValue.GetConfigInt("invasion_max_count", 15);
			}
		}
		
		public static int NPCEnableLevel
        {
            get
            {
                return int.Parse(Mode.meta.GetConfig("npc_invasion_level"));
            }
        }

        public static int EnableLevel
        {
            get
            {
                return int.Parse(Mode.meta.GetConfig("pvp_invasion_level"));
            }
        }
		
		/// <summary>
		/// The private getters below parse their keys on every access with no default, except where
		/// GetConfigFloat is used.
		/// </summary>
		static float MaxDefenseSupply
        {
            get
            {
                return float.Parse(Mode.meta.GetConfig("pvp_max_steal_supply"));
            }
        }

        static float MaxDefenseFuel
        {
            get
            {
                return float.Parse(Mode.meta.GetConfig("pvp_max_steal_fuel"));
            }
        }

        static float MaxStealRatio
        {
            get
            {
                return float.Parse(Mode.meta.GetConfig("pvp_resource_steal_ratio"));
            }
        }

        /// <summary>
        /// Coin cap is the find-enemy price times the steal ratio, default 2.
        /// </summary>
        static float MaxDefenseCoin {
            get {

				return Util_ServerValue.GetCoinFindEnemy() * Util_ServerValue.GetConfigFloat("pvp_steal_coin_ratio", 2);
            }
        }

        /// <summary>
        /// Fixed at 1, so the coin taken is simply the enemy coin, capped by MaxDefenseCoin.
        /// </summary>
        static float MaxStealCoinRatio
        {
            get
            {               
                return 1f;
            }
        }
		
        static int BaseDefenseResourceCount {
            get {
                return int.Parse(Mode.meta.GetConfig("pvp_resource_obstacle_count_base"));
            }
        }

        static int MaxDefenseResourceCount {
            get {
                return int.Parse(Mode.meta.GetConfig("pvp_resource_obstacle_count_max"));
            }
        }

        static float DefenseHPMin {
            get {
                return float.Parse(Mode.meta.GetConfig("pvp_defense_obstacle_hp_base"));
            }
        }

        static float DefenseHPPerLevel {
            get {
                return float.Parse(Mode.meta.GetConfig("pvp_defense_obstacle_hp_per_level"));
            }
        }

        static float DefenseHPPerSupply {
            get {
                return float.Parse(Mode.meta.GetConfig("pvp_defense_obstacle_hp_per_supply"));
            }
        }

        static float DefenseHPPerFuel {
            get {
                return float.Parse(Mode.meta.GetConfig("pvp_defense_obstacle_hp_per_fuel"));
            }
        }

        static float DefenseHPPerCoin {
            get {
				return Util_ServerValue.GetConfigFloat("pvp_defense_obstacle_hp_per_coin", 0.25f);
            }
        }

        static int MaxDefenseObstacleCount {
            get {
                return int.Parse(Mode.meta.GetConfig("pvp_normal_obstacle_count_max"));
            }
        }

        static int DefenseLevelPerObstacle {
            get {
                return int.Parse(Mode.meta.GetConfig("pvp_normal_obstacle_level_per_obstacle"));
            }
        }
		
		public enum DefenseLevel {
			Light,
			Normal,
			Heavy
		}
		
		/// <summary>
		/// Heavy is tested first, at or above the heavy share of the total; Light is at or below
		/// the light share; anything between is Normal. Example with the defaults and total 100: 50
		/// is Heavy, 30 is Light, 40 is Normal. A total of 0 always gives Heavy.
		/// </summary>
		public static DefenseLevel GetDefenseLevel(JsonCombatStatus jcs, int totalDefenseLeadership) {
			int defenseLeadership = jcs.defense_leadership;
			
			float heavyDefenseRatio = Util_ServerValue.GetConfigFloat("pvp_heavy_defense_ratio", 0.5f);
			float lightDefenseRatio = Util_ServerValue.GetConfigFloat("pvp_light_defense_ratio", 0.3f);
			if(defenseLeadership >= totalDefenseLeadership * heavyDefenseRatio) {
				return DefenseLevel.Heavy;	
			}
			else if(defenseLeadership <= totalDefenseLeadership * lightDefenseRatio) {
				return DefenseLevel.Light;
			}
			else {
				return DefenseLevel.Normal;
			}
		}
		
		/// <summary>
		/// Defense building level times the per-level allowance, default 2; 0 without a defense
		/// building.
		/// </summary>
		public static int MaxMyObstacleCount {
			get {
                JsonBuilding b = GetDefenseBuilding();
                if(b != null)
                    return b.level * Util_ServerValue.GetConfigInt("pvp_defense_field_my_obstacle_per_defense_level", 2);
				return 0;
			}
		}
		
		/// <summary>
		/// Same as MaxMyObstacleCount with the enemy allowance, default 1.
		/// </summary>
		public static int MaxEnemyObstacleCount {
			get {
                JsonBuilding b = GetDefenseBuilding();
                if(b != null)
                    return b.level * Util_ServerValue.GetConfigInt("pvp_defense_field_enemy_obstacle_per_defense_level", 1);
				return 0;
			}
		}
		
		/// <summary>
		/// Integer division by the obstacle's size count, at least 1. Example: a total of 10 with
		/// size 4 allows 2.
		/// </summary>
		public static int GetMaxMyObstacleCount(JsonCombatObstacleType obsType) {
			int myTotalMaxCount = MaxMyObstacleCount;			
			int sizeCount = 1;
			if(obsType != null){
				sizeCount = Mathf.Max(1, obsType.GetSizeCount());
			}
						
			return myTotalMaxCount / sizeCount;
		}
		
		public static int GetMaxEnemyObstacleCount(JsonCombatObstacleType obsType) {
			int enemyTotalMaxCount = MaxEnemyObstacleCount;
			int sizeCount = 1;
			if(obsType != null){
				sizeCount = Mathf.Max(1, obsType.GetSizeCount());
			}
			
			return enemyTotalMaxCount / sizeCount;
		}
		
		/// <summary>
		/// Picks the defense building type by Mode.nationality: "us" uses the us type, any other
		/// value the ger type. Returns the first match or null.
		/// </summary>
		private static JsonBuilding GetDefenseBuilding() {
        	string targetBuildingCategory = Mode.nationality == "us" ?
	            "us-defense" : "ger-defense";
			
			foreach(var bd in Mode.abs_me.buildings.Values) {
				if(bd.building_type == targetBuildingCategory) {
					return bd;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns -1 for unknown ids. Obstacles of category "mine" use the enemy limit and all
		/// others use the player's own limit.
		/// </summary>
		public static int GetMaxObstacleCount(string itemID) {
			int maxObstacleCount = -1;
			JsonCombatObstacleType obsType;
			if(Mode.meta.combatObstacleTypes.TryGetValue(itemID, out obsType)) {				
				bool isTargetMy = obsType.category == "mine";
				maxObstacleCount = isTargetMy ? GetMaxEnemyObstacleCount(obsType) : GetMaxMyObstacleCount(obsType);
			}
			
			return maxObstacleCount;
		}
		
		/// <summary>
		/// Items that are not obstacle-category game items with a matching obstacle type always
		/// return true. For obstacles the owned count must stay below the limit picked by the same
		/// mine rule as GetMaxObstacleCount.
		/// </summary>
		public static bool CanHaveMoreCombatObstacle(string itemID) {
			bool retVal = true;
			
			JsonGameItemType gameItemType;
			JsonCombatObstacleType obsType;			
			if(Mode.meta.gameItemTypes.TryGetValue(itemID, out gameItemType)) {
				if(gameItemType.category == "obstacle" && Mode.meta.combatObstacleTypes.TryGetValue(gameItemType.id, out obsType)) {
					
					bool isTargetMy = obsType.category == "mine";
					int current = 0;
					JsonGameItem gameItem;
					if(Mode.abs_me.items.TryGetValue(itemID, out gameItem)) {
						current = gameItem.count;
					}
					
					int maxCount = isTargetMy ? GetMaxEnemyObstacleCount(obsType) : GetMaxMyObstacleCount(obsType);
					retVal = current < maxCount;
				}
			}
			
			return retVal;
		}
		
		public static bool IsEnableDeployAttackerObstacle() {
			return Util_ServerValue.IsEnableConfig("pvp_invasion_deploy_attacker_obstacle", true);
		}
		
		/// <summary>
		/// Counts units with HP above 0 from Mode.me rather than Mode.abs_me.
		/// </summary>
		public static int GetTotalDefenseUnitCount() {
			int retVal = 0;
			
			foreach(var unit in Mode.me.units.Values) {
				if(unit.hp > 0) {
					retVal += 1;
				}
			}
			
			return retVal;
		}
		
		/// <summary>
		/// Splits the stealable resources into obstacle pieces whose HP grows with the amount they
		/// hold.
		/// </summary>
		public class DefenseResource {
			public class Piece {
				public string resource;
				public int amount;
				public int hp;
			}
			public int supply;
			public int fuel;
			public int coin;
			public int resourceCount;
			
			public Piece[] pieces;
			
			/// <summary>
			/// Fills slots 0 to 2 with fuel, supply and coin pieces in that order, then does five
			/// random swaps over the whole array. A count of zero or less leaves an empty array.
			/// With a count above 3, the extra slots stay null and can be swapped in among the
			/// pieces.
			/// </summary>
			public void Distribute(int _supply, int _fuel, int _coin, int _resourceCount) {
				
				supply = _supply;
				fuel = _fuel;
				coin = _coin;
				resourceCount = _resourceCount;
				
				pieces = new Piece[resourceCount];
				
				if (resourceCount <= 0) {
					return;
				}
				
				int i = 0;
				
				Piece piece_f = new Piece();
				piece_f.resource = "f";
				piece_f.amount = fuel;
				piece_f.hp = PVP.GetDefenseObstacleHP(piece_f.amount, DefenseHPPerFuel);
				pieces[i++] = piece_f;
				
				Piece piece_s = new Piece();
				piece_s.resource = "s";
				piece_s.amount = supply;
				piece_s.hp = PVP.GetDefenseObstacleHP(piece_s.amount, DefenseHPPerSupply);
				pieces[i++] = piece_s;
				
				Piece piece_c = new Piece();
				piece_c.resource = "c";
				piece_c.amount = coin;
				piece_c.hp = PVP.GetDefenseObstacleHP(piece_c.amount, DefenseHPPerCoin);
				pieces[i++] = piece_c;
				
				int total = pieces.Length;
				for (i=0; i < 5; i++) {
					// Random.Range with int arguments excludes the upper bound, so j and k are
					// always valid indices; j equal to k skips that swap.
					int j = UnityEngine.Random.Range(0, total);
					int k = UnityEngine.Random.Range(0, total);
					if (j != k) {
						Piece tmp;
						tmp = pieces[j];
						pieces[j] = pieces[k];
						pieces[k] = tmp;
					}
				}
			}
		}
		
		
		/// <summary>
		/// Each resource is the enemy amount times its steal ratio, capped and truncated. Example:
		/// supply 10000, ratio 0.1, cap 500 gives 500.
		/// </summary>
		public static DefenseResource GetDefenseResource(JsonForce e, int resourceCount) {
			DefenseResource retValue = new DefenseResource();
			int supply = (int) Mathf.Min(e.supply*MaxStealRatio, MaxDefenseSupply);
			int fuel = (int)  Mathf.Min(e.fuel*MaxStealRatio, MaxDefenseFuel);
			int coin = (int)  Mathf.Min(e.coin*MaxStealCoinRatio, MaxDefenseCoin);
			
			retValue.Distribute(supply, fuel, coin, resourceCount);
			return retValue;	
		}
		
		public static int GetDefenseResourceCount() {
			return 0;
		}
		
		/// <summary>
		/// Enemy level plus the configured addition, never below 1.
		/// </summary>
		public static int GetDefenseLeadeship(int enemyLevel) {
			int levelAdd = int.Parse(Mode.meta.GetConfig("pvp_defense_leadership_level_add"));
			return Mathf.Max(1, enemyLevel+levelAdd);
		}
		
		/// <summary>
		/// Own force level divided by levels per obstacle, clamped to 1..max. Example: level 25, 10
		/// per obstacle, max 5 gives 2.
		/// </summary>
		public static int GetDefenseObstacleCount() {
			return Mathf.Clamp(Mode.me.force.level / DefenseLevelPerObstacle,
								1,
								MaxDefenseObstacleCount);
		}
		
		/// <summary>
		/// Base HP plus level HP, truncated, plus amount times hpPerAmount, truncated. Example:
		/// base 100, 10 per level at level 20 gives 300, plus 500 coin at 0.25 gives 425. The level
		/// is the player's own from Mode.me.
		/// </summary>
		public static int GetDefenseObstacleHP(int amount, float hpPerAmount)
		{
			int retVal = (int)(PVP.DefenseHPMin + (Mode.me.force.level * PVP.DefenseHPPerLevel));
			retVal += (int)(amount*hpPerAmount);
			return retVal;
		}
		
		/// <summary>
		/// Chooses one of four fame keys by side and outcome; each is parsed with no default.
		/// </summary>
		public static int GetResultFameBonus(bool isInvasion, bool isWin) {
			string fameKey = string.Empty;
			if(isInvasion) {
				fameKey = isWin ? "pvp_fame_invasion_win" : "pvp_fame_invasion_lose";
			}
			else {
				fameKey = isWin ? "pvp_fame_defense_win" : "pvp_fame_defense_lose";
			}
			
			int retVal = int.Parse(Mode.meta.GetConfig(fameKey));
			return retVal;
		}
		
		/// <summary>
		/// Invasion: win 20, retreat -10, no enemy units 0 whatever the status. Defense: win 10,
		/// retreat -10. Other statuses give 0. Neighbor battles are scaled by the friend ratio,
		/// default 0.5, and truncated, so an invasion win gives 10 and a retreat -5.
		/// </summary>
		public static int GetPvpScore(JsonCombatStatus jcs)
		{
			string battleType = jcs.category;
			string battleStatus	= jcs.status;
			int enemyCnt = jcs.GetEnemyUnitCount();
			float neighborRatio = jcs.is_neighbor ? Util_ServerValue.GetConfigFloat("friend_pvp_score_ratio", 0.5f) : 1f;
			
			
			if (battleType == "invasion") {
				if (enemyCnt == 0) {
					if(DebugHelper.enableLog)
                        Debug.LogWarning("Invasion Win but No EnemyUnits: score 0");
						
					return 0;
				}
				else if (battleStatus == "win") {
					return (int)(20f*neighborRatio);
				}
				else if (battleStatus == "retreat") {
					return (int)(-10f*neighborRatio);
				}
				else {
					return 0;
				}
			}
			else if (battleType == "defense") {
				if (battleStatus == "win") {
					return (int)(10f*neighborRatio);
				}
				else if (battleStatus == "retreat") {
					return (int)(-10f*neighborRatio);
				}
				else {
					return 0;
				}
			}
			else {
				if(DebugHelper.enableLog)
					Debug.LogError("never get here");
				return 0;
			}
		}
	}
	#endregion	
	#region ladder server value
	public class Ladder {
		public static string DefaultRank {
			get {
				return Util_ServerValue.GetConfig("default_rank", "2lt");
			}
		}
		
		public static int GetMyLeadership()
		{
            return GetLeadership(Mode.abs_me.force.rank);
		}
		
		/// <summary>
		/// Half of the player's leadership, integer division: 45 gives 22.
		/// </summary>
		public static int GetStartCombatLeadeshipMin()
		{
			return GetMyLeadership() / 2;
		}

        /// <summary>
        /// An unknown rank falls back to DefaultRank. If that is missing too, rankInfo stays null
        /// and this throws. Leadership is capped at ladder_combat_leadership_max, which defaults to
        /// LEADERSHIP_MAX.
        /// </summary>
        public static int GetLeadership(string rank)
        {
            int leadershipMax = Util_ServerValue.GetConfigInt("ladder_combat_leadership_max", Util_ServerValue.LEADERSHIP_MAX);
			
			JsonRankInfo rankInfo;
			Mode.meta.rankInfo.TryGetValue(rank, out rankInfo);
			if (rankInfo == null) {
				Mode.meta.rankInfo.TryGetValue(DefaultRank, out rankInfo);
			}		
			return Mathf.Min(rankInfo.leadership, leadershipMax);
        }
		
		/// <summary>
		/// Combats recorded with a version older than CombatSimulator's max-turn version always use
		/// 300 turns. An empty version or a newer one uses the config value, default 300.
		/// </summary>
		public static int GetMaxTurn(string combatVersion) {
			if(!string.IsNullOrEmpty(combatVersion) && (CombatSimulator.VersionToInt(combatVersion) < CombatSimulator.VersionToInt(CombatSimulator.VERSION_ADJUST_MAX_TURN_AND_FIX_RELATED_BUGS))) {
				return 300;
			}
			return Util_ServerValue.GetConfigInt("ladder_combat_max_turn", 300);
		}
		
		public static int GetPlayEnergy()
		{
			return Util_ServerValue.GetConfigInt("ladder_play_energy", 10);
		}
		
		/// <summary>
		/// Only the exact status "win" earns win points; any other status, including retreat, takes
		/// the lose points.
		/// </summary>
		public static int GetHistoryPoint(string status)
		{
			bool isWin = (status == "win");
			return isWin ? Util_ServerValue.GetConfigInt("ladder_combat_history_win_point", 20) : 
				Util_ServerValue.GetConfigInt("ladder_combat_history_lose_point", -20);
		}
	}
	#endregion
	
	#region billing server value
	public class Billing {
		/// <summary>
		/// Defaults to true when the key is absent.
		/// </summary>
		public static bool IsInventoryCheckTimeBanBilling() {
			return Util_ServerValue.IsEnableConfig("is_inventory_check_time_ban_billing", true);
		}
	}
	#endregion
	
	#region corps server value
	public class Corps {
		public static bool IsEnabled() {
			return Util_ServerValue.IsEnableConfig("corps_enabled", true);
		}
		
		/// <summary>
		/// Same version rule as Ladder.GetMaxTurn, with the corps turn key.
		/// </summary>
		public static int GetMaxTurn(string combatVersion) {
			if(!string.IsNullOrEmpty(combatVersion) && (CombatSimulator.VersionToInt(combatVersion) < CombatSimulator.VersionToInt(CombatSimulator.VERSION_ADJUST_MAX_TURN_AND_FIX_RELATED_BUGS))) {
				return 300;
			}
			return Util_ServerValue.GetConfigInt("corps_combat_max_turn", 300);
		}
		
		public static int GetRequiredLevel() {
			return Util_ServerValue.GetConfigInt("corps_required_level", 60);
		}
		
		public static int GetRequiredFameLevelToCreate() {
			return Util_ServerValue.GetConfigInt("corps_required_fame_level_to_create", 50);
		}
		
		public static string GetCorpsMainResourceType() {
			return Util_ServerValue.GetConfig("corps_create_cost_type", "coin");
		}
		
		/// <summary>
		/// Floored at 60, so a configured 40 still returns 60.
		/// </summary>
		public static int GetMaxLeadeship() {
			return Mathf.Max(60, Util_ServerValue.GetConfigInt("corps_field_maximum_leadership", 150));
		}
		
		/// <summary>
		/// Floored at 20, so a configured 10 still returns 20.
		/// </summary>
		public static int GetMinLeadeship() {
			return Mathf.Max(20, Util_ServerValue.GetConfigInt("corps_field_minimum_leadership", 25));
		}
		
		public static string GetDifficulty() {
			return Util_ServerValue.GetConfig("corps_difficulty", "normal");
		}
		
		public static int GetCostToCreate() {
			return Util_ServerValue.GetConfigInt("corps_create_cost", 100000);
		}
		
		public static int GetNameMimimumLength() {
			return Util_ServerValue.GetConfigInt("corps_name_minimum_length", 2);
		}
		
		public static int GetRequiredEnergyToCombat() {
			return Util_ServerValue.GetConfigInt("corps_combat_required_energy", 15);
		}
		
		/// <summary>
		/// Defaults give 50 plus 1 per force level, so level 30 costs 80.
		/// </summary>
		public static int GetFindEnemySupplyCost() {
			int priceBase 		= Util_ServerValue.GetConfigInt("corps_find_enemy_supply_base", 50);
			int pricePerLevel 	= Util_ServerValue.GetConfigInt("corps_find_enemy_supply_per_level", 1);
			int cashToRefresh = priceBase + Mode.abs_me.force.level * pricePerLevel;
			return cashToRefresh;
		}
		
		public static int GetDeployForceCount() {
			return Util_ServerValue.GetConfigInt("corps_deploy_force_count", 5);	
		}
		
		public static int GetReplayFuelCost() {
			return Util_ServerValue.GetConfigInt("corps_replay_fuel_cost", 10);	
		}
		
		public static bool IsChangeRandomSeedByTurn() {
			return Util_ServerValue.IsEnableConfig("corps_random_seed_change_by_turn", true);	
		}
		
		public static int GetNameMimimumLengthForSearch() {
			return Util_ServerValue.GetConfigInt("corps_search_keyword_minimum_length", 2);	
		}
		
		public static int GetMaximumLengthOfGreetings() {
			return Util_ServerValue.GetConfigInt("corps_greetings_maximum_length", 70);	
		}
		
		public static bool IsEnabled5XBattleSpeed() {
			return Util_ServerValue.IsEnableConfig("corps_combat_battle_speed_5x", true);	
		}
		
		public static bool IsEnabledLeadershipCheck() {
			return Util_ServerValue.IsEnableConfig("corps_field_leadership_check", true);	
		}
		
		public static int GetEditingDefenseListCoinCost() {
			return Util_ServerValue.GetConfigInt("corps_defense_list_edit_coin", 5000);
		}
		
		public static float GetChatRefreshInterval() {
			return Util_ServerValue.GetConfigFloat("corps_chat_refresh_interval", 5);

		}
		
		public static int GetCashToRenameCorps() {
			return Util_ServerValue.GetConfigInt("corps_rename_cash", 75);
		}
		
		public static bool IsEnabledQuickPlay() {
			return Util_ServerValue.IsEnableConfig("corps_quick_play_enabled", true);
		}
	}
	#endregion
	
	#region secret weapon server value
    /// <summary>
    /// Secret weapon settings, each read through the defaulting helpers; the feature and both
    /// HP-hiding switches default to on.
    /// </summary>
    public class SecretWeapon
    {
		public static int GetSeasonCacheTime() {
			return Util_ServerValue.GetConfigInt("secretweapon_season_cache_time", 60);
		}
		
        public static int GetSecretWeaponCombatRequiredLevel()
        {
            return Util_ServerValue.GetConfigInt("secretweapon_required_level", 20);
        }

        public static bool IsEnabled()
        {
            return Util_ServerValue.IsEnableConfig("secretweapon_enabled", true);
        }

        public static int GetMinBossHPPhase()
        {
            return Util_ServerValue.GetConfigInt("min_boss_hp_phase", 2000);
        }

        public static bool IsHPHidden()
        {
            return Util_ServerValue.IsEnableConfig("hide_secretweapon_hp_value", true);
        }

        public static bool IsHPHiddenInGame()
        {
            return Util_ServerValue.IsEnableConfig("hide_secretweapon_hp_value_in_game", true);
        }
    }
	#endregion
}
