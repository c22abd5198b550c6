/*
 * Sends an app request of a given category, with optional data, to one user or to several users
 * whose IDs are comma-joined. A parsed reply may replace the account, always replaces the force,
 * updates any returned neighbors and marks the friend list dirty. Returned app requests are merged
 * into the global player's collection, and events are replayed last.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class SendRequest : RPCRequest
{
	public Response response;
	public string userID;
	public string category;
	public string data;

	public SendRequest (string userID, string category, string data = "")
	{
		this.userID = userID;
		this.category = category;
		this.data = data;
		uri = "/api/send-request";
		param ["id"] = userID;
		param ["category"] = category;
		param ["data"] = data;
	}

    public SendRequest(string[] userIDs, string category, string data)
    {
        // For example, {"a", "b"} is sent as "a,b", and the joined string is also kept in userID.
        this.userID = string.Join(",", userIDs);
        this.category = category;
        this.data = data;
        uri = "/api/send-request";
        param["id"] = userID;
        param["category"] = category;
        param["data"] = data;
    }
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{
		if (response == null) yield break;
		if (response.account != null) {
			client.me.account = response.account;
		}
		client.me.force = response.force;
		// Skips the neighbor update when the reply has no neighbors array.
		if (response.neighbors != null)
		foreach (JsonNeighbor nei in response.neighbors) {
			client.me.neighbors.update (nei.id, nei);
		}
		ExternalAPIModule.SetFriendListDirty ();
		
		if (response != null && response.apprequests != null) {
			// App requests go into Mode.abs_me rather than client.me, and only when that object
			// and its apprequests collection exist.
			if (Mode.abs_me != null) {
				
	            foreach (JsonAppRequest k in response.apprequests) {
					if (Mode.abs_me.apprequests != null)
						Mode.abs_me.apprequests.update (k.id, k);
				}
			}
		}
        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
    }
	
	public class Response
	{
		public JsonAccount account;
		public JsonForce force;
		public JsonNeighbor[] neighbors;
		public JsonEvent[] events;
		public JsonRewardType reward;	// 송신을 통한 보상은 기대해서는 안됩니다.
		public JsonAppRequest[] apprequests;
	}
}
