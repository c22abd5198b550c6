/*
 * Asks /api/medal-exchange to exchange medals for item_type. Parse loads the reply into response;
 * HandleResponse then copies the returned force into client.me and waits until the reply's events
 * have been processed.
 */
using System.Collections;
using System.Collections.Generic;

using UT_JSON = UT.JSON;

public class MedalExchange : RPCRequest {
	public Response response;
	public string item_type;

	public MedalExchange(string item_type){
		this.item_type = item_type;
		uri = "/api/medal-exchange";
		
		param["item_type"] = item_type;
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		if (response == null) yield break;
		client.me.force = response.force;
		
		if(response != null && response.events != null) {
			yield return client.StartCoroutine(client.OnEvents(response.events));
		}
	}
	
	public class Response {
        public JsonForce force;
		public JsonEvent[] events;
	}
}
