/*
 * Loads another player's base by user id, sending a via value with it. It first replaces the
 * player's own force from my_force. It then copies the other player's force, buildings, units,
 * invasions, defense fields and aides into a new Me, stores that as client.neighbor, and finally
 * runs events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class LoadEnemy : RPCRequest
{
    public Response response = null;
    public LoadEnemy(string user_id, string via)
    {
        uri = "/api/load-enemy";
        param["id"]  = user_id;
        param["via"] = via;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        client.me.force = response.my_force;
        // Each call builds a new Me, so the previous neighbor is replaced, not merged.
        Me enemy = new Me();
        enemy.force = response.force;
        
        // Each collection is cleared before filling, so it holds only the records from this reply.
        enemy.buildings.Clear();
        // Buildings and units are read as given. Invasions, defense fields and aides below are
        // each skipped when absent.
        foreach (JsonBuilding building in response.buildings)
        {
            enemy.buildings.update(building.id, building);
        }
        if (DebugHelper.enableLog)
            UnityEngine.Debug.Log("#buildings: " + enemy.buildings.Count);

        enemy.units.Clear();
        foreach (JsonUnit unit in response.units)
        {
            enemy.units.update(unit.id, unit);
        }
        if (DebugHelper.enableLog)
            UnityEngine.Debug.Log("#units: " + enemy.units.Count);

        enemy.invasions.Clear();
        if (response.invasions != null)
        {
            foreach (JsonInvasion invasion in response.invasions)
                enemy.invasions.update(invasion.id, invasion);
            if (DebugHelper.enableLog)
                UnityEngine.Debug.Log("#invasions: " + enemy.invasions.Count);
        }

        enemy.defense_fields.Clear();
        if (response.defense_fields != null)
        {
            foreach (JsonDefenseField defense_field in response.defense_fields)
                enemy.defense_fields.update(defense_field.id, defense_field);
            if (DebugHelper.enableLog)
                UnityEngine.Debug.Log("#defense_fields: " + enemy.defense_fields.Count);
        }

        enemy.aides.Clear();
        if (response.aides != null)
        {
            foreach (JsonAide a in response.aides)
                enemy.aides.update(a.id, a);
            if (DebugHelper.enableLog)
                UnityEngine.Debug.Log("#aides: " + enemy.aides.Count);
        }

        // The neighbor is assigned before events run, so event handling sees the new neighbor.
        client.neighbor = enemy;
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
	}

    public class Response
    {
        public JsonForce               my_force;
        public JsonForce               force;
        public JsonBuilding[]          buildings;
        public JsonUnit[]              units;
        public JsonInvasion[]          invasions;
        public JsonDefenseField[]      defense_fields;
        public JsonAide[]              aides;
        public JsonEvent[]             events;
    }
}
