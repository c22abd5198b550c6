/*
 * Completes a building upgrade, instantly if requested. Each of force, building and reward is
 * applied only when the reply holds it, and events play afterwards. Instant upgrades then send an
 * analytics event inside a try block whose exceptions are ignored.
 */
using System.Collections;
using UT.JSON;
using System.Collections.Generic;
using System;

public class FinishUpgradeBuilding : RPCRequest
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
	public bool instant;
	public int prevCash;

	public FinishUpgradeBuilding (int buildingID, bool instant)
	{
		this.buildingID = buildingID;
		this.instant = instant;
		
		uri = "/api/finish-upgrade-building";
		param ["id"] = buildingID.ToString ();
		param ["instant"] = instant.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response != null && response.force != null) {
			client.me.SetForce (response.force, StatisticsHelper.SourceType.UpgradeBuilding);
		}

		if (response != null && response.building != null){			
			client.me.buildings.update (response.building.id, response.building);
		}
		
		if (response != null && response.reward != null){			
			client.OnReward (response.reward);
		}
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

		// A reply lacking building or force passes the checks above, and its null access here
		// lands in the empty catch instead of ending the coroutine with an error.
		try
		{
			if(instant)
			{
				Dictionary<string, string> mapdata = new Dictionary<string, string>();
				mapdata["BuildingType"] = response.building.building_type;
				// Cash spent is prevCash minus the remaining cash, e.g. 50 before and 30 after
				// gives "20".
				mapdata["cash"] = (this.prevCash - response.force.cash).ToString();
				mapdata["right_before_charged"] = ContentsConfig.purchase_this_time.ToString();
				BaseExternalAPICaller.CallFlurryEvent("InstantUpgrade", mapdata);
			}
		} catch (Exception ex)
		{

		}
	}
}
