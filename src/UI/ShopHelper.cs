using System;
using System.Collections.Generic;

/// <summary>
/// The sales the server runs on shop products, fetched when the shop opens and kept for a while.
/// </summary>
public static class ShopHelper
{
	const int timeout_cache_sales = 10;

	static Dictionary<string, JsonSales> productTypeSales = new Dictionary<string, JsonSales>();
	static DateTime lastSalesTime = DateTime.MinValue;
	static bool waitingSales = false;

	/// <summary>
	/// Asks for the sales unless they are fresh or already asked for.
	/// </summary>
	public static void CheckSalesInfo()
	{
		if (waitingSales || DateTime.Now < lastSalesTime.AddMinutes(timeout_cache_sales))
			return;

		waitingSales = true;
		Util.RPC_Send(new GetSales(), new RPCHandlers(
			delegate(object req, RPCClient client) {
				GetSales r = (GetSales)req;
				productTypeSales.Clear();
				if (r.response != null && r.response.sales != null) {
					foreach (JsonSales sale in r.response.sales) {
						if (sale != null && sale.kind == "ProductType")
							productTypeSales[sale.id] = sale;
					}
				}
				lastSalesTime = DateTime.Now;
				waitingSales = false;
			},
			delegate(object req, RPCClient client) {
				waitingSales = false;
			}));
	}

	public static bool IsWaitingForSalesInfo()
	{
		return waitingSales;
	}

	/// <summary>
	/// The sale on this product, or null when none runs.
	/// </summary>
	public static JsonSales GetProductTypeSalesInfo(string id)
	{
		JsonSales sale;
		if (id != null && productTypeSales.TryGetValue(id, out sale))
			return sale;
		return null;
	}
}
