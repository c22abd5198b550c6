// Stands in for the billing library's partner-market part: a verified payment, read from a decoded JSON table.
using System.Collections;

namespace Billing.PmangPlus
{
	public class JsonPayment
	{
		public JsonPurchase purchase;
	}

	public class JsonPurchase
	{
		public string store_inapp_id;
		// Seconds since 1970.
		public long transaction_date;
	}
}

namespace Billing.PmangPlus.JSON
{
	public class Loader
	{
		// A null table gives a null record; a missing key gives null or 0.
		public static void Parse(Hashtable _h, out JsonPayment obj)
		{
			if (_h == null)
			{
				obj = null;
				return;
			}

			obj = new JsonPayment();
			Parse((Hashtable)_h["purchase"], out obj.purchase);
		}

		public static void Parse(Hashtable _h, out JsonPurchase obj)
		{
			if (_h == null)
			{
				obj = null;
				return;
			}

			obj = new JsonPurchase();
			obj.store_inapp_id = _h["store_inapp_id"] != null ? (string)_h["store_inapp_id"] : null;
			obj.transaction_date = _h["transaction_date"] != null ? long.Parse(_h["transaction_date"].ToString()) : 0;
		}
	}
}
