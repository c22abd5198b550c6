/*
 * Starts producing an item in a building, sending the item as kind and ID joined by a comma, plus
 * an exchange_cash amount. A parsed reply sets the force tagged as recruit spending, updates the
 * building, and grants rewards and items. After events are replayed, the exchange cash is reported
 * along with the returned item types.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class StartBuildItem : RPCRequest
{
	public Response response;
	public int buildingID;
	public string itemType;
	public int exchange_cash;

	public StartBuildItem (int buildingID, string itemKind, string itemID, int ex_cash)
	{	
		this.buildingID = buildingID;
		// For example, kind "unit" and ID "archer" give "unit,archer".
		this.itemType = itemKind + "," + itemID;
		exchange_cash = ex_cash;
		uri = "/api/start-build-item";
		param["id"] = buildingID.ToString();
		param["item_type"] = itemType;
		param["exchange_cash"] = ex_cash.ToString();
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		client.me.SetForce(response.force, StatisticsHelper.SourceType.Recruit);
		client.me.buildings.update(response.building.id, response.building);
		client.OnReward(response.reward);		
				
		Util.ApplyItemsToPlayer(response.items, client);		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

        if (response.items != null)
        {
            // Each item type is followed by a space, e.g. "a b "; no report is sent when the reply
            // has no items.
            string items = string.Empty;
            foreach (JsonGameItem item in response.items)
            {
                items += item.item_type + " ";
            }
            StatisticsHelper.SendExchangeCashEvent(exchange_cash, "StartBuildItem " + items);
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
