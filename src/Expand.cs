/*
 * Buys an expansion of one area with a product, optionally exchanging cash. The new force goes
 * through SetForce tagged with the expansion source rather than a plain assignment, and returned
 * events run afterwards. The reward field is parsed but not applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Expand : RPCRequest {
	public Response response;
	public int area;
	public string productID;
  public int exchange_cash;

	public Expand(int area, string productID, int ex_cash) {
		this.area = area;
		this.productID = productID;
    this.exchange_cash = ex_cash;
		uri = "/api/expand";
		param["area"] = area.ToString();
		param["product"] = productID;
    param["exchange_cash"] = ex_cash.ToString();
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		if (response == null) yield break;
		client.me.SetForce(response.force, StatisticsHelper.SourceType.Expansion);
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
	
	public class Response {
		public JsonForce force;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
}
