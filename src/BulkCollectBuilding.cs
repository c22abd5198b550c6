/*
 * Collects from several buildings in one server call and applies the result: the new force, each
 * returned building and each reward. Events run as a nested coroutine and finish before the coin,
 * supply and fuel totals across all rewards go to statistics.
 */
using System.Collections;
using UT.JSON;

public class BulkCollectBuilding : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonBuilding[] buildings;
		public JsonRewardType[] rewards;
		public JsonEvent[] events;
	}
	
	public Response response = null;

	public BulkCollectBuilding (int[] buildingIDs)
	{
		uri = "/api/bulk-collect-building";
		// Building ids are sent as one comma-joined list, e.g. {3, 7, 12} becomes "3,7,12"; an
		// empty array yields an empty string.
		string[] ts = new string[buildingIDs.Length];
		for (int i = 0; i < ts.Length; i++)
			ts [i] = buildingIDs [i].ToString ();
		param ["ids"] = string.Join (",", ts);
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{					
		if (response == null) yield break;
		client.me.SetForce (response.force, StatisticsHelper.SourceType.AllCollect);
		foreach (JsonBuilding building in response.buildings)
			client.me.buildings.update (building.id, building);
		foreach (JsonRewardType reward in response.rewards)
			client.OnReward (reward);
		
		if (response != null && response.events != null) 
		{
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

		if(response != null && response.rewards != null)
		{
			int totalcoin = 0;
			int totalsupply = 0;
			int totalfuel = 0;

			// Sums every reward, e.g. rewards of 10 and 5 coin give totalcoin 15; zero totals are
			// still reported as "0".
			foreach(JsonRewardType reward in response.rewards)
			{
				totalcoin += reward.coin;
				totalsupply += reward.supply;
				totalfuel += reward.fuel;
			}

			string resources = string.Empty;
			resources += (0 < totalcoin ? "Gold" : string.Empty);
			resources += (0 < totalsupply ? " Supply" : string.Empty);
			resources += (0 < totalfuel ? " Fuel" : string.Empty);

			// Arguments go in coin, fuel, supply order, which differs from the order the totals
			// are summed in.
			StatisticsHelper.FireEvent_Collect_Resource(totalcoin.ToString(), totalfuel.ToString(), totalsupply.ToString());
		}
	}
}
