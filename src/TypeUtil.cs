/*
 * String tests that classify units, nations, items, combat modes and tactics by fixed id suffixes
 * and values.
 */
using UnityEngine;

public class TypeUtil
{
    public static bool isSovietUnionUnit(string unitid)
    {
        // Matches by suffix only, so any id ending in one of these five tags counts, and "-dora"
        // is both Soviet and boss.
        if (unitid.EndsWith("-t34") || unitid.EndsWith("-kv1") || unitid.EndsWith("-ka") || unitid.EndsWith("-is2") || unitid.EndsWith("-dora"))
        {
            return true;
        }
        return false;
    }

    public static bool isBossUnit(string unit_type)
    {
        return unit_type.EndsWith("-dora");
    }

    public static bool isGermany(string nationality)
    {
        // Any value other than exactly "us", including null or other strings, counts as Germany.
        return nationality != "us";
    }

    public static bool isUS(string nationality)
    {
        return !isGermany(nationality);
    }

    public static bool isSteelBox(JsonGameItemType itemType)
    {
        return itemType.id == "steel-box";
    }

    public static bool isTotalWarCombatGroup(string combatMode)
    {
        return "totalwar" == combatMode;
    }

    public static bool isSecretWeaponCombatGroup(string combatMode)
    {
        return "secretweapon" == combatMode;
    }

    public static bool isBombingItemTactic(JsonTacticType jtt)
    {
        return jtt.category == "bombing-item";
    }
}
