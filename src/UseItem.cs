/*
 * Consumes an inventory item and applies the returned force, item stack and reward, sending an
 * analytics event with the item type. After events play, it looks the item type up in the game
 * metadata. For the mystery-box category, it reports the reward as a mystery event.
 */
using System.Collections;
using UT.JSON;

public class UseItem : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonGameItem item;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public string itemID;
	
	public UseItem (string itemID)
	{
		this.itemID = itemID;
		
		uri = "/api/use-item";
		param ["id"] = itemID;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{					
		if (response == null) yield break;
		client.me.SetForce (response.force, StatisticsHelper.SourceType.UseItem);
        
		// A zero count removes the item; otherwise the stack is updated.
		if (response.item.count == 0)
			client.me.items.remove (response.item.id);
		else
			client.me.items.update (response.item.id, response.item);
        
		System.Collections.Generic.Dictionary<string, string> mapdata = new System.Collections.Generic.Dictionary<string, string>();
		mapdata["ItemID"] = response.item.item_type;
		BaseExternalAPICaller.CallFlurryEvent("UseItem", mapdata);

        Helper.Net.update_inventory_item(response.item);
		client.OnReward (response.reward);

		if (response != null && response.events != null) 
		{
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}

		JsonGameItemType jsonGameItemType = null;

		// Item types missing from the metadata send nothing, since TryGetValue leaves the lookup
		// null.
		if(Mode.meta.gameItemTypes.TryGetValue(response.item.item_type, out jsonGameItemType))
        {
			if(jsonGameItemType.category == "mystery-box")
			{
				StatisticsHelper.SendRewardEvent(response.reward, StatisticsHelper.SendMysteryEvent);
			}
		}
	}
}
