/*
 * Removes a medal from a unit, either with only the unit id or with a specific medal and slot
 * index. It then applies the returned force, unit and item stack before playing events.
 */
using System.Collections;
using UT.JSON;

public class RemoveUnitMedal : RPCRequest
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
	
	public RemoveUnitMedal (int unitID)
	{
		this.unitID = unitID;
		uri = "/api/remove-unit-medal";
		param["id"] = unitID.ToString ();
	}

	/// <summary>
	/// medalIndex is sent but not kept in a field, unlike medalID.
	/// </summary>
	public RemoveUnitMedal (int unitID, string medalID, int medalIndex)
	{
		this.unitID = unitID;
		this.medalID = medalID;
		uri = "/api/remove-unit-medal";
		param["id"] = unitID.ToString ();
		param["medal"] = medalID;
        param["index"] = medalIndex.ToString();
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
		
		// An item count of zero drops the item from the inventory; otherwise the stack is updated.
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
