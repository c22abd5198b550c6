/*
 * Destroys an inventory item on the server, then stores the returned force and removes the item
 * locally under the id given to the constructor. The reply's events are not played.
 */
using System.Collections;
using UT.JSON;

public class DestroyItem : RPCRequest
{
	public class Response
	{
		public JsonForce force;
		public JsonEvent[] events;
	}
	
	public Response response = null;
	public string itemID;
	
	public DestroyItem (string itemID)
	{
		this.itemID = itemID;
		
		uri = "/api/destroy-item";
		param ["id"] = itemID;
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{					
		client.me.force = response.force;
            
		client.me.items.remove (itemID);

		yield break;
	}
}
