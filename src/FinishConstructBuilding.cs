/*
 * Completes construction of a building, at once when instant is set, and applies the returned
 * force, building and reward before playing events. For instant completions it then sends an
 * analytics event with the building type, the cash spent and a purchase flag. Any exception raised
 * while building that event is swallowed.
 */
using System;
using System.Collections;
using UT.JSON;
using System.Collections.Generic;
using UnityEngine;

public class FinishConstructBuilding : RPCRequest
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

	public FinishConstructBuilding (int buildingID, bool instant)
	{
		this.buildingID = buildingID;
		this.instant = instant;
		
		uri = "/api/finish-construct-building";
		param ["id"] = buildingID.ToString ();
		// Sent as "True" or "False".
		param ["instant"] = instant.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
        if (response == null) yield break;
        int reqCash = client.me.force.cash - response.force.cash;
        
        
        client.me.SetForce (response.force, StatisticsHelper.SourceType.BuildCompletion);
		client.me.buildings.update (response.building.id, response.building);
		client.OnReward (response.reward);
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
		
		if(instant)
        {
            try
            {
                Dictionary<string, string> mapdata = new Dictionary<string, string>();
                mapdata["BuildingType"] = response.building.building_type;
                // Cash spent is prevCash minus the new cash, e.g. prevCash 120 with 100 left gives
                // "20"; prevCash is read from this public field, not from the client.
                mapdata["cash"] = (this.prevCash - response.force.cash).ToString();
                mapdata["right_before_charged"] = ContentsConfig.purchase_this_time.ToString();
                BaseExternalAPICaller.CallFlurryEvent("InstantConstruction", mapdata);
            } catch (Exception ex)
            {

            }
		}
	}
	
}
