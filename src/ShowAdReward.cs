/*
 * Reports ad_type to /api/show-ad-reward. Once Parse has filled response, HandleResponse
 * overwrites client.me's account and force and runs the returned events as a coroutine, finishing
 * only after they complete.
 */
using System.Collections;
using System.Collections.Generic;

using UT_JSON = UT.JSON;

public class ShowAdReward : RPCRequest {
	public Response response;
	public string ad_type;

	public ShowAdReward(string ad_type){
        this.ad_type = ad_type;
		uri = "/api/show-ad-reward";
		
		param["ad_type"] = ad_type;
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		// With no parsed reply, the account and force are left as they were.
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
