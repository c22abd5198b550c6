using System.Collections.Generic;

/// <summary>
/// One member force of a corps as it fights in a corps combat: copies of its units and obstacles,
/// which carry their damage from one battle to the next, and the corps tactic it still holds.
/// </summary>
public class CorpsCombatForce
{
	public string id;
	public string user_id;
	public string nickname;
	public string nationality;
	public JsonCombatUnit[] units;
	public JsonCombatObstacle[] obstacles;
	public JsonAide[] aides;

	string mTactic;

	public CorpsCombatForce(JsonLadderForce force)
	{
		id = force.id;
		user_id = force.user_id;
		nickname = force.nickname;
		nationality = force.nationality;
		aides = force.aides;

		// Empty slots of the force are dropped, so every entry here is a unit or obstacle.
		var unitList = new List<JsonCombatUnit>();
		if (force.units != null)
		{
			foreach (var unit in force.units)
			{
				if (unit != null)
					unitList.Add(ProtoBuf.Serializer.DeepClone(unit));
			}
		}
		units = unitList.ToArray();

		var obstacleList = new List<JsonCombatObstacle>();
		if (force.obstacles != null)
		{
			foreach (var obstacle in force.obstacles)
			{
				if (obstacle != null)
					obstacleList.Add(ProtoBuf.Serializer.DeepClone(obstacle));
			}
		}
		obstacles = obstacleList.ToArray();
	}

	/// <summary>
	/// The tactic the force uses on its first turn of the coming battle, or null.
	/// </summary>
	public string GetTactic()
	{
		return mTactic;
	}

	public void SetTactic(string tactic)
	{
		mTactic = tactic;
	}

	public void ClearTactic()
	{
		mTactic = null;
	}
}
