using UnityEngine;

/// <summary>
/// Player-against-player entry points: looking at another player's base, attacking it (found,
/// for revenge, or a friend), and defending against an invasion.
/// </summary>
public class PVPHelper
{
	/// <summary>
	/// Asks whether to take revenge on the player who attacked; on yes that player's base is
	/// loaded for an invasion.
	/// </summary>
	public static void AskRevenge(string enemyID, string nickname)
	{
		string text = string.Format(LangConf.GetText("text_revenge_ask"), nickname);
		Helper.View.Modal.ShowSimpleAsk(text, string.Empty, string.Empty, delegate
		{
			LoadEnemyBasecamp(enemyID, nickname, "revenge", true);
		}, null);
	}

	/// <summary>
	/// Loads a found enemy's base for an invasion.
	/// </summary>
	public static void ExecuteStartAttack(string enemyID, string nickname, bool isRevenge)
	{
		LoadEnemyBasecamp(enemyID, nickname, isRevenge ? "revenge" : "find", isRevenge);
	}

	/// <summary>
	/// Loads another player's base only to look at it.
	/// </summary>
	public static void VisitBasecamp(string userID, string nickname, bool isMyCorpsMember)
	{
		string text = string.Format(LangConf.GetText("txt_loading_friend_visit"), nickname);
		Util.ShowLoadingWait(true);
		WarcloudApp.Main.Script.ShowLoadingSceneToBasecamp(text);
		Util.RPC_Send(new LoadEnemy(userID, isMyCorpsMember ? "corps" : "scout"), new RPCHandlers(
			delegate (object req, RPCClient client)
			{
				Mode.SetBasecampVisit();
				WarcloudApp.Main.Script.ReloadBasecamp();
				Util.ShowLoadingWait(false);
			},
			delegate (object req, RPCClient client)
			{
				Util.ShowLoadingWait(false);
				WarcloudApp.Main.Script.FadeOutLoadingPanel();
			}));
	}

	/// <summary>
	/// Attacks the friend whose base is being visited.
	/// </summary>
	public static void StartFriendPVP()
	{
		ContentsConfig.onFriendPVP = true;
		StartInvasion(Mode.me.force);
	}

	/// <summary>
	/// Starts the battle against the enemy base that is loaded.
	/// </summary>
	public static void StartInvasion(JsonForce enemy)
	{
		UT.CombatIssue issue = new UT.CombatIssue();
		issue.ResetAttackInvasion(enemy, false);
		Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(issue));
	}

	/// <summary>
	/// Tells the player when the invaded base has no defending unit.
	/// </summary>
	public static void ShowNoDefenseEnemy(JsonCombatType combatType)
	{
		if (combatType.enemy_units == null || combatType.enemy_units.Length == 0)
		{
			UI.TooltipHelper.CenterHelp.ShowText(LangConf.GetText("text_pvp_no_defense_enemy"), 2.5f);
		}
	}

	/// <summary>
	/// Starts defending the base against an invasion.
	/// </summary>
	public static void StartDefense(JsonInvasion invasion)
	{
		UT.CombatIssue issue = new UT.CombatIssue();
		issue.ResetInvasion(invasion, false);
		Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(issue));
	}

	/// <summary>
	/// Goes back into a defense battle that is still going on.
	/// </summary>
	public static void ContinueDefense(UT.CombatIssue issue)
	{
		Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(issue));
	}

	static void LoadEnemyBasecamp(string enemyID, string nickname, string via, bool isRevenge)
	{
		string text = string.Format(LangConf.GetText("txt_loading_friend_visit"), nickname);
		Util.ShowLoadingWait(true);
		WarcloudApp.Main.Script.ShowLoadingSceneToBasecamp(text);
		Util.RPC_Send(new LoadEnemy(enemyID, via), new RPCHandlers(
			delegate (object req, RPCClient client)
			{
				LoadEnemy r = (LoadEnemy)req;
				Mode.SetInvasionBasecamp(isRevenge);
				WarcloudApp.Main.Script.ReloadBasecamp();
				Helper.Net.update_pvp_invasion(r.response.force);
				Util.ShowLoadingWait(false);
			},
			delegate (object req, RPCClient client)
			{
				Util.ShowLoadingWait(false);
				WarcloudApp.Main.Script.FadeOutLoadingPanel();
			}));
	}
}
