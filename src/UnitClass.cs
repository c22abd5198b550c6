/*
 * Defines id-and-key link pairs, with a string id in LinkSS and an int id in LinkIS, and Unit,
 * which carries a unit's record, type and combat values. One Unit constructor takes a link and a
 * type. The other builds a combat unit from a unit type, taking its combat values from the issue's
 * enemy data when present and otherwise from the type at normal difficulty.
 */
using UnityEngine;


public class LinkSS
{
    public string id_;
    public string key_;

    public LinkSS(string id, string key)
    {
        id_ = id;
        key_ = key;
    }

    public LinkSS()
    {
    }
}

public class LinkIS
{
    public int id_;
    public string key_;

    public LinkIS(int id, string key)
    {
        id_ = id;
        key_ = key;
    }

    public LinkIS()
    {
    }    
}

public class Unit
{
    public LinkIS jlink_;
    public JsonUnit jvalue_;
    public JsonCombatUnit jcvalue_;
    public UnitType Type;
    public int HealthCooltime;
    public float lastUpdateTime;
    
    
    public Building Bldg;
    
    public bool Selected;
    
    public Unit(LinkIS _l, UnitType _t)
	{
        jlink_ = _l;
        jvalue_ = null;
		Type = _t;
        Selected = false;
	}
    
    public Unit(JsonCombatUnitType _ju, UT.CombatIssue _issue, int i)
    {
        jlink_ = new LinkIS(0, string.Empty);
        jvalue_ = null;
        Type = UnitTypes.Instance.LDict.Get(_ju.unit_type);

        string unitType = Type.jvalue_.category;        

        CombatDifficulty combatDifficulty = GameConfig.Difficulties["normal"];
        // Sources are tried in order: defense enemy units, then invasion enemy units, then ladder
        // or replay enemies. Each one needs index i inside its array; otherwise the next case is
        // tried.
        if (_issue != null && _issue.JDefenseEnemyUnits != null && i < _issue.JDefenseEnemyUnits.Length)
        {
            JsonCombatUnit unit = _issue.JDefenseEnemyUnits[i];
            jcvalue_ = JsonCombatUnit.Create(unit, "e", i, unit.x, unit.y);
            AideBonus aideBonus = Mode.GetAideCategoryBonus(unitType, Mode.me);
            CombatSimulator.ApplyAideBonus(aideBonus, jcvalue_);
        }
        else if (_issue != null && _issue.JInvasion != null && _issue.JInvasion.enemy_units != null && i < _issue.JInvasion.enemy_units.Length)
        {
            JsonCombatUnit unit = _issue.JInvasion.enemy_units[i];
            jcvalue_ = JsonCombatUnit.Create(unit, "e", i, unit.x, unit.y);
            CombatSimulator.ApplyEnemyAideBonus(_issue.JInvasion.enemy_aides, jcvalue_);
        }
        else if (_issue != null && _issue.JCombatType != null && (_issue.JCombatType.isLadder || _issue.JCombatType.isReplay))
        {
            if (_issue.JLadderEnemy != null && i < _issue.JLadderEnemy.units.Length)
            {
                JsonCombatUnit unit = _issue.JLadderEnemy.units[i];
                // Unlike the branches above, ladder units are created with an empty prefix and
                // index 0 rather than "e" and i.
                jcvalue_ = JsonCombatUnit.Create(unit, string.Empty, 0, unit.x, unit.y);
                CombatSimulator.ApplyEnemyAideBonus(_issue.JLadderEnemy.aides, jcvalue_);
            }
            else
            {
                jcvalue_ = JsonCombatUnit.Create(_ju, string.Empty, 0, combatDifficulty);
            }
        }
        else
        {
            jcvalue_ = JsonCombatUnit.Create(_ju, string.Empty, 0, combatDifficulty);
        }

        if (DebugConfig.isBattleEditor == true)
        {
            jcvalue_.nickname = _ju.nickname;
        }
        else
        {
            // Outside the battle editor, an empty nickname falls back to the type's Nickname
            // property; a set nickname is passed through local_nickname.
            if (string.IsNullOrEmpty(_ju.nickname))
            {
                jcvalue_.nickname = _ju.Nickname;
            }
            else
            {
                jcvalue_.nickname = JsonCombatUnitType.local_nickname(_ju.nickname);
            }        
        }

        // Units built for combat start selected; Update clears the flag.
        Selected = true;
    }
	
	public void Update(JsonUnit _ju)
	{
        jvalue_ = _ju;
        HealthCooltime = _ju.hp_cooltime;
		if (_ju.hp_next != null) {
			// Back-dates lastUpdateTime by the time already elapsed in the cooldown. With
			// hp_cooltime 60 and hp_next 20 it becomes 40 before now; without hp_next it is 0.
			this.lastUpdateTime = Time.realtimeSinceStartup - (_ju.hp_cooltime-(int)_ju.hp_next);	
		} else {
			this.lastUpdateTime = 0;	
		}
		
        Selected = false;
	}
}
