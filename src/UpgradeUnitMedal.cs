/*
 * Upgrades a medal in a unit's slot by consuming an item. It applies the returned force, unit and
 * item stack, plays events and sends an analytics event.
 */
using System.Collections;
using UT.JSON;

public class UpgradeUnitMedal : RPCRequest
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
	
	public UpgradeUnitMedal (int unitID, string medalID, int medalIndex)
	{
		this.unitID = unitID;
		this.medalID = medalID;
		uri = "/api/upgrade-unit-medal";
		param["id"] = unitID.ToString();
		param["medal"] = medalID;
		// Only the slot index goes out as a parameter; medalIndex itself is not stored.
		param["index"] = medalIndex.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		client.me.force = response.force;
		client.me.units.update (response.unit.id, response.unit);
		
		// A zero count removes the item instead of keeping an empty stack.
		if (response.item.count == 0)
			client.me.items.remove(response.item.id);
		else
			client.me.items.update(response.item.id, response.item);
        
        Helper.Net.update_inventory_item(response.item);
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

		BaseExternalAPICaller.CallFlurryEvent("UpgradeUnitMedal");
	}
}
