/// <summary>
/// Counts over the player's base that its buildings' work depends on.
/// </summary>
public static class BasecampStatistics
{
	/// <summary>
	/// Infantry units at home that are hurt but alive, for the hospital.
	/// </summary>
	public static int numInjuredUnits
	{
		get { return CountHurtUnits(true); }
	}

	/// <summary>
	/// Other units at home that are damaged but not destroyed, for the repair shop.
	/// </summary>
	public static int numDamagedUnits
	{
		get { return CountHurtUnits(false); }
	}

	/// <summary>
	/// Raids on the base that the defense won, whose marks the tower clears.
	/// </summary>
	public static int numInvasionsWin
	{
		get {
			int count = 0;
			foreach (JsonInvasion ji in Mode.abs_me.invasions.Values)
			{
				if (ji.isDefense && ji.status == "win")
					count++;
			}
			return count;
		}
	}

	static int CountHurtUnits(bool infantry)
	{
		int count = 0;
		foreach (JsonUnit ju in Mode.abs_me.units.Values)
		{
			JsonUnitType jut;
			if (string.IsNullOrEmpty(ju.combat) && ju.hp > 0 && ju.hp < ju.hp_max
				&& Mode.meta.unitTypes.TryGetValue(ju.unit_type, out jut)
				&& (jut.category == "infantry") == infantry)
			{
				count++;
			}
		}
		return count;
	}
}
