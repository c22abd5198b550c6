using System.Collections.Generic;

/// <summary>
/// A corps combat: the member forces of two corps fight one battle after another. The loser of a
/// battle sends its next force, the winner fights on with what is left of its force, and the
/// combat ends when a side has no force left (CorpsHelper.CanContinue).
/// </summary>
public class CorpsCombat
{
	public JsonCorpsForce myOriginalCorps;
	public JsonCorpsForce enemyOriginalCorps;
	public string combatVersion;

	// The member forces in the order they fight.
	public JsonLadderForce[] myCorps;
	public JsonLadderForce[] enemyCorps;

	// The forces in the current battle.
	public CorpsCombatForce myForce;
	public CorpsCombatForce enemyForce;

	// The local player's own force as the combat has left it.
	public CorpsCombatForce abs_me_force_combat_result;

	int mMyIndex;
	int mEnemyIndex;
	int mMyForceIndex = -1;
	int mEnemyForceIndex = -1;
	bool mMyTacticGiven;
	bool mEnemyTacticGiven;
	List<JsonCombatStatus> mResults = new List<JsonCombatStatus>();

	/// <summary>
	/// Back to the first battle: each side's first force, no results, tactics not yet given.
	/// </summary>
	public void Reset()
	{
		mMyIndex = 0;
		mEnemyIndex = 0;
		mMyForceIndex = -1;
		mEnemyForceIndex = -1;
		mMyTacticGiven = false;
		mEnemyTacticGiven = false;
		mResults.Clear();
		myForce = null;
		enemyForce = null;

		abs_me_force_combat_result = null;
		if (myCorps != null && Mode.abs_me != null && Mode.abs_me.account != null)
		{
			foreach (var force in myCorps)
			{
				if (force != null && force.user_id == Mode.abs_me.account.id)
				{
					abs_me_force_combat_result = new CorpsCombatForce(force);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The number, from 1, of the force that fights now on my side or the enemy's.
	/// </summary>
	public int GetCurrentTurn(bool isMyCorps)
	{
		return (isMyCorps ? mMyIndex : mEnemyIndex) + 1;
	}

	public bool IsMyLastTurn()
	{
		return mMyIndex >= myCorps.Length - 1;
	}

	public bool IsEnemyLastTurn()
	{
		return mEnemyIndex >= enemyCorps.Length - 1;
	}

	/// <summary>
	/// Sets up my force for the coming battle. A force that won the last battle keeps its units as
	/// they are; a new force comes in fresh. The local player's force is the result record itself,
	/// so its damage stays recorded there.
	/// </summary>
	public void OrganizeMyCombatUnits()
	{
		if (myForce != null && mMyForceIndex == mMyIndex)
			return;

		JsonLadderForce force = myCorps[mMyIndex];
		if (abs_me_force_combat_result != null && force.user_id == abs_me_force_combat_result.user_id)
			myForce = abs_me_force_combat_result;
		else
			myForce = new CorpsCombatForce(force);
		mMyForceIndex = mMyIndex;
	}

	/// <summary>
	/// Sets up the enemy force for the coming battle. Its obstacles were placed on its own side,
	/// so they are mirrored to the enemy half (x 2 becomes 7) and keyed "e".
	/// </summary>
	public void OrganizeEnemyCombatUnits()
	{
		if (enemyForce != null && mEnemyForceIndex == mEnemyIndex)
			return;

		enemyForce = new CorpsCombatForce(enemyCorps[mEnemyIndex]);
		foreach (var obstacle in enemyForce.obstacles)
		{
			if (obstacle.x < 5)
				obstacle.x = 9 - obstacle.x;
			obstacle.key = "e" + obstacle.id;
		}
		mEnemyForceIndex = mEnemyIndex;
	}

	/// <summary>
	/// A corps tactic goes to the force whose place in the order is the corps' tactic_order, once
	/// per combat.
	/// </summary>
	public void OrganizeTactics()
	{
		if (!mMyTacticGiven && myOriginalCorps != null && !string.IsNullOrEmpty(myOriginalCorps.tactic_id)
			&& myOriginalCorps.tactic_order == mMyIndex)
		{
			myForce.SetTactic(myOriginalCorps.tactic_id);
			mMyTacticGiven = true;
		}
		if (!mEnemyTacticGiven && enemyOriginalCorps != null && !string.IsNullOrEmpty(enemyOriginalCorps.tactic_id)
			&& enemyOriginalCorps.tactic_order == mEnemyIndex)
		{
			enemyForce.SetTactic(enemyOriginalCorps.tactic_id);
			mEnemyTacticGiven = true;
		}
	}

	public string[] GetMyCorpsForceList()
	{
		return GetForceIDs(myCorps);
	}

	public string[] GetEnemyCorpsForceList()
	{
		return GetForceIDs(enemyCorps);
	}

	static string[] GetForceIDs(JsonLadderForce[] forces)
	{
		var ids = new List<string>();
		if (forces != null)
		{
			foreach (var force in forces)
			{
				if (force != null)
					ids.Add(force.id);
			}
		}
		return ids.ToArray();
	}

	public JsonCombatStatus[] GetCombatResults()
	{
		return mResults.ToArray();
	}

	/// <summary>
	/// Records a finished battle and carries its damage, experience and levels over to the two
	/// forces, matching units by their original id and obstacles by place and type.
	/// </summary>
	public void AddCombatResult(JsonCombatStatus result)
	{
		mResults.Add(result);
		if (result.forces == null)
			return;

		foreach (var combatForce in result.forces)
		{
			if (combatForce.units == null)
				continue;
			CorpsCombatForce force = combatForce.category == "player" ? myForce : enemyForce;
			foreach (var resultUnit in combatForce.units)
			{
				if (resultUnit.IsNpcUnit)
					continue;
				foreach (var unit in force.units)
				{
					if (unit.original == resultUnit.original)
					{
						unit.hp = resultUnit.hp;
						unit.exp = resultUnit.exp;
						unit.exp_max = resultUnit.exp_max;
						unit.level = resultUnit.level;
						unit.fury = resultUnit.fury;
						break;
					}
				}
			}
		}

		if (result.obstacles != null)
		{
			foreach (var resultObstacle in result.obstacles)
			{
				UpdateObstacle(myForce, resultObstacle);
				UpdateObstacle(enemyForce, resultObstacle);
			}
		}
	}

	static void UpdateObstacle(CorpsCombatForce force, JsonCombatObstacle resultObstacle)
	{
		foreach (var obstacle in force.obstacles)
		{
			if (obstacle.x == resultObstacle.x && obstacle.y == resultObstacle.y
				&& obstacle.obstacle_type == resultObstacle.obstacle_type)
			{
				obstacle.hp = resultObstacle.hp;
			}
		}
	}

	/// <summary>
	/// Moves on after a battle with the given status: a win brings the enemy's next force, a loss
	/// my next force, and anything else the next force of both; a side on its last force keeps it.
	/// </summary>
	public void NextTurn(string status)
	{
		if (status != "lose" && !IsEnemyLastTurn())
			mEnemyIndex++;
		if (status != "win" && !IsMyLastTurn())
			mMyIndex++;
	}
}
