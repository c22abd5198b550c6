/*
 * Buys a medal for a unit, then applies the returned force, unit and consumed item to player state
 * and plays any events.
 */
using System.Collections;
using UT.JSON;

public class BuyUnitMedal : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonUnit unit;
		public JsonGameItem item;
		public JsonEvent[] events;
	}

	public Response response = null;
	public int unitID;
	public string medalID;
	
	public BuyUnitMedal (int unitID, string medalID)
	{
		this.unitID = unitID;
		this.medalID = medalID;
		uri = "/api/buy-unit-medal";
		param["id"] = unitID.ToString();
		param["medal"] = medalID;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		client.me.force = response.force;
		client.me.units.update(response.unit.id, response.unit);
		
		// A count of zero means the stack is used up, so the item is dropped from the inventory
		// instead of being stored with a zero count.
		if (response.item.count == 0)
			client.me.items.remove(response.item.id);
		else
			client.me.items.update(response.item.id, response.item);
        
        Helper.Net.update_inventory_item(response.item);
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
}
