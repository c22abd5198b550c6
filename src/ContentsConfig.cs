/// <summary>
/// The game's content switches and the state of the mode the player is in. The switches that Reset
/// reads come from the server's config through Util_ServerValue, with the value of a normal game
/// when the server has none; the others are fixed for this build.
/// </summary>
public class ContentsConfig
{
	// Markets other than the default store; this build uses none of them.
	public static bool use_app01_market = false;
	public static bool use_evvovex_market = false;
	public static bool use_pubgame_market = false;

	// Developer's views, off.
	public static bool enable_alpha_test_mode = false;
	public static bool buildingSpriteAlphaTest = false;
	public static bool showBasecampOutArea = false;
	public static bool showFPS = false;
	public static bool testLocalCombat = false;
	public static bool freeBattleMove = false;

	public static bool battleAdviceTactic = true;
	public static bool battleAuto = false;
	public static bool manualBattleMove = true;
	public static bool preventWallSplashDamage = true;
	public static bool limitCombatMaxWinCount = true;
	public static bool enableAIKillPriority = true;
	public static bool enableBasicTacticReselect = true;
	public static bool enableCombatRandomSeed = true;
	public static bool enableBigAttackSupport = true;
	public static bool enableBigHelpSupport = true;
	public static bool enableBossCombat = true;
	public static bool enableBulkCollectResource = true;
	public static bool enableChangeUnitAI = true;
	public static bool enableDefenseMode = true;
	public static bool enableDeployCombatObstacle = true;
	public static bool enableDynamite = true;
	public static bool enableMineDetector = true;
	public static bool enableEulaAgree = true;
	public static bool enableLimitBuildingQuantityByHQ = true;
	public static bool enableMedalUpgrade = true;
	public static bool enablePVP = true;
	public static bool enablePlayerPVP = true;
	public static bool enablePVPMapEditor = true;
	public static bool enableQuickNeighborSupport = true;
	public static bool enableRenameUnit = true;
	public static bool enableScoutOtherBasecamp = true;
	public static bool enableSecureLogin = true;
	public static bool enableSellObstacle = true;
	public static bool enableUnitPromote = true;
	public static bool enableUseFullResource = true;
	public static bool hidePVPLoseTooltip = true;
	public static bool showResourceTooltipFullTime = false;

	// Never set in this build: no ground is removed, and no purchase counts as just made.
	public static bool groundRemoveMode = false;
	public static bool purchase_this_time = false;

	// The player's choice in the game options.
	public static bool hide_unit_tooltips = false;

	// From the server's config; these are the values of a normal game.
	public static bool enableSecretWeapon = true;
	public static bool enable_building_mix = true;
	public static bool enable_facebook = true;
	public static bool enable_item_mix = true;
	public static bool enable_meta_item_version_check = true;
	public static bool enable_move_refinery = true;
	public static bool enable_npc_face = true;
	public static bool enable_obstacle_mix = true;
	public static bool enable_pvp_on_visit = true;
	public static bool enable_same_nationality_pvp = false;
	public static bool enable_unit_addon = true;
	public static bool enable_unit_bonus_fever = true;
	public static bool enable_validate_combat = true;
	public static bool enable_verify_encrypt = true;
	public static bool enabled_friend_invitation = true;
	public static bool ladder_adjust_enemy_unit_by_leadership = true;
	public static bool social_help_refill = true;
	public static bool stronger_soviet_npc = false;
	public static bool tactic_require_supply = true;
	// Minutes of play between two play time reports.
	public static int playtime_send_interval = 10;
	// Percent chance of the analytics consent popup when its mission is open.
	public static int ratio_popup_flurry_event_dialog = 100;
	public static int required_level_for_ladder = 10;

