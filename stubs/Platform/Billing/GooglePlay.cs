// Stands in for the billing library's Google Play part: an order as Google signs it, read from a decoded JSON table.
using System.Collections;

namespace Billing.GooglePlay
{
	public class JsonOrder
	{
		public string orderId;
		public string productId;
		// Milliseconds since 1970.
		public long purchaseTime;
	}
}

namespace Billing.GooglePlay.JSON
{
	public class Loader
	{
		// A null table gives a null order; a missing key gives null or 0.
		public static void Parse(Hashtable _h, out JsonOrder obj)
		{
			if (_h == null)
			{
				obj = null;
				return;
			}

			obj = new JsonOrder();
			obj.orderId = _h["orderId"] != null ? (string)_h["orderId"] : null;
			obj.productId = _h["productId"] != null ? (string)_h["productId"] : null;
			obj.purchaseTime = _h["purchaseTime"] != null ? long.Parse(_h["purchaseTime"].ToString()) : 0;
		}
	}
}
