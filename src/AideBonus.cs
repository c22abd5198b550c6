/*
 * Sums the stat bonuses granted by an aide's medals into seven counters. Each medal is looked up
 * in Mode.meta.unitMedalTypes, and each of its abilities is routed to a counter by its category
 * string. The two static GetAideCategoryBonus overloads scan a set of aides and compare each
 * aide's type category from Mode.meta.aideTypes with a unit category. A fresh result is filled
 * from the first match only; with a null set or no match, every counter stays zero.
 */
using UnityEngine;

public class AideBonus
{
    public int attack;
    public int accuracy;
    public int armor;
    public int critical;
    public int evade;
    public int speed;
    public int counter;

    public void Clear()
    {
        this.attack = 0;
        this.accuracy = 0;
        this.armor = 0;
        this.critical = 0;
        this.evade = 0;
        this.speed = 0;
        this.counter = 0;
    }

    /// <summary>
    /// Clears first, so calling this twice on the same aide does not double the bonuses. Medal ids
    /// missing from the metadata are skipped, as is any ability whose category is none of the seven
    /// names. Bonuses of one category from several medals add up: attack 3 on one medal and attack
    /// 2 on another give attack 5.
    /// </summary>
    public void Reset(JsonAide npc)
    {
        this.Clear();

        if (npc.medals != null)
        {
            foreach (string medalId in npc.medals)
            {
                JsonUnitMedalType jumt;
                if (Mode.meta.unitMedalTypes.TryGetValue(medalId, out jumt))
                {
                    foreach (JsonAbility jaa in jumt.ability)
                    {
                        if (jaa.category == "attack")
                        {
                            this.attack += jaa.bonus;
                        }
                        else if (jaa.category == "speed")
                        {
                            this.speed += jaa.bonus;
                        }
                        else if (jaa.category == "evade")
                        {
                            this.evade += jaa.bonus;
                        }
                        else if (jaa.category == "accuracy")
                        {
                            this.accuracy += jaa.bonus;
                        }
                        else if (jaa.category == "armor")
                        {
                            this.armor += jaa.bonus;
                        }
                        else if (jaa.category == "critical")
                        {
                            this.critical += jaa.bonus;
                        }
                        else if (jaa.category == "counter")
                        {
                            this.counter += jaa.bonus;
                        }
                    }
                }
            }
        }
    }

    public static AideBonus GetAideCategoryBonus(JsonAide[] aides, string unitCategory)
    {
        AideBonus result = new AideBonus();

        if (aides != null)
        {
            foreach (JsonAide ja in aides)
            {
                JsonAideType jat;
                if (Mode.meta.aideTypes.TryGetValue(ja.id, out jat))
                {
                    if (jat.category == unitCategory)
                    {
                        result.Reset(ja);
                        // Stops at the first aide whose type matches, so a later aide of the same
                        // category adds nothing and the order of the array decides which aide
                        // counts.
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Same search as the array overload, over a SortedDictionary's values, which enumerate in key
    /// order, so the matching aide with the lowest key is used.
    /// </summary>
    public static AideBonus GetAideCategoryBonus(System.Collections.Generic.SortedDictionary<string , JsonAide>.ValueCollection aides, string unitCategory)
    {
        AideBonus result = new AideBonus();

        if (aides != null)
        {
            foreach (JsonAide ja in aides)
            {
                JsonAideType jat;
                if (Mode.meta.aideTypes.TryGetValue(ja.id, out jat))
                {
                    if (jat.category == unitCategory)
                    {
                        result.Reset(ja);
                        break;
                    }
                }
            }
        }

        return result;
    }
}
