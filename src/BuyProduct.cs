/*
 * Buys a count of one product, optionally exchanging cash, then replaces the local force with the
 * server's, runs any returned events and reports unit acquisitions to statistics. The reply must
 * carry a force, because the spend is read from it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuyProduct : RPCRequest {
	public Response response;
	public string productID;
	public int count;
  public int exchange_cash;

  public BuyProduct(string productID, int count, int ex_cash) {
    this.productID = productID;
    this.count = count;
    this.exchange_cash = ex_cash;
    uri = "/api/buy-product";
    param["id"] = productID;
    param["count"] = count.ToString();
    param["exchange_cash"] = ex_cash.ToString();
  }

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		if (response == null) yield break;
		// Spend is worked out before the force is replaced; e.g. 500 coins locally and 300 in the
		// reply gives 200.
		int gold_spend = client.me.force.coin - response.force.coin;
		int cash_spend = client.me.force.cash - response.force.cash;
		
		client.me.force = response.force;
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
		
		JsonProductType jpt;
		if (Mode.meta.productTypes.TryGetValue (productID, out jpt)) {
			// A count suffix is added only for counts above one: 3 of a product named X gives "X
			// *3", while 1 gives just "X".
			string pname = jpt.name + (1 < count ? " *" + count : string.Empty);
			if("unit" == jpt.category)
			{
				// One acquisition event fires per item in the product type, all with the same
				// name, so a product listing two items fires two events.
				foreach(JsonGenericItem jgi in jpt.items)
				{
					StatisticsHelper.FireEvent_Unit_Acquire(pname, "Purchase");
				}
			}
		}
	}
	
	public class Response {
		public JsonForce force;
		public JsonEvent[] events;
	}
}
