/*
 * Dismisses one unit by ID. A parsed reply stores the new force, removes the unit from the
 * player's units and grants any reward through the client before replaying events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class DismissUnit : RPCRequest
{
	public Response response;
	public int unitID;

	public DismissUnit (int unitID)
	{
		this.unitID = unitID;
		uri = "/api/dismiss-unit";
		param ["id"] = unitID.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		string unit_type = string.Empty;
		if (client.me.units.ContainsKey(unitID)) {
			unit_type = client.me.units [unitID].unit_type;
		}
			
		if (response == null) yield break;
		client.me.force = response.force;
		// Removal is keyed by the ID the request was built with, not by anything in the reply.
		client.me.units.remove (unitID);
		client.OnReward (response.reward);
		
        if (response != null && response.events != null) {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
}
