using System;
using UnityEngine;

/// <summary>
/// Keeps the trail of each player's purchases on the device and reports it to the server when
/// an order is settled. While the session is expired nothing is reported and the trail is kept
/// for the next settled order.
/// </summary>
public static class WarstoryBillingGuard
{
	const string LogKey = "WARSTORY-BILLING-LOG-";

	public static bool SessionExpired = false;

	public static void Save_Log(string uid, string log)
	{
		string key = LogKey + uid;
		string trail = PlayerPrefs.GetString(key, string.Empty);
		trail += DateTime.Now.ToString("yyyyMMdd-HHmmss") + " " + log + "\n";
		PlayerPrefs.SetString(key, trail);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Records the server's answer for the order and sends the trail; it is dropped from the
	/// device only once the server has it.
	/// </summary>
	public static void OrderCompleted(string orderId, string status)
	{
		string uid = (Mode.abs_me != null && Mode.abs_me.account != null) ? Mode.abs_me.account.id : string.Empty;
		Save_Log(uid, "Order " + orderId + " : " + status);

		if (SessionExpired)
			return;

		string key = LogKey + uid;
		string trail = PlayerPrefs.GetString(key, string.Empty);
		Util.RPC_Send(new BillingReport(Version.version, trail), new RPCHandlers(
			delegate(object req, RPCClient client) {
				// Lines saved while the report was on its way stay for the next one.
				string now = PlayerPrefs.GetString(key, string.Empty);
				PlayerPrefs.SetString(key, now.StartsWith(trail) ? now.Substring(trail.Length) : now);
				PlayerPrefs.Save();
			},
			delegate(object req, RPCClient client) {
			}));
	}
}
