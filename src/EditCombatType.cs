/*
 * Sends an edited combat type to the server as flat string fields. The NPC unit, enemy unit and
 * obstacle lists each become one ToString line per entry, joined with newlines. No reply data is
 * parsed or applied.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class EditCombatType : RPCRequest
{
    public Response response = null;

    public EditCombatType(JsonCombatType combatType)
    {
        uri = "/api/edit-combat-type";
        // Each list keeps the order of its source array. Two entries "a" and "b" give "a\nb", and
        // an empty array gives an empty string.
        List<string> npc_units = new List<string>();
        foreach (JsonCombatUnitType s in combatType.npc_units)
        {
            npc_units.Add(s.ToString());
        }
        List<string> enemy_units = new List<string>();
        foreach (JsonCombatUnitType s in combatType.enemy_units)
        {
            enemy_units.Add(s.ToString());
        }
        List<string> obstacles = new List<string>();
        foreach (JsonCombatObstacleInstance s in combatType.obstacles)
        {
            obstacles.Add(s.ToString());
        }
        param["combat"] = combatType.id;
        param["difficulty"] = combatType.difficulty;
        param["terrain"] = combatType.terrain;
        // Turn and unit limits are sent as decimal strings.
        param["max_turn"] = combatType.max_turn.ToString();
        param["max_unit"] = combatType.max_unit.ToString();
        param["npc_units"] = string.Join("\n", npc_units.ToArray());
        param["enemy_units"] = string.Join("\n", enemy_units.ToArray());
        param["obstacles"] = string.Join("\n", obstacles.ToArray());
    }

    public override void Parse(Hashtable h)
    {
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }

    public class Response
    {
    }
}
