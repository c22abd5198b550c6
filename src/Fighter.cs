using UnityEngine;

/// <summary>
/// One side of an exchange on screen: the field unit that shows it and its state after the
/// action, as the battle history gives it (a unit or an obstacle).
/// </summary>
public class Fighter
{
	FieldUnit mFieldUnit;
	JsonCombatUnit mHistoryUnit;
	JsonCombatObstacle mHistoryObstacle;

	public Fighter(JsonCombatUnit hunit)
	{
		mHistoryUnit = hunit;
		mFieldUnit = WarcloudApp.BF.CoreScript.GetFieldUnit(hunit.key);
	}

	public Fighter(JsonCombatObstacle hobstacle)
	{
		mHistoryObstacle = hobstacle;
		mFieldUnit = WarcloudApp.BF.CoreScript.GetJsonField(hobstacle.x, hobstacle.y);
	}

	public FieldUnit FUnit
	{
		get { return mFieldUnit; }
	}

	public JsonCombatUnit HUnit
	{
		get { return mHistoryUnit; }
	}

	public JsonCombatObstacle HObstacle
	{
		get { return mHistoryObstacle; }
	}

	public bool isUnit
	{
		get { return mHistoryUnit != null; }
	}

	public bool isObstacle
	{
		get { return mHistoryObstacle != null; }
	}

	/// <summary>
	/// Hp after the action.
	/// </summary>
	public int hp
	{
		get { return isUnit ? mHistoryUnit.hp : mHistoryObstacle.hp; }
	}

	/// <summary>
	/// Hp shown before this exchange.
	/// </summary>
	public int combat_hp
	{
		get { return mFieldUnit != null ? mFieldUnit.hp_prev : hp; }
	}

	/// <summary>
	/// Hp lost in the action; a heal is negative.
	/// </summary>
	public int damage_taken
	{
		get { return isUnit ? mHistoryUnit._damage_taken : mHistoryObstacle._damage_taken; }
	}

	/// <summary>
	/// Damage actually dealt, 0 for a miss or a heal.
	/// </summary>
	public int Damage
	{
		get { return Mathf.Max(0, damage_taken); }
	}

	/// <summary>
	/// "hit", "critical", "miss" or "healed".
	/// </summary>
	public string hit
	{
		get { return isUnit ? mHistoryUnit._hit : mHistoryObstacle._hit; }
	}

	/// <summary>
	/// The unit's category for the effect placement; obstacles count as infantry.
	/// </summary>
	public string unit_category
	{
		get
		{
			if (mFieldUnit != null && mFieldUnit.bunit != null)
				return mFieldUnit.bunit.Type.category_;
			return "infantry";
		}
	}

	/// <summary>
	/// The field unit takes its hp from the history and its gauge shows it.
	/// </summary>
	public void UpdateHpText()
	{
		if (mFieldUnit == null)
			return;

		if (isUnit)
		{
			mFieldUnit.UpdateHistory(mHistoryUnit);
			mFieldUnit.SetHP(mHistoryUnit.hp, mHistoryUnit.hp_max, true);
		}
		else
		{
			mFieldUnit.UpdateHistory(mHistoryObstacle);
			mFieldUnit.SetHP(mHistoryObstacle.hp, mHistoryObstacle.hp_max, false);
		}
	}

	public void UpdateFuryText()
	{
		if (mFieldUnit == null || !isUnit || !mHistoryUnit.has_fury)
			return;

		mFieldUnit.SetFury(mHistoryUnit.fury, GameConfig.FURY_MAX);
	}
}
