/*
 * Submits a store receipt for an in-app purchase and applies the result: the new force and
 * account, a VIP popup when the VIP level changes, merged app requests, events, and a purchase
 * statistics event. Static helpers build each platform's receipt as a flat JSON object of string
 * values, and clearOnError returns false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InAppPurchase : RPCRequest {
	public Response response;
	public string receipt;
  
  public InAppPurchase(string receipt) {
    this.receipt = receipt;
    uri = "/api/in-app-purchase";
    param["receipt"] = receipt;
  }

	public override bool clearOnError {
		get {
			return false;
		}
	}

  /// <summary>
  /// Quotes each key and value as they are, without escaping, so callers escape quotes themselves,
  /// as the message-based builders do. Entry order follows the dictionary's enumeration.
  /// </summary>
  public static string BuildReceipt(Dictionary<string, string> dict) {
    List<string> arr = new List<string>();
    foreach (KeyValuePair<string, string> kv in dict) {
      arr.Add(string.Format("\"{0}\": \"{1}\"", kv.Key, kv.Value));
    }
    return "{" + string.Join(",", arr.ToArray()) + "}";
  }

  public static string CreateDevReceipt(string productID, int quantity) {
    Dictionary<string, string> receiptData = new Dictionary<string, string>();
    receiptData.Add("platform", "dev");
    receiptData.Add("product", productID);
    return BuildReceipt(receiptData);
  }

  public static string CreateAppStoreReceipt(string receipt, bool sandbox) {
    Dictionary<string, string> receiptData = new Dictionary<string, string>();
    receiptData.Add("platform", "appstore");
    receiptData.Add("receipt", receipt);
    receiptData.Add("sandbox", sandbox.ToString());
    return BuildReceipt(receiptData);
  }
  
  public static string CreateGooglePlayReceipt(string message, string signature) {
    Dictionary<string, string> receiptData = new Dictionary<string, string>();
    receiptData.Add("platform", "google-play");
    // Quotes in the message are backslash-escaped so it fits inside BuildReceipt's quoted value;
    // {"a":1} becomes {\"a\":1}.
    receiptData.Add("message", message.Replace("\"", "\\\""));
    receiptData.Add("signature", signature);
    return BuildReceipt(receiptData);
  }
  
  public static string CreatePmangPlusReceipt( string receipt ) {
    // The receipt is embedded unquoted as the order value, so it must already be JSON. The whole
    // wrapper is then escaped into the message field.
    string jsonMessage = @"{""order"": " + receipt + @" }";
    Dictionary<string, string> receiptData = new Dictionary<string, string>();
    receiptData.Add( "platform", "pmang" );
    receiptData.Add( "message", jsonMessage.Replace( "\"", "\\\"" ) );
    return BuildReceipt( receiptData );
  }
  
	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		if (response == null) yield break;
		// Cash is read before the local force is replaced, and the difference becomes the reported
		// price; 100 before and 600 after gives "500".
		int prevCash = client.me.force.cash;

		int currCash = response.force.cash;
		
    client.me.force = response.force;

		// The VIP level is read before and after the account update, and the popup opens only when
		// the two readings differ.
		string prev_level = Util_ServerValue.vip_level;
		if (response != null && response.account != null) {
			client.me.account = response.account;
			StatisticsHelper.SendDailyRewardEvent(response.account);
		}
		string curr_level = Util_ServerValue.vip_level;

		if(curr_level != prev_level)
		{
			Helper.View.PopupVipInfo ();
		}
    
    if (response != null && response.apprequests != null && Mode.abs_me != null && Mode.abs_me.apprequests != null) {
      foreach (var v in response.apprequests) {
        Mode.abs_me.apprequests.update(v.id, v);
      }
    }
    
    if (response != null && response.events != null) {
      yield return client.StartCoroutine (client.OnEvents (response.events));
    }

		string price = "" + (currCash-prevCash);
		
		string name = string.Empty;
		// Only the first order is used to find the product, so the reply must carry at least one.
		// The name stays empty when no billing order or product type is found.
		JsonOrder jo = response.orders [0];
		var jorder = _modal_cash_charge_Anchor.GetBillingOrder(jo.id);
		JsonProductType jpt;
		if(null != jorder && Mode.meta.productTypes.TryGetValue(jorder.productId, out jpt)) {
			name = jpt.id;
		}
		
		StatisticsHelper.FireEvent_IAP_Purchase(name + " + cash :" + price);
	}
	
	public class Response {
		public JsonAccount account;
		public JsonForce force;
		public JsonOrder[] orders;
		public JsonEvent[] events;
    public JsonAppRequest [] apprequests;
	}
}
