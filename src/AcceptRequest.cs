/*
 * Sends an accept-request call with the request ID and a cancel flag, then applies the parsed
 * reply. The reply replaces the player's force, removes the player's own app request when
 * cancelling, and marks the friend list dirty before replaying any returned events. Nothing is
 * applied if the reply did not parse.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class AcceptRequest : RPCRequest
{
	public Response response;
	public int requestID;
	public bool cancel;
	
	public AcceptRequest (int requestID, bool cancel)
	{		
		this.requestID = requestID;
		this.cancel = cancel;
		uri = "/api/accept-request";
		param["id"] = requestID.ToString ();
		// bool.ToString yields "True" or "False", so the flag reaches the server capitalised.
		param["cancel"] = cancel.ToString ();
	}
	
	public override void Parse (Hashtable h)
	{
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{		
		if (response == null) yield break;
		client.me.force = response.force;					
		if (cancel) {
			// delete my sent app request
			client.me.apprequests.remove (requestID);
		}
		ExternalAPIModule.SetFriendListDirty ();
		
        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
    }
		
	public class Response
	{
		public JsonForce force;
		public JsonEvent[] events;
		public JsonNeighbor[] neighbors;
	}
}
