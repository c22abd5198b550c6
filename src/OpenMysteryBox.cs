/*
 * Opens a mystery box item at a chosen index and applies the result: force, the consumed item's
 * stack and the reward. It then plays events and sends an analytics event.
 */
using System.Collections;
using UT.JSON;

public class OpenMysteryBox : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonGameItem item;
		public JsonRewardType reward;
		public JsonGenericItem[] boxes;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public string itemID;
	public int index;
	
	public OpenMysteryBox (string itemID, int index)
	{
		this.itemID = itemID;
		this.index = index;
		
		uri = "/api/open-mystery-box";
		param ["id"] = itemID;
		param ["index"] = index.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{			
        if (response == null) yield break;
        // Called with the old force before SetForce replaces it, so both the old and new values
        // are passed.
        Helper.Net.update_force(client.me.force, response.force);
        
		client.me.SetForce (response.force, StatisticsHelper.SourceType.SecretBox);
		// A zero count removes the item; any other count stores the updated stack.
		if (response.item.count == 0)
			client.me.items.remove (response.item.id);
		else
			client.me.items.update (response.item.id, response.item);
        
        Helper.Net.update_inventory_item(response.item);
		client.OnReward (response.reward);

		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

		BaseExternalAPICaller.CallFlurryEvent("OpenMysteryBox");
	}
	
}
