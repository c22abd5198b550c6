/*
 * Retreats from a combat. The parameterless constructor targets the ladder-combat endpoint with no
 * parameters; the other sends the combat ID and a snapshot string. A parsed reply replaces the
 * force, writes back returned units and replays events. The combat status is then looked up for
 * statistics inside a try block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
using UnityEngine;

public class RetreatCombat : RPCRequest
{
	public Response response;
	public string combatID;
    /// <summary>
    /// Passed to the server as given; this class neither builds nor reads it.
    /// </summary>
    public string snapshot;

    // 래더전투 퇴각
    public RetreatCombat()
    {
        uri = "/api/retreat-ladder-combat";
    }

    // 전투 퇴각
    public RetreatCombat(string combatID, string snapshot)
    {
        this.combatID = combatID;
        this.snapshot = snapshot;
        uri = "/api/retreat-combat";
        param["id"] = combatID;
        param["snapshot"] = snapshot;
    }
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
        if (response != null)
        {
            client.me.force = response.force;
            if (response.units != null)
            {
                foreach (JsonUnit u in response.units)
                {
                    client.me.units.update(u.id, u);
                }
            }
            if (response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(response.events));
            }
        }
        // collect statistics event
        try
        {
            if (response.combat != null)
            {
                JsonCombatStatus rcombat = StatisticsHelper.GetCombat(response.combat, response.events);
                string ctype = string.Empty;
                string cname = string.Empty;
                if (StatisticsHelper.GetCombatName(rcombat, out ctype, out cname))
                {
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonCombatStatus combat;
		public JsonUnit[] units;
		public JsonEvent[] events;
	}
}
