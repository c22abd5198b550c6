/*
 * Cancels a building's upgrade on the server, then stores the returned force and building, hands
 * the reward to the client and plays any events to completion.
 */
using System.Collections;
using UT.JSON;

public class CancelUpgradeBuilding : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonBuilding building;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public int buildingID;
	
	public CancelUpgradeBuilding (int buildingID)
	{
		this.buildingID = buildingID;
		
		uri = "/api/cancel-upgrade-building";
		param ["id"] = buildingID.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{					
		// With no parsed response nothing is applied and the coroutine ends at once.
		if (response == null) yield break;
		client.me.force = response.force;
		client.me.buildings.update (response.building.id, response.building);
		client.OnReward (response.reward);

		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
}
