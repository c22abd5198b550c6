/*
 * Collects one building's output, either with no targets, with target ids, or with a single
 * invasion id string, all sent to the same endpoint. HandleResponse applies force, building and
 * reward only when the response, client and player state all exist. It then plays events and
 * reports the collected coin, fuel and supply.
 */
using System.Collections;
using UT.JSON;

public class CollectBuilding : RPCRequest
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
	public int[] targets;
	
	public CollectBuilding (int buildingID)
	{
		this.buildingID = buildingID;
		
		uri = "/api/collect-building";
		param ["id"] = buildingID.ToString ();
	}
	
	public CollectBuilding (int buildingID, int[] targets)
	{
		this.buildingID = buildingID;
		this.targets = targets;
		
		uri = "/api/collect-building";
		param ["id"] = buildingID.ToString ();
		// Targets are joined with commas, e.g. {4, 9} becomes "4,9".
		string[] ts = new string[targets.Length];
		for (int i = 0; i < ts.Length; i++)
			ts [i] = targets [i].ToString ();
		param ["targets"] = string.Join (",", ts);
	}

	public CollectBuilding (int buildingID, string invasionID)
	{
		this.buildingID = buildingID;
		
		uri = "/api/collect-building";
		param ["id"] = buildingID.ToString ();
		// The invasion id fills the same targets field as the id list, so the server receives one
		// form or the other.
		param ["targets"] = invasionID;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response != null && client != null && client.me != null) {
			client.me.SetForce (response.force, StatisticsHelper.SourceType.Collect);
			client.me.buildings.update (response.building.id, response.building);
			client.OnReward (response.reward);
		}

		if (response != null && response.events != null) 
		{
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

		// Statistics are sent even for zero amounts, e.g. coin 50, fuel 0, supply 0 sends "50",
		// "0", "0".
		if(response != null && response.reward != null)
		{
			string resources = string.Empty;
			resources += (0 < response.reward.coin ? "Gold" : string.Empty);
			resources += (0 < response.reward.supply ? " Supply" : string.Empty);
			resources += (0 < response.reward.fuel ? " Fuel" : string.Empty);

            StatisticsHelper.FireEvent_Collect_Resource(response.reward.coin.ToString(), response.reward.fuel.ToString(), response.reward.supply.ToString());
		}
	}
}
