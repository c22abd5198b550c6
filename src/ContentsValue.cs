using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Values the game keeps while it runs: battle speed, counts for the tutorials and the current
/// combat, events waiting to be shown, and when each part of the player's data was last loaded.
/// </summary>
public class ContentsValue
{
	const string PREFS_BATTLE_SPEED = "BattleSpeed";

	// The basic tutorial asks for this many units before its first combat.
	public const int CombatMinUnitCount = 2;

	// Seconds of the turn animations are multiplied by this: 1 is normal speed, 0.5 twice as fast.
	public static float battleSpeed = LoadBattleSpeed();

	public static float[] LastLoadForceTime = new float[(int)LoadForce.Field.MAX];

	// Operation maps that can be opened.
	public static int openMapCount = 3;
	// Energy that helping a neighbor's defense takes from the neighbor.
	public static int pvpHelpEnegry = 1;
	public static int facebook_friends_update_interval_in_min = 30;

	public static int retryCombatCount;
	public static int popupMissionCount;
	public static int firstTutorialBombardCount;
	// The shop category to open on the way back to the basecamp; -1 for none.
	public static int popupShopDialogCategory = -1;
	public static int detectMineCount;
	public static int dynamiteCount;

	public static JsonEventRankChanged rankChanged;
	public static JsonEventRankChanging rankChanging;
	public static string revengeEnemyID = string.Empty;
	public static string revengeEnemyNickname = string.Empty;
	public static HashSet<string> receivedNotifications = new HashSet<string>();

	// The status of the combat being replayed.
	public static JsonCombatStatus combatReplayStatus;

	/// <summary>
	/// Starts the session over, once the metadata is loaded.
	/// </summary>
	public static void Reset()
	{
		battleSpeed = LoadBattleSpeed();
		LastLoadForceTime = new float[(int)LoadForce.Field.MAX];
		facebook_friends_update_interval_in_min = Util_ServerValue.GetConfigInt("facebook_friends_update_interval_in_min", 30);

		retryCombatCount = 0;
		popupMissionCount = 0;
		firstTutorialBombardCount = 0;
		popupShopDialogCategory = -1;
		rankChanged = null;
		rankChanging = null;
		revengeEnemyID = string.Empty;
		revengeEnemyNickname = string.Empty;
		receivedNotifications = new HashSet<string>();
		combatReplayStatus = null;

		ResetCombat();
	}

	/// <summary>
	/// Items used count from zero in each combat.
	/// </summary>
	public static void ResetCombat()
	{
		detectMineCount = 0;
		dynamiteCount = 0;
	}

	/// <summary>
	/// Marks the field to be loaded with the next basecamp load, whatever its period.
	/// </summary>
	public static void SetOneTimeReloadField(LoadForce.Field field)
	{
		LastLoadForceTime[(int)field] = LoadForce.ONE_TIME_RELOAD;
	}

	/// <summary>
	/// The speed is kept on the device as its multiple: 1, 2, 3 or 5.
	/// </summary>
	public static void SaveBattleSpeed()
	{
		PlayerPrefs.SetInt(PREFS_BATTLE_SPEED, (int)(1.0f / battleSpeed + 0.01f));
		PlayerPrefs.Save();
	}

	static float LoadBattleSpeed()
	{
		int speed = PlayerPrefs.GetInt(PREFS_BATTLE_SPEED, 1);
		return 1.0f / Mathf.Max(speed, 1);
	}

	/// <summary>
	/// Forgets what this device kept for the last account, for a new login.
	/// </summary>
	public static void ClearLocal()
	{
		battleSpeed = 1.0f;
		SaveBattleSpeed();
	}
}
