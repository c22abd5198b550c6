/*
 * Tracks one combat's status and its battle units, keyed by unit key and split into player and
 * enemy lists. Update replaces the status record and merges every unit in its forces. It updates
 * battle units that already exist and creates missing ones. The combat type is fixed at
 * construction.
 */
using System.Collections.Generic;

public class WCombatStatus
{
	public JsonCombatStatus jvalue_ = null;
	JsonCombatType type_ = null;
	string status_ = null;

	public Dictionary<string, BattleUnit> BattleUnits;
	List<BattleUnit> playerunits_;
	List<BattleUnit> enemyunits_;
	public JsonRewardType ladder_reward = null;

	public WCombatStatus(JsonCombatStatus _jc, JsonCombatType _combatType)
	{
		jvalue_ = _jc;
		type_ = _combatType;
		status_ = _jc.status;

		BattleUnits = new Dictionary<string, BattleUnit>();
		playerunits_ = new List<BattleUnit>();
		enemyunits_ = new List<BattleUnit>();
	}
	public List<BattleUnit> PlayerUnits
	{
		get{ return playerunits_; }
		// Replacing this list leaves BattleUnits unchanged.
		set{ playerunits_ = value; }
	}
	public List<BattleUnit> EnemyUnits
	{
		get { return enemyunits_; }
	}
	public string status
	{
		set
		{
			status_ = value;
			// Writes both the cached status and the record, so the status checks and jvalue_
			// agree.
			jvalue_.status = value;
		}
	}

    BattleUnit AddBattleUnit(JsonCombatForce _jforce, Unit _unit)
	{
		BattleUnit btu = new BattleUnit(_unit, _jforce.category);
		// Dictionary.Add throws on a duplicate key. A force whose category is neither player nor
		// enemy is added only to BattleUnits.
		BattleUnits.Add(_unit.jlink_.key_, btu);

			switch (_jforce.category)
			{
				case "player":
					playerunits_.Add(btu);
					break;
				case "enemy":
					enemyunits_.Add(btu);
					break;
			}

		return btu;
	}
    public BattleUnit GetBattleUnit(string _key)
	{
		BattleUnit bu;

		if(BattleUnits.TryGetValue(_key, out bu))
			return bu;

		return null;
	}
    public BattleUnit GetFirstUnit()
	{
		return GetBattleUnit(jvalue_.FirstUnit);
	}
	public void Update(JsonCombatStatus _jc)
	{
    	this.jvalue_ = _jc;
    	this.status_ = _jc.status;

        if (_jc.forces == null) return;

    	foreach (JsonCombatForce force in _jc.forces)
    	{
        	if (force.units == null) continue;

        	foreach (JsonCombatUnit ju in force.units)
        	{
            	BattleUnit bu = GetBattleUnit(ju.key);
            	if (bu != null)
            	{
					bu.UpdateCombatUnit(ju);
            	}
            	else
            	{
                	// A missing battle unit reuses the unit Mode.Player.Units returns for that
                	// key. Failing that, it gets a new Unit built from the unit type with the
                	// record's id and key.
                	Unit unit = Mode.Player.Units.GetByKey(ju.key);

					if (unit == null)
					{
						UnitType combatUnitType = UnitTypes.Instance.LDict.Get(ju.unit_type);
                    	LinkIS link = new LinkIS(ju.id, ju.key);
                    	unit = new Unit(link, combatUnitType);
					}

                	bu = AddBattleUnit(force, unit);
					bu.UpdateCombatUnit(ju);
            	}
        	}
    	}
	}
    public bool IsWinLose()
	{
		// Both "retreated" and "retreat" count as an ended combat.
		if ("win" == status_ || "lose" == status_ || "retreated" == status_ || "retreat" == status_)
			return true;
		
		return false;
	}
	public bool IsWin()
	{
		if("win" == status_)
			return true;
		
		return false;
	}
	/// <summary>
	/// True while the combat is in progress and also once it has ended (won, lost or retreated).
	/// </summary>
	public bool IsProgressOrEnded()
	{
		if(IsWinLose())
			return true;
		
		if("progress" == status_)
			return true;
		
		return false;
	}
	public JsonCombatType Type { get{return type_;} }
}
