using System.Collections;

/// <summary>
/// Reads what a partner market sends back for a purchase.
/// </summary>
public static class CustomMakretHelper
{
	/// <summary>
	/// A receipt from its parsed JSON; missing keys give null or 0.
	/// </summary>
	public static void Parse(Hashtable h, out JsonCustomMakretPurchaseReceipt obj)
	{
		obj = new JsonCustomMakretPurchaseReceipt();
		obj.orderId = h["orderId"] != null ? h["orderId"].ToString() : null;
		obj.status = h["status"] != null ? h["status"].ToString() : null;
		obj.amount = h["amount"] != null ? int.Parse(h["amount"].ToString()) : 0;
	}
}
