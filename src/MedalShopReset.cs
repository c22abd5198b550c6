/*
 * Sends a request with no parameters to /api/medal-shop-reset. After Parse, HandleResponse
 * replaces client.me's account and force and waits until the reply's events have been handled.
 */
using System.Collections;
using System.Collections.Generic;

using UT_JSON = UT.JSON;

public class MedalShopReset : RPCRequest {
	public Response response;

	public MedalShopReset(){
		uri = "/api/medal-shop-reset";
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		// Nothing changes when no reply was parsed.
		if(response == null) yield break;
		client.me.account = response.account;
		client.me.force = response.force;
		
		if(response != null && response.events != null) {
			yield return client.StartCoroutine(client.OnEvents(response.events));
		}
	}
	
	public class Response {
		public JsonAccount account;
		public JsonForce force;
		public JsonEvent[] events;
	}
}
