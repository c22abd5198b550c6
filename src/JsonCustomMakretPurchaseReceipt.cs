using System.Collections;

// The receipt a partner market gives for a purchase.
public class JsonCustomMakretPurchaseReceipt
{
	public string orderId;
	public string status;
	public int amount;

	public JsonCustomMakretPurchaseReceipt()
	{
	}

	/// <summary>
	/// Reads the receipt from the market's JSON text; missing keys give null or 0.
	/// </summary>
	public static JsonCustomMakretPurchaseReceipt Load(string json)
	{
		Hashtable h = UT.JSON.Parser.ParseJSON(json);
		var result = new JsonCustomMakretPurchaseReceipt();
		result.orderId = h["orderId"] != null ? h["orderId"].ToString() : null;
		result.status = h["status"] != null ? h["status"].ToString() : null;
		result.amount = h["amount"] != null ? int.Parse(h["amount"].ToString()) : 0;
		return result;
	}
}
