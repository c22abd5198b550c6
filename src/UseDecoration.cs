/*
 * Uses a decoration by id, then applies the returned force and reward and plays any events.
 */
using System.Collections;
using UT.JSON;

public class UseDecoration : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	
	public UseDecoration (string decorationID)
	{		
		uri = "/api/use-decoration";
		param ["id"] = decorationID;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{					
		if (response == null) yield break;
		// Receives the old force first; only after that is the new force assigned to the player.
		Helper.Net.update_force (client.me.force, response.force);
        
		client.me.force = response.force;
		client.OnReward (response.reward);
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
}