	// The session: login, tutorials and notices.
	public static bool IsLogin;
	public static bool basicTutorial;
	public static bool standardTutorial;
	public static bool battleTutorial;
	public static bool firstTutorialBattle;
	public static bool firstTutorialBombard;
	public static bool firstCombatComplete;
	public static bool popupLadderReplayUI;
	public static bool showPVPShieldOff;

	// The kind of battle being played; cleared on the way back to the basecamp.
	public static bool pvpMapEditor;
	public static bool corpsMapEditor;
	public static bool ladderCombatMode;
	public static bool corpsCombatMode;
	public static bool secretWeaponMode;
	public static bool combatHiddenDeploy;
	public static bool combatReplayMode;
	public static bool combatReplayPause;
	public static bool onFriendPVP;
	public static bool battleZoomLock;

	/// <summary>
	/// Reads the server's values again and starts the session over; run once the metadata is loaded.
	/// </summary>
	public static void Reset()
	{
		enableSecretWeapon = Util_ServerValue.SecretWeapon.IsEnabled();
		enable_building_mix = Util_ServerValue.IsEnableConfig("enable_building_mix", true);
		enable_facebook = Util_ServerValue.IsEnableConfig("enable_facebook", true);
		enable_item_mix = Util_ServerValue.IsEnableConfig("enable_item_mix", true);
		enable_meta_item_version_check = Util_ServerValue.IsEnableConfig("enable_meta_item_version_check", true);
		enable_move_refinery = Util_ServerValue.IsEnableConfig("enable_move_refinery", true);
		enable_npc_face = Util_ServerValue.IsEnableConfig("enable_npc_face", true);
		enable_obstacle_mix = Util_ServerValue.IsEnableConfig("enable_obstacle_mix", true);
		enable_pvp_on_visit = Util_ServerValue.IsEnableConfig("enable_pvp_on_visit", true);
		enable_same_nationality_pvp = Util_ServerValue.IsEnableConfig("enable_same_nationality_pvp", false);
		enable_unit_addon = Util_ServerValue.IsEnableConfig("enable_unit_addon", true);
		enable_unit_bonus_fever = Util_ServerValue.IsEnableConfig("enable_unit_bonus_fever", true);
		enable_validate_combat = Util_ServerValue.IsEnableConfig("enable_validate_combat", true);
		enable_verify_encrypt = Util_ServerValue.IsEnableConfig("enable_verify_encrypt", true);
		enabled_friend_invitation = Util_ServerValue.IsEnableConfig("enabled_friend_invitation", true);
		ladder_adjust_enemy_unit_by_leadership = Util_ServerValue.IsEnableConfig("ladder_adjust_enemy_unit_by_leadership", true);
		social_help_refill = Util_ServerValue.IsEnableConfig("social_help_refill", true);
		stronger_soviet_npc = Util_ServerValue.IsEnableConfig("stronger_soviet_npc", false);
		tactic_require_supply = Util_ServerValue.IsEnableConfig("tactic_require_supply", true);
		playtime_send_interval = Util_ServerValue.GetConfigInt("playtime_send_interval", 10);
		ratio_popup_flurry_event_dialog = Util_ServerValue.GetConfigInt("ratio_popup_flurry_event_dialog", 100);
		required_level_for_ladder = Util_ServerValue.GetConfigInt("required_level_for_ladder", 10);

		IsLogin = false;
		basicTutorial = false;
		standardTutorial = false;
		battleTutorial = false;
		firstTutorialBattle = false;
		firstTutorialBombard = false;
		firstCombatComplete = false;
		popupLadderReplayUI = false;
		showPVPShieldOff = false;

		ResetOnBasecamp();
	}

	public static void ResetOnBasecamp()
	{
		pvpMapEditor = false;
		corpsMapEditor = false;
		ladderCombatMode = false;
		corpsCombatMode = false;
		secretWeaponMode = false;
		combatHiddenDeploy = false;
		combatReplayMode = false;
		combatReplayPause = false;
		onFriendPVP = false;
		battleZoomLock = false;
	}
}
