/*
 * Cancels the item a building is producing and applies the parsed reply: new force, updated
 * building, any reward through the client and returned game items. Returned events are replayed
 * last. Nothing is applied if the reply did not parse.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class CancelBuildItem : RPCRequest
{
	public Response response;
	public int buildingID;

	public CancelBuildItem (int buildingID)
	{	
		this.buildingID = buildingID;
		uri = "/api/cancel-build-item";
		param["id"] = buildingID.ToString();
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		client.me.force = response.force;
		client.me.buildings.update(response.building.id, response.building);
		client.OnReward(response.reward);		
				
		Util.ApplyItemsToPlayer(response.items, client);
        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
		}
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonBuilding building;
		public JsonRewardType reward;
		public JsonGameItem[] items;
		public JsonEvent[] events;
	}
	
}
