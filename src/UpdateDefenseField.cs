/*
 * Saves a defense field layout, with unit positions, obstacle positions and config entries each
 * joined with commas. The reply replaces the force and stores the returned field and each returned
 * unit, then events run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

using Billing;
public class UpdateDefenseField : RPCRequest
{
    public Response response = null;

    public string[] unitPos;
    public string[] obstaclePos;
    public UpdateDefenseField(int fieldID, string[] playerUnitPos, string[] obstaclePos, string[] config, string message)
    {
        this.unitPos = playerUnitPos;
        this.obstaclePos = obstaclePos;
        uri = "/api/update-defense-field";
        //request param
        if(fieldID >= 0)
        {
            param["id"]             = fieldID.ToString();
        }
        
        // Joining ["1","2"] gives "1,2". The raw arrays are also kept on the request.
        param["units"]          = string.Join(",",playerUnitPos);
        param["obstacles"]      = string.Join(",",obstaclePos);
        param["config"]         = string.Join(",",config);
        param["message"]        = message;
        
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        client.me.defense_fields.update(response.defense_field.id, response.defense_field);
        // Each returned unit overwrites the local unit with the same id.
        foreach(JsonUnit unit in response.units) 
        {
            client.me.units.update(unit.id, unit);
        }
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        yield break;
    }

    public class Response
    {
        public JsonForce             force;
        public JsonDefenseField      defense_field;
        public JsonUnit[]            units;
        public JsonEvent[]           events;
    }
}
