/*
 * Refills the energy of a neighbor identified by user id. Once the response has been parsed, it
 * stores the returned force and neighbor record and plays any events.
 */
using System.Collections;
using UT.JSON;

public class RefillNeighborEnergy : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonNeighbor neighbor;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public string userID;

	public RefillNeighborEnergy (string userID)
	{
		this.userID = userID;
		uri = "/api/refill-neighbor-energy";
		param ["id"] = userID;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		client.me.force = response.force;
		// The neighbor is stored under the id from the reply.
		client.me.neighbors.update(response.neighbor.id, response.neighbor);
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
}
