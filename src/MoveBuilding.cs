/*
 * Moves a building to a grid position and facing. When client and player state exist, it stores
 * the returned force and moved building and passes on the reward, then plays events.
 */
using System;
using System.Collections;
using UT.JSON;

public class MoveBuilding : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonBuilding target;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public int buildingID;
	public int x;
	public int y;
	public string direction;

	public MoveBuilding (int buildingID, int x, int y, string direction)
	{
		this.buildingID = buildingID;
		this.x = x;
		this.y = y;
		this.direction = direction;
		
		uri = "/api/move-building";
		param ["id"] = buildingID.ToString ();
		param ["x"] = x.ToString ();
		param ["y"] = y.ToString ();
		// Only the first character of direction is sent, upper-cased, e.g. "north" becomes "N"; an
		// empty string throws on the index.
		param ["direction"] = direction [0].ToString ().ToUpper ();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		if (client != null && client.me != null) {
			client.me.force = response.force;
			client.me.buildings.update (response.target.id, response.target);
			client.OnReward (response.reward);
		}
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
}
