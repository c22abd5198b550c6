/*
 * Sends product_id to /api/medal-shop-get. After Parse fills response, HandleResponse replaces
 * client.me's account and force with the returned ones and waits for the returned events to run.
 */
using System.Collections;
using System.Collections.Generic;

using UT_JSON = UT.JSON;

public class MedalShopGet : RPCRequest {
	public Response response;
	public string product_id;

	public MedalShopGet(string productID){
		product_id = productID;
		uri = "/api/medal-shop-get";
		
		param["product_id"] = productID;
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		// A missing or unparsed reply leaves the client's state untouched.
		if (response == null) yield break;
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
