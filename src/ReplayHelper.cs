using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ladder and corps battles fought without the player: a recorded battle played again from its
/// seed, and whole battles run to their end at once with both sides on auto.
/// </summary>
public class ReplayHelper
{
	// A battle that has not ended after this many actions is left as it stands.
	const int MaxActions = 10000;

	/// <summary>
	/// Plays a recorded ladder battle again: the battlefield loads with the recorded forces and
	/// seed, and both sides fight on auto.
	/// </summary>
	public static void StartReplay(GetLadderHistory.LadderHistory history)
	{
		ContentsConfig.combatReplayMode = true;
		ContentsConfig.combatReplayPause = false;
		ContentsConfig.ladderCombatMode = true;
		ContentsConfig.corpsCombatMode = false;
		ContentsConfig.combatHiddenDeploy = false;
		ContentsConfig.secretWeaponMode = false;

		JsonCombatType jct = LadderHelper.CreateCombat(history.attacker.nickname, history.defender, history.version, history.max_turn);
		jct.id = JsonCombatType.ReplayPrefix + history.id;
		if (Mode.meta.combatTypes.ContainsKey(jct.id))
		{
			Mode.meta.combatTypes.Remove(jct.id);
		}
		Mode.meta.combatTypes.Add(jct.id, jct);

		UT.CombatIssue issue = new UT.CombatIssue();
		issue.ResetReplay(jct, history);

		CombatSimulator.Instance.enable_file_save = false;
		JsonCombatStatus status = CombatSimulator.Instance.LocalStart(jct, null, null, null, null, issue, 0, history.defender.aides, null, history.version);
		ContentsValue.combatReplayStatus = status;

		Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(issue));
	}

	public static void EndReplay()
	{
		ContentsConfig.combatReplayMode = false;
		ContentsConfig.combatReplayPause = false;
		ContentsValue.combatReplayStatus = null;
		CombatSimulator.Instance.enable_file_save = true;
	}

	public static JsonCombatStatus CloneCombatStatus(JsonCombatStatus combat)
	{
		return ProtoBuf.Serializer.DeepClone(combat);
	}

	/// <summary>
	/// Runs combat, the battle of the current combat type, to its end with both sides on auto,
	/// under the simulator rules of version. In a corps combat the enemy force's corps tactic goes
	/// off on its first turn at a place rolled from tacticRandomSeed, as it does on screen.
	/// </summary>
	public static JsonCombatStatus GetCombatResult(JsonCombatStatus combat, CorpsCombat corpsCombat, string version, int tacticRandomSeed)
	{
		string savedVersion = CombatSimulator.CURRENT_VERSION;
		JsonCombatStatus savedCombat = CombatSimulator.Instance.combat;
		CombatSimulator.CURRENT_VERSION = version;
		// The simulator reads the combat it adds reinforcements to from here.
		CombatSimulator.Instance.combat = combat;
		try
		{
			JsonCombatType combatType = Mode.CurrentCombat.Type;
			for (int actions = 0; combat.status == "progress" && actions < MaxActions; actions++)
			{
				BattleSimulator simulator = new BattleSimulator(combat, combatType);

				string first = JsonCombatStatus.GetFirstUnit(combat.battle_order);
				string tactic = null;
				if (corpsCombat != null && corpsCombat.enemyForce != null && first.StartsWith("e"))
				{
					tactic = corpsCombat.enemyForce.GetTactic();
				}

				if (!string.IsNullOrEmpty(tactic))
				{
					corpsCombat.enemyForce.ClearTactic();
					JsonPosition target = CorpsHelper.GetCorpsRandomPosition("enemy", tactic, tacticRandomSeed + combat.turn - 1);
					simulator.Run("tactic", tactic, target, "enemy", null);
					combat.defender_tactic_id = tactic;
					combat.defender_tactic_order = corpsCombat.enemyOriginalCorps.tactic_order;
				}
				else
				{
					simulator.Run("auto", null, null, string.Empty, null);
				}
				simulator.Save(combat);
			}
		}
		finally
		{
			CombatSimulator.CURRENT_VERSION = savedVersion;
			CombatSimulator.Instance.combat = savedCombat;
		}
		return combat;
	}

	/// <summary>
	/// Fights the whole corps combat of the issue, battle after battle, and returns the result of
	/// each battle in order. The corps combat is left at its end.
	/// </summary>
	public static JsonCombatStatus[] GetCorpsCombatResult(UT.CombatIssue issue)
	{
		CorpsCombat cc = issue.corpsCombat;
		JsonCombatType jct = issue.JCombatType;

		cc.Reset();
		cc.OrganizeMyCombatUnits();
		cc.OrganizeEnemyCombatUnits();
		cc.OrganizeTactics();

		while (true)
		{
			CorpsHelper.BuildEnemies(cc, jct);
			CorpsHelper.BuildObstacles(cc, jct);

			CombatSimulator.Instance.enable_file_save = false;
			JsonCombatStatus status = CombatSimulator.Instance.LocalStart(jct, null, null, null, null, issue, 0, cc.enemyForce.aides, null, cc.combatVersion);
			Mode.FixCombat(issue, Mode.STATE.COMBAT_NEW, status);
			Mode.CurrentCombat.Update(status);

			JsonCombatStatus result = GetCombatResult(status, cc, cc.combatVersion, issue.LadderRandomSeed);
			cc.AddCombatResult(result);

			if (!CorpsHelper.CanContinue(cc, result.status))
			{
				break;
			}
			cc.NextTurn(result.status);
			cc.OrganizeMyCombatUnits();
			cc.OrganizeEnemyCombatUnits();
			cc.OrganizeTactics();
		}
		return cc.GetCombatResults();
	}
}
