/*
 * Keeps the game's master data tables and decides, table by table, whether each one is read from a
 * cached file or from the copy bundled in Resources. VersionManager gathers three sets of versions
 * keyed by table kind: the versions listed in a server CSV, and MD5 hashes of the decompressed
 * bundled assets and of the cached files. CompareVersions lists the kinds whose server version
 * matches neither local copy. Load returns the decompressed JSON text of one kind, and
 * Metadata.LoadJsonHash feeds each kind's text into its JsonCollection. isAvailableVersion
 * compares dotted version strings against the client API version.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Ionic.Zlib;

using LumenWorks.Framework.IO.Csv;

using UnityEngine;

public class Metadata
{
	/// <summary>
	/// Each table starts empty from Init and is filled by LoadJsonHash, keyed by whatever the
	/// matching GetID delegate returns for each entry.
	/// </summary>
	public JsonCollection<string, JsonGameConfig> configs;
	public JsonCollection<string, JsonGeneralData> generalData;
	public JsonCollection<string, JsonMapType> mapTypes;
	public JsonCollection<string, JsonNationType> nationTypes;
	public JsonCollection<string, JsonLevelInfo> levelInfo;
	public JsonCollection<string, JsonSocialLevelInfo> socialLevelInfo;
	public JsonCollection<int, JsonUnitLevelInfo> unitLevelInfo;
	public JsonCollection<string, JsonUnitMedalType> unitMedalTypes;
	public JsonCollection<string, JsonGameItemType> gameItemTypes;
	/// <summary>
	/// Holds entries from both the UsCombatType and GerCombatType kinds, which LoadJsonHash loads
	/// one after the other into this one collection.
	/// </summary>
	public JsonCollection<string, JsonUnitType> unitTypes;
	public JsonCollection<string, JsonBuildingType> buildingTypes;
	public JsonCollection<string, JsonProductCategory> productCategories;
	public JsonCollection<string, JsonProductType> productTypes;
	public JsonCollection<string, JsonOperationType> operationTypes;
	public JsonCollection<string, JsonCombatGroupType> combatGroupTypes;
	public JsonCollection<string, JsonCombatType> combatTypes;
	public JsonCollection<string, JsonCombatObstacleType> combatObstacleTypes;
	public JsonCollection<string, JsonAchievementType> achievementTypes;
	public JsonCollection<string, JsonGameEventType> gameEventTypes;
	public JsonCollection<string, JsonTacticType> tacticTypes;
	public JsonCollection<string, JsonUnitName> unitNames;
	public JsonCollection<string, JsonGameTip> gameTips;
	public JsonCollection<string, JsonTargetWeightType> targetWeightTypes;
	
	public JsonCollection<string, JsonAideType> aideTypes;
	public JsonCollection<int, JsonAideLevelInfo> aideLevelInfos;
	public JsonCollection<string, JsonAideMedalType> aideMedalTypes;
	public JsonCollection<string, JsonExtraText> extraTexts;
	
	public JsonCollection<string, JsonUnitAbilityType> unitAbilityTypes;
	public JsonCollection<string, JsonRankInfo> rankInfo;
	public JsonCollection<string, JsonDecorationType> decorationTypes;
	public JsonCollection<string, JsonUniqueUnitType> uniqueUnitTypes;
	public JsonCollection<string, JsonFacebookShare> facebookShares;
	/// <summary>
	/// Unlike the other tables this is a UnitChatCollection, and LoadJsonHash calls its Organize
	/// after every table has been loaded.
	/// </summary>
	public UnitChatCollection unitChats;
	public JsonCollection<string, JsonAssetBundle> assetBundles;
	public JsonCollection<int, JsonAttendRewardType> attendRewardTypes;
	public JsonCollection<string, JsonEULA> eulas;
	public JsonCollection<string, JsonAmmoType> ammoTypes;
	public JsonCollection<string, JsonVipInfo> vipInfos;

	/// <summary>
	/// Only creates empty tables; nothing is read until LoadJsonHash is given a VersionManager.
	/// </summary>
	public Metadata()
	{
		Init() ;
	}
	
	/// <summary>
	/// Kind names shared by the Resources asset path, the cache file name and the server CSV's kind
	/// column. VersionManager builds asset, cache and download data only for kinds listed here, so
	/// a kind missing from this array makes Load throw "bundle asset not found". UsCombatType and
	/// GerCombatType are separate kinds that both fill combatTypes.
	/// </summary>
	public static string[] Types =
	{
		"GameConfig",
		"GeneralData",
		"MapType",
		"NationType",
		"LevelInfo",
		"SocialLevelInfo",
		"UnitLevelInfo",
		"AchievementType",
		"GameEventType",
		"GameItemType",
		"UnitType",
		"BuildingType",
		"ProductCategory",
		"ProductType",
		"OperationType",
		"CombatGroupType",
		"UsCombatType",
		"CombatObstacleType",
		"UnitMedalType",
		"TacticType",
		"UnitName",
		"GameTip",
		"TargetWeightType",
		"AideType",
		"AideLevelInfo",
		"AideMedalType",
		"ExtraText",
		"UnitAbilityType",
		"RankInfo",
		"DecorationType",
		"GerCombatType",
		"UniqueUnitType",
		"FacebookShare",
		"UnitChat",
		"AssetBundle",
		"AttendRewardType",
		"EULA",
		"AmmoType",
		"VipInfo"
	} ;
	/// <summary>
	/// Dotted parts of RPCClient.apiVersion, split on the first version check and reused by later
	/// calls; setting it back to null makes the next check split the current value again.
	/// </summary>
	public static string[] apiVersionArray = null;
	
	/// <summary>
	/// Gives every table field a new empty collection, and the constructor calls it, so no table is
	/// null before loading.
	/// </summary>
	void Init()
	{
		configs = new JsonCollection< string, JsonGameConfig >() ;
		generalData = new JsonCollection< string , JsonGeneralData >() ;
		mapTypes = new JsonCollection< string, JsonMapType >() ;
		nationTypes = new JsonCollection< string, JsonNationType >() ;
		levelInfo = new JsonCollection< string, JsonLevelInfo >() ;
		socialLevelInfo = new JsonCollection<string, JsonSocialLevelInfo>();
		unitLevelInfo = new JsonCollection< int, JsonUnitLevelInfo >() ;
		unitMedalTypes = new JsonCollection<string, JsonUnitMedalType>();
		achievementTypes = new JsonCollection<string, JsonAchievementType>();
		gameEventTypes = new JsonCollection<string, JsonGameEventType>();
		gameItemTypes = new JsonCollection< string, JsonGameItemType >() ;
		unitTypes = new JsonCollection< string, JsonUnitType >() ;
		buildingTypes = new JsonCollection< string, JsonBuildingType >() ;
		productCategories = new JsonCollection< string, JsonProductCategory >() ;
		productTypes = new JsonCollection< string, JsonProductType >() ;
		operationTypes = new JsonCollection< string, JsonOperationType >() ;
		combatGroupTypes = new JsonCollection< string, JsonCombatGroupType >() ;
		combatTypes = new JsonCollection< string, JsonCombatType >() ;
		combatObstacleTypes = new JsonCollection< string, JsonCombatObstacleType >() ;
		tacticTypes = new JsonCollection< string, JsonTacticType >() ;
		unitNames = new JsonCollection< string, JsonUnitName >() ;
		gameTips = new JsonCollection< string, JsonGameTip >() ;
		targetWeightTypes = new JsonCollection< string, JsonTargetWeightType >() ;
				
		aideTypes = new JsonCollection< string, JsonAideType >() ;
		aideLevelInfos = new JsonCollection< int, JsonAideLevelInfo >() ;
		aideMedalTypes = new JsonCollection< string, JsonAideMedalType >() ;
		extraTexts = new JsonCollection< string, JsonExtraText >() ;
		
		unitAbilityTypes = new JsonCollection< string, JsonUnitAbilityType >() ;
		rankInfo = new JsonCollection< string, JsonRankInfo >() ;
		decorationTypes = new JsonCollection< string, JsonDecorationType >() ;
		uniqueUnitTypes = new JsonCollection<string, JsonUniqueUnitType>() ;
		assetBundles = new JsonCollection<string, JsonAssetBundle>();
		attendRewardTypes = new JsonCollection<int, JsonAttendRewardType>();
		
		facebookShares = new JsonCollection<string, JsonFacebookShare>();
		unitChats = new UnitChatCollection();
		assetBundles = new JsonCollection<string, JsonAssetBundle> ();
		attendRewardTypes = new JsonCollection<int, JsonAttendRewardType> ();
		eulas = new JsonCollection<string, JsonEULA>();
		ammoTypes = new JsonCollection<string, JsonAmmoType>();
		vipInfos = new JsonCollection<string, JsonVipInfo>();
	}

	/// <summary>
	/// Reads a GameConfig entry's value by name through the collection's indexer; HasConfig lets
	/// callers test the name first.
	/// </summary>
	public string GetConfig( string name )
	{
		return configs[ name ].value ;
	}

	public bool HasConfig( string name )
	{
		return configs.ContainsKey( name ) ;
	}

	/// <summary>
	/// Unity's writable per-app folder, under which CacheDir keeps downloaded tables.
	/// </summary>
	public static string GetDataPath()
	{
		return Application.persistentDataPath ;
	}
	
	/// <summary>
	/// Path relative to a Resources folder, with no extension, as Resources.Load expects; for
	/// example "UnitType" gives "meta/UnitType".
	/// </summary>
	public static string GetAssetPath( string category )
	{
		return "meta/" + category ;
	}

	/// <summary>
	/// Each Util.RPC.host_key gets its own folder of cached tables, so the files kept for one host
	/// key are separate from those kept for another.
	/// </summary>
	public static string CacheDir {
		get {
			return GetDataPath() + "/meta/" + Util.RPC.host_key ;
		}
	}

	/// <summary>
	/// For example "UnitType" gives
	/// "&lt;persistentDataPath&gt;/meta/&lt;host_key&gt;/UnitType.bytes". The file holds
	/// zlib-compressed bytes, since LoadFromCache hashes it and Load decompresses it.
	/// </summary>
	public static string GetCachePath( string category )
	{
		return string.Format( "{0}/{1}.bytes" , CacheDir , category ) ;
	}
	
	public static void Prepare()
	{
		// Directory.CreateDirectory also creates missing parent folders and does nothing when the
		// folder already exists.
		Directory.CreateDirectory( CacheDir ) ;
	}
	
	/// <summary>
	/// Deletes the cache folder and everything in it; Directory.Delete throws
	/// DirectoryNotFoundException when the folder is missing. With the files gone, LoadFromCache
	/// records no cache versions, so Load can serve only kinds whose server version is absent or
	/// equals the bundled asset's.
	/// </summary>
	public static void Cleanup()
	{
		Directory.Delete( CacheDir , true ) ;
	}

	/// <summary>
	/// Logs each table's row count, only when DebugHelper.enableLog is set; run after LoadJsonHash,
	/// it shows which tables came out empty.
	/// </summary>
	public void Dump()
	{
		if ( DebugHelper.enableLog ) Debug.Log( "#configs=" + configs.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#generalData=" + generalData.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#mapTypes=" + mapTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#nationTypes=" + nationTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#levelInfo=" + levelInfo.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#socialLevelInfo=" + socialLevelInfo.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#unitLevelInfo=" + unitLevelInfo.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#achievementTypes=" + achievementTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#gameEventTypes=" + gameEventTypes.Count ) ; 
		if ( DebugHelper.enableLog ) Debug.Log( "#gameItemTypes=" + gameItemTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#unitTypes=" + unitTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#buildingTypes=" + buildingTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#productCategories=" + productCategories.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#productTypes=" + productTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#operationTypes=" + operationTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#combatGroupTypes=" + combatGroupTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#combatTypes=" + combatTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#combatObstacleTypes=" + combatObstacleTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#unitMedalTypes=" + unitMedalTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#tacticTypes=" + tacticTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#unitNames=" + unitNames.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#gameTips=" + gameTips.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#targetWeightTypes="+targetWeightTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#aideTypes="+aideTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#aideLevelInfos="+aideLevelInfos.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#aideMedalTypes="+aideMedalTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#rankInfo="+rankInfo.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#decorationTypes="+decorationTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#uniqueUnitTypes="+uniqueUnitTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#assetBundles="+assetBundles.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#attendRewardTypes="+attendRewardTypes.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#facebookShares="+facebookShares.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#unitChats="+unitChats.Count ) ;

		if ( DebugHelper.enableLog ) Debug.Log( "#assetBundles="+assetBundles.Count ) ;
		if ( DebugHelper.enableLog ) Debug.Log( "#attendRewardTypes="+attendRewardTypes.Count ) ;

		if ( DebugHelper.enableLog ) Debug.Log( "#eulas="+eulas.Count ) ;

		if ( DebugHelper.enableLog ) Debug.Log( "#ammoTypes="+ammoTypes.Count ) ;

		if ( DebugHelper.enableLog ) Debug.Log( "#vipInfos="+vipInfos.Count ) ;
	}

	/// <summary>
	/// Fills every table from the text VersionManager.Load returns for its kind, parsing each entry
	/// with that type's Parse and keying it with its GetID. Load throws when a kind has no bundled
	/// asset or no usable version, which stops loading at that table and leaves the later tables as
	/// they were.
	/// </summary>
	public void LoadJsonHash( VersionManager vm )
	{
		Util.PrintTime( "Metadata.LoadJsonHash()" ) ;

		configs.FromString( vm.Load("GameConfig"),
		                   new JsonCollection< string , JsonGameConfig >.GetModel( JsonGameConfig.Parse ),
		                   new JsonCollection< string , JsonGameConfig >.GetID( JsonGameConfig.GetID ) ) ;

		generalData.FromString( vm.Load("GeneralData"),
		                       new JsonCollection< string , JsonGeneralData >.GetModel( JsonGeneralData.Parse ),
		                       new JsonCollection< string , JsonGeneralData >.GetID( JsonGeneralData.GetID ) ) ;
		
		mapTypes.FromString( vm.Load("MapType"),
		                    new JsonCollection< string , JsonMapType >.GetModel( JsonMapType.Parse ),
		                    new JsonCollection< string , JsonMapType >.GetID( JsonMapType.GetID ) ) ;

		nationTypes.FromString( vm.Load("NationType"),
		                       new JsonCollection< string , JsonNationType >.GetModel( JsonNationType.Parse ),
		                       new JsonCollection< string , JsonNationType >.GetID( JsonNationType.GetID ) ) ;
		
		levelInfo.FromString( vm.Load("LevelInfo"),
		                     new JsonCollection< string , JsonLevelInfo >.GetModel( JsonLevelInfo.Parse ),
		                     new JsonCollection< string , JsonLevelInfo >.GetID( JsonLevelInfo.GetID ) ) ;
		
		socialLevelInfo.FromString( vm.Load("SocialLevelInfo"),
		                           new JsonCollection< string , JsonSocialLevelInfo >.GetModel( JsonSocialLevelInfo.Parse ),
		                           new JsonCollection< string , JsonSocialLevelInfo >.GetID( JsonSocialLevelInfo.GetID ) ) ;
		
		unitLevelInfo.FromString( vm.Load("UnitLevelInfo"),
		                         new JsonCollection< int , JsonUnitLevelInfo >.GetModel( JsonUnitLevelInfo.Parse ),
		                         new JsonCollection< int , JsonUnitLevelInfo >.GetID( JsonUnitLevelInfo.GetID ) ) ;

		achievementTypes.FromString( vm.Load("AchievementType"),
		                            new JsonCollection< string , JsonAchievementType >.GetModel( JsonAchievementType.Parse ),
		                            new JsonCollection< string , JsonAchievementType >.GetID( JsonAchievementType.GetID ) ) ;
		
		gameEventTypes.FromString( vm.Load("GameEventType"),
		                          new JsonCollection< string , JsonGameEventType >.GetModel( JsonGameEventType.Parse ),
		                          new JsonCollection< string , JsonGameEventType >.GetID( JsonGameEventType.GetID ) ) ;
		
		gameItemTypes.FromString( vm.Load("GameItemType"),
		                         new JsonCollection< string , JsonGameItemType >.GetModel( JsonGameItemType.Parse ),
		                         new JsonCollection< string , JsonGameItemType >.GetID( JsonGameItemType.GetID ) ) ;
		
		unitTypes.FromString( vm.Load("UnitType"),
		                     new JsonCollection< string , JsonUnitType >.GetModel( JsonUnitType.Parse ),
		                     new JsonCollection< string , JsonUnitType >.GetID( JsonUnitType.GetID ) ) ;
		
		buildingTypes.FromString( vm.Load("BuildingType"),
		                         new JsonCollection< string , JsonBuildingType >.GetModel( JsonBuildingType.Parse ),
		                         new JsonCollection< string , JsonBuildingType >.GetID( JsonBuildingType.GetID ) ) ;

		productCategories.FromString( vm.Load("ProductCategory"),
		                             new JsonCollection< string , JsonProductCategory >.GetModel( JsonProductCategory.Parse ),
		                             new JsonCollection< string , JsonProductCategory >.GetID( JsonProductCategory.GetID ) ) ;
		
		productTypes.FromString( vm.Load("ProductType"),
		                        new JsonCollection< string , JsonProductType >.GetModel( JsonProductType.Parse ),
		                        new JsonCollection< string , JsonProductType >.GetID( JsonProductType.GetID ) ) ;
		
		operationTypes.FromString( vm.Load("OperationType"),
		                          new JsonCollection< string , JsonOperationType >.GetModel( JsonOperationType.Parse ),
		                          new JsonCollection< string , JsonOperationType >.GetID( JsonOperationType.GetID ) ) ;
		
		combatGroupTypes.FromString( vm.Load("CombatGroupType"),
		                            new JsonCollection< string , JsonCombatGroupType >.GetModel( JsonCombatGroupType.Parse ),
		                            new JsonCollection< string , JsonCombatGroupType >.GetID( JsonCombatGroupType.GetID ) ) ;

		// UsCombatType and GerCombatType both load into combatTypes; the first call passes true
		// and the second false as FromString's extra last argument, so swapping the calls also
		// swaps which kind gets which flag.
		combatTypes.FromString( vm.Load("UsCombatType"),
		                       new JsonCollection< string , JsonCombatType >.GetModel( JsonCombatType.Parse ),
		                       new JsonCollection< string , JsonCombatType >.GetID( JsonCombatType.GetID ),
		                       true );
		combatTypes.FromString( vm.Load("GerCombatType"),
		                       new JsonCollection< string , JsonCombatType >.GetModel( JsonCombatType.Parse ),
		                       new JsonCollection< string , JsonCombatType >.GetID( JsonCombatType.GetID ),
		                       false );

		combatObstacleTypes.FromString( vm.Load("CombatObstacleType"),
		                               new JsonCollection< string , JsonCombatObstacleType >.GetModel( JsonCombatObstacleType.Parse ),
		                               new JsonCollection< string , JsonCombatObstacleType >.GetID( JsonCombatObstacleType.GetID ) ) ;

		unitMedalTypes.FromString( vm.Load("UnitMedalType"), 
		                          new JsonCollection< string , JsonUnitMedalType >.GetModel( JsonUnitMedalType.Parse ),
		                          new JsonCollection< string , JsonUnitMedalType >.GetID( JsonUnitMedalType.GetID ) ) ;
		
		tacticTypes.FromString( vm.Load("TacticType"), 
		                       new JsonCollection< string , JsonTacticType >.GetModel( JsonTacticType.Parse ),
		                       new JsonCollection< string , JsonTacticType >.GetID( JsonTacticType.GetID ) ) ;

		unitNames.FromString( vm.Load("UnitName"),
		                     new JsonCollection< string , JsonUnitName >.GetModel( JsonUnitName.Parse ),
		                     new JsonCollection< string , JsonUnitName >.GetID( JsonUnitName.GetID ) ) ;
		
		gameTips.FromString( vm.Load("GameTip"),
		                    new JsonCollection< string , JsonGameTip >.GetModel( JsonGameTip.Parse ),
		                    new JsonCollection< string , JsonGameTip >.GetID( JsonGameTip.GetID ) ) ;
		
		targetWeightTypes.FromString( vm.Load("TargetWeightType"),
		                             new JsonCollection< string , JsonTargetWeightType >.GetModel( JsonTargetWeightType.Parse ),
		                             new JsonCollection< string , JsonTargetWeightType >.GetID( JsonTargetWeightType.GetID ) ) ;
		
		aideTypes.FromString( vm.Load("AideType"),
		                     new JsonCollection< string , JsonAideType >.GetModel( JsonAideType.Parse ),
		                     new JsonCollection< string , JsonAideType >.GetID( JsonAideType.GetID ) ) ;
		
		aideLevelInfos.FromString( vm.Load("AideLevelInfo"),
		                          new JsonCollection< int , JsonAideLevelInfo >.GetModel( JsonAideLevelInfo.Parse ),
		                          new JsonCollection< int , JsonAideLevelInfo >.GetID( JsonAideLevelInfo.GetID ) ) ;
		
		aideMedalTypes.FromString( vm.Load("AideMedalType"),
		                          new JsonCollection< string , JsonAideMedalType >.GetModel( JsonAideMedalType.Parse ),
		                          new JsonCollection< string , JsonAideMedalType >.GetID( JsonAideMedalType.GetID ) ) ;
		
		extraTexts.FromString( vm.Load("ExtraText"),
		                      new JsonCollection< string , JsonExtraText >.GetModel( JsonExtraText.Parse ),
		                      new JsonCollection< string , JsonExtraText >.GetID( JsonExtraText.GetID ) ) ;
		
		unitAbilityTypes.FromString( vm.Load("UnitAbilityType"),
		                            new JsonCollection< string , JsonUnitAbilityType >.GetModel( JsonUnitAbilityType.Parse ),
		                            new JsonCollection< string , JsonUnitAbilityType >.GetID( JsonUnitAbilityType.GetID ) ) ;
		
		rankInfo.FromString( vm.Load("RankInfo"),
		                    new JsonCollection< string , JsonRankInfo >.GetModel( JsonRankInfo.Parse ),
		                    new JsonCollection< string , JsonRankInfo >.GetID( JsonRankInfo.GetID ) ) ;
		
		decorationTypes.FromString( vm.Load("DecorationType"),
		                           new JsonCollection< string , JsonDecorationType >.GetModel( JsonDecorationType.Parse ),
		                           new JsonCollection< string , JsonDecorationType >.GetID( JsonDecorationType.GetID ) ) ;
		
		uniqueUnitTypes.FromString( vm.Load("UniqueUnitType"),
		                           new JsonCollection< string , JsonUniqueUnitType >.GetModel( JsonUniqueUnitType.Parse ),
		                           new JsonCollection< string , JsonUniqueUnitType >.GetID( JsonUniqueUnitType.GetID ) ) ;
		
		assetBundles.FromString( vm.Load("AssetBundle"),
		                        new JsonCollection< string , JsonAssetBundle >.GetModel( JsonAssetBundle.Parse ),
		                        new JsonCollection< string , JsonAssetBundle >.GetID( JsonAssetBundle.GetID ) ) ;

		attendRewardTypes.FromString( vm.Load("AttendRewardType"),
		                        new JsonCollection< int , JsonAttendRewardType >.GetModel( JsonAttendRewardType.Parse ),
		                        new JsonCollection< int , JsonAttendRewardType >.GetID( JsonAttendRewardType.GetID ) ) ;
		
		facebookShares.FromString( vm.Load("FacebookShare"),
		                          new JsonCollection< string , JsonFacebookShare >.GetModel( JsonFacebookShare.Parse ),
		                          new JsonCollection< string , JsonFacebookShare >.GetID( JsonFacebookShare.GetID ) ) ;
		
		// UnitChat text is parsed through JsonCollection<string, JsonUnitChat> delegates into the
		// UnitChatCollection.
		unitChats.FromString( vm.Load("UnitChat"),
		                     new JsonCollection< string , JsonUnitChat >.GetModel( JsonUnitChat.Parse ),
		                     new JsonCollection< string , JsonUnitChat >.GetID( JsonUnitChat.GetID ) ) ;

		assetBundles.FromString( vm.Load("AssetBundle"),
		                        new JsonCollection< string , JsonAssetBundle >.GetModel( JsonAssetBundle.Parse ),
		                        new JsonCollection< string , JsonAssetBundle >.GetID( JsonAssetBundle.GetID ) );

		attendRewardTypes.FromString( vm.Load("AttendRewardType"),
		                             new JsonCollection< int , JsonAttendRewardType >.GetModel( JsonAttendRewardType.Parse ),
		                             new JsonCollection< int , JsonAttendRewardType >.GetID( JsonAttendRewardType.GetID ) );

		eulas.FromString( vm.Load("EULA"),
		                 new JsonCollection< string , JsonEULA >.GetModel( JsonEULA.Parse ),
		                 new JsonCollection< string , JsonEULA >.GetID( JsonEULA.GetID ) );

		ammoTypes.FromString( vm.Load("AmmoType"),
		                     new JsonCollection< string , JsonAmmoType >.GetModel( JsonAmmoType.Parse ),
		                     new JsonCollection< string , JsonAmmoType >.GetID( JsonAmmoType.GetID ) ) ;

		vipInfos.FromString( vm.Load("VipInfo"),
		                    new JsonCollection< string , JsonVipInfo >.GetModel( JsonVipInfo.Parse ),
		                    new JsonCollection< string , JsonVipInfo >.GetID( JsonVipInfo.GetID ) ) ;

		// Runs once per LoadJsonHash call, after the UnitChat table has been filled.
		unitChats.Organize();

		Util.PrintTime( "done!" ) ;
	}

	/// <summary>
	/// Checks whether an item's required version is met by the client API version. An empty
	/// version, or a disabled check in ContentsConfig, always passes. Both strings are split on '.'
	/// and compared part by part from the left, numerically when both parts are numbers, and the
	/// first part that differs decides the check.
	/// </summary>
	public static bool isAvailableVersion( string version )
	{
		// バージョン判定が有効
		if (ContentsConfig.enable_meta_item_version_check && ! string.IsNullOrEmpty(version))
		{
			// Split once and kept in the static field for all later calls.
			if ( apiVersionArray == null )
			{
				apiVersionArray = RPCClient.apiVersion.Split(new char[] {'.'} );
			}
			// 先頭から比較する
			var versionArray = version.Split(new char[] { '.'});

			// Only the parts both strings have are compared; if they all match, the loop ends and
			// the method returns true. For example, version "1.2" against API "1.2.5" passes,
			// while "1.3" against API "1.2.5" fails at the second part because 2 < 3.
			var checkBars = Mathf.Min(versionArray.Length , apiVersionArray.Length);

			for(var i=0; i<checkBars; ++i)
			{
				var verValue = apiVersionArray[i];
				var checkValue = versionArray[i];

				int verNum, checkNum;
				// Numbers compare by value, so API part "10" beats a required "9", where a lexical
				// comparison would have put "10" first. If either part is not an integer,
				// string.CompareTo compares them using the current culture's rules.
				int cmp = ( int.TryParse( verValue, out verNum ) && int.TryParse( checkValue, out checkNum ) )
					? verNum.CompareTo( checkNum ) : verValue.CompareTo( checkValue );

				// サーバー側のバージョンのほうが大きい
				if( cmp < 0 )
				{
					return false;
				}
				if( cmp > 0 )
				{
					return true;
				}
			}
		}

		return true;
	}
}

/// <summary>
/// Each dictionary maps a kind from Metadata.Types to a version string. For the server that string
/// comes from its CSV; for the asset and cache copies it is the MD5 hex hash of their decompressed
/// contents.
/// </summary>
public class VersionManager
{
	Dictionary< string , string > serverVersions ;
	Dictionary< string , string > assetVersions ;
	Dictionary< string , string > cacheVersions ;
	
	/// <summary>
	/// All three sources are read here, so the cache versions reflect the files present when the
	/// object was built; LoadFromCache has to run again before files written afterwards are seen.
	/// </summary>
	public VersionManager( string versionText )
	{
		serverVersions = new Dictionary< string , string >() ;
		assetVersions = new Dictionary< string , string >() ;
		cacheVersions = new Dictionary< string , string >() ;
		
		LoadFromServer( versionText ) ;
		LoadFromAsset() ;
		LoadFromCache() ;
	}
	
	/// <summary>
	/// The text is CSV with a header row, because CsvReader is given hasHeaders true, and the
	/// "kind" and "version" columns are read by name. Dictionary.Add throws on a kind listed twice,
	/// and a kind the CSV omits has no server version at all.
	/// </summary>
	public void LoadFromServer( string str )
	{
		serverVersions.Clear() ;

		byte[] bytes = Encoding.UTF8.GetBytes( str ) ;
		
		using ( var cr = new CsvReader( new StreamReader(
											   new MemoryStream( bytes )
										   ) , true ) )
		{
			while ( cr.ReadNextRecord() )
			{
				serverVersions.Add( cr["kind"] , cr[ "version" ] ) ;
			}
		}
	}
	
	public void LoadFromAsset()
	{
		assetVersions.Clear() ;
		
		if ( DebugHelper.enableLog ) Debug.Log( "loading version from asset" ) ;
		
		foreach ( var type in Metadata.Types )
		{
			// Bundled tables are zlib-compressed TextAssets; a missing one is logged and skipped,
			// which later makes Load throw for that kind.
			TextAsset bundle = (TextAsset)Resources.Load( Metadata.GetAssetPath( type ) ) ;

			if ( bundle == null )
			{
				if ( DebugHelper.enableLog ) Debug.LogError( "asset not found: " + type ) ;
				continue ;
			}
			
			// Hashes the decompressed bytes, so two differently compressed copies of the same JSON
			// get the same version.
			assetVersions[type] = Hash( bundle.bytes ) ;
		}
	}
	
	/// <summary>
	/// Only kinds with a file in CacheDir get an entry; a kind without a file stays absent, so its
	/// lookups in CompareVersions and Load see null.
	/// </summary>
	public void LoadFromCache()
	{
		cacheVersions.Clear() ;
		
		if ( DebugHelper.enableLog ) Debug.Log( "loading version from cache" ) ;
		
		foreach ( var type in Metadata.Types )
		{
			string path = Metadata.GetCachePath( type ) ;
			
			if ( File.Exists( path ) )
			{
				byte[] rawData = File.ReadAllBytes( path ) ;
				
				string version = Hash(rawData) ;
				
				cacheVersions[type] = version ;
				
				if ( DebugHelper.enableLog ) Debug.Log( type + "=" + version ) ;
			}
		}
	}
	
	/// <summary>
	/// Returns the kinds whose server version equals neither the asset hash nor the cache hash,
	/// using plain string equality where a missing entry is null. Example: with server "a", asset
	/// "b" and no cache, "a" differs from both, so the kind is listed. With no server entry and no
	/// cache file, null equals the missing cache version, so the kind is left out. With no server
	/// entry but both asset and cache present, null differs from both, so the kind is listed.
	/// </summary>
	public string[] CompareVersions()
	{
		List< string > tablesToDownload = new List< string >() ;
		
		foreach ( var type in Metadata.Types )
		{
			// サーバー側にデータが有る場合
			// * assetversion と servercacheversionが100%同じならOK
			// なので、assetversion == servercacheversionなら再取得しない
	
			// サーバー側にデータがない場合はローカルのカストムメタが突っ込まれている可能性
			// ＝servercacheversionにアクセスしない
			// = どちらかがnullだったら使われない
			
			string serverVersion , assetVersion , cacheVersion ;

			serverVersions.TryGetValue( type , out serverVersion ) ;
			assetVersions.TryGetValue( type , out assetVersion ) ;
			cacheVersions.TryGetValue( type , out cacheVersion ) ;

			// Logs only the last four characters of each version; null or shorter values are
			// printed as they are.
			if ( DebugHelper.enableLog ) Debug.Log( string.Format(
							"[{0}] server={1} asset={2} cache={3}" ,
							type ,
							serverVersion == null || serverVersion.Length <= 4 ? serverVersion : serverVersion.Substring( serverVersion.Length - 4 ) ,
							assetVersion == null || assetVersion.Length <= 4 ? assetVersion : assetVersion.Substring( assetVersion.Length - 4 ) ,
							cacheVersion == null || cacheVersion.Length <= 4 ? cacheVersion : cacheVersion.Substring( cacheVersion.Length - 4 )
							) ) ;

			if ( serverVersion != assetVersion && serverVersion != cacheVersion )
			{
				tablesToDownload.Add( type ) ;
			}
		}

		return tablesToDownload.ToArray() ;
	}

	/// <summary>
	/// Inflates zlib data held in memory and reads the result as UTF-8 text.
	/// </summary>
	public static string Decompress( byte[] bytes )
	{
		byte[] src = ZlibStream.UncompressBuffer( bytes ) ;
		return Encoding.UTF8.GetString( src ) ;
	}
	
	/// <summary>
	/// Produces the version form used for asset and cache copies, the MD5 of the inflated bytes in
	/// lowercase hex, which is matched against server versions by plain string equality.
	/// </summary>
	public static string Hash( byte[] bytes )
	{
		byte[] src = ZlibStream.UncompressBuffer( bytes ) ;
		return GetMd5Hash( src ) ;
	}
	
	/// <summary>
	/// Picks the source for one kind in this order: the cache file when its recorded hash equals
	/// the server version; otherwise the bundled asset when the server has no version or its
	/// version equals the asset hash; otherwise an exception. For example, with server "x", cache
	/// "x" and asset "y" it returns the cache. With no server version it returns the asset even
	/// when a cache file exists.
	/// </summary>
	public string Load( string kind )
	{
		// TryGetValue sets this to null on a miss, so the checks below use IsNullOrEmpty to cover
		// both cases.
		string serverVersion = string.Empty ;
		serverVersions.TryGetValue( kind , out serverVersion ) ;
		
		string assetVersion , cacheVersion ;
		assetVersions.TryGetValue( kind , out assetVersion ) ;
		
		// A kind that LoadFromAsset never recorded, whether it is missing from Metadata.Types or
		// from Resources, fails here before any cache or server check.
		if ( string.IsNullOrEmpty( assetVersion ) )
		{
			string message = "bundle asset not found: " + kind ;
			
			Debug.LogError( message ) ;
			throw new Exception( message ) ;
		}
		
		if ( DebugHelper.enableLog && !string.IsNullOrEmpty(serverVersion) ) Debug.Log( string.Format(
										"[{0}] server={1}" ,
										kind ,
										serverVersion.Substring( serverVersion.Length - 4 )
										) ) ;
		
		string cachePath = Metadata.GetCachePath( kind ) ;
		
		// Both the file and a recorded hash are needed, and the comparison uses the hash taken by
		// the last LoadFromCache call, not the file's current contents.
		if ( File.Exists( cachePath ) &&
		    cacheVersions.TryGetValue( kind , out cacheVersion ) )
		{
			if ( DebugHelper.enableLog ) Debug.Log( "cache: " + cacheVersion.Substring( cacheVersion.Length - 4 ) ) ;
			
			if ( serverVersion == cacheVersion )
			{
				byte[] rawData = File.ReadAllBytes( cachePath ) ;
				
				return Decompress( rawData ) ;
			}
		}
		
		if ( DebugHelper.enableLog ) Debug.Log( string.Format(
													   "[{0}] asset: {1}" ,
													   kind ,
													   assetVersion.Substring( assetVersion.Length - 4 )
													   ) ) ;

		if ( string.IsNullOrEmpty( serverVersion ) || serverVersion == assetVersion )
		{
			// Loads the bundled asset again through Resources instead of reusing the bytes
			// LoadFromAsset hashed.
			TextAsset bundle = (TextAsset)Resources.Load( Metadata.GetAssetPath( kind ) ) ;
			
	        return Decompress( bundle.bytes ) ;
		}
		else
		{
			var needError = true ;
			
			if ( needError )
			{
				string message = "no last version found:" + kind ;
				if ( DebugHelper.enableLog ) Debug.LogError( message ) ;
				throw new Exception( message ) ;
			}
		}
		return string.Empty ;
	}
	
	/// <summary>
	/// MD5 yields 16 bytes, and each is written as two lowercase hex digits with "x2", so the
	/// result is always 32 characters.
	/// </summary>
	static string GetMd5Hash( byte[] bytes )
	{
		System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create () ;
		
		byte[] hashBytes = md5.ComputeHash ( bytes ) ;
		
		StringBuilder builder = new StringBuilder () ;
		for ( int i=0; i<hashBytes.Length; i++ ) {
			builder.Append ( hashBytes [ i ].ToString ( "x2" ) ) ;
		}
		
		return builder.ToString () ;
	}
}
