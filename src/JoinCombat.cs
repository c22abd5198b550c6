/*
 * Joins an existing combat by its string ID. A parsed reply replaces the player's force and its
 * events are replayed. The combat status is then looked up from the reply's combat and events for
 * statistics.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class JoinCombat : RPCRequest
{
	public Response response;
	public string combatID;
	
	public JoinCombat (string combatID)
	{
		this.combatID = combatID;
		uri = "/api/join-combat";
		param["id"] = combatID;
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		client.me.force = response.force;
		// Events are replayed before the statistics lookup, so the lookup works on events the
		// client has already processed.
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

        // collect statistics event
        JsonCombatStatus rcombat = StatisticsHelper.GetCombat(response.combat, response.events);
        string ctype = string.Empty;
        string cname = string.Empty;
        if (StatisticsHelper.GetCombatName(rcombat, out ctype, out cname))
        {
        }
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonCombatStatus combat;
		public JsonCombatLog[] logs;
		public JsonEvent[] events;
	}
	
}
