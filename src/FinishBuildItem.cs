/*
 * Completes the item a building is producing, optionally instantly; one constructor also sends a
 * placement position and a facing. Validate refuses when the cached building has no current item.
 * The handler stores the new force tagged as recruit spending, updates the building, grants
 * rewards and items, and replays events. It then scans those same events for unit updates and
 * reports each acquired unit to statistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class FinishBuildItem : RPCRequest
{
	public Response response;
	public int buildingID;	
	public bool instant;
    public int prevCash;

	public FinishBuildItem (int buildingID, bool instant)
	{	
		this.buildingID = buildingID;		
		this.instant = instant;		
		uri = "/api/finish-build-item";
		param["id"] = buildingID.ToString();
		param["instant"] = instant.ToString();
	}
	
	public FinishBuildItem (int buildingID, bool instant, int x, int y, string direction)
	{	
		this.buildingID = buildingID;		
		this.instant = instant;		
		uri = "/api/finish-build-item";
		param["id"] = buildingID.ToString();
		param["instant"] = instant.ToString();
		param["x"] = x.ToString();
		param["y"] = y.ToString();
		// Only the first character of direction is sent, upper-cased, e.g. "north" becomes "N", so
		// direction must be non-empty.
		param["direction"] = direction[0].ToString().ToUpper();
	}
	
	public override bool Validate (RPCClient client)
	{
		bool ret = base.Validate (client);
		if (!ret)
			return false;
		
		// The indexer is used directly, so buildingID is expected to be present in the player's
		// buildings.
		JsonBuilding b = client.me.buildings[buildingID];		
		if (b.current_item == null) {
			SetError("building is idle");
			return false;
		}
		
		return true;
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
        if (response == null) yield break;
        var reqCash = client.me.force.cash - response.force.cash;

		client.me.SetForce(response.force, StatisticsHelper.SourceType.Recruit);
		client.me.buildings.update (response.building.id, response.building);
		client.OnReward (response.reward);
		
		Util.ApplyItemsToPlayer (response.items, client);		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

        if (response.events == null)
            yield break;

        // The scan runs only after OnEvents has finished. Each "update" event whose data has kind
        // "Unit" is parsed so its unit type can be reported as acquired through recruiting.
        foreach (JsonEvent e in response.events)
        {
            Hashtable h = e.data as Hashtable;
            if (h == null)
                continue;

            object eventObject = null;
            if (e.type == "update")
            {
                string kind = h["kind"] as string;	// 이벤트 종류
                if (string.IsNullOrEmpty(kind))
                    continue;

                // 유닛생산 완료
                if (kind == "Unit")
                {
                    JsonUnit ju;
                    UT.JSON.Loader.Parse(h, out ju);
                    StatisticsHelper.FireEvent_Unit_Acquire(ju.unit_type, "Recruit");
                }
            }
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
