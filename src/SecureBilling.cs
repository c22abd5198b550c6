using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The steps of a Google Play purchase with the game server: the store's receipt is confirmed by
/// the server, the store then consumes the purchase, and the server credits it. Payloads that a
/// former session left half done are settled first, and no new purchase starts meanwhile.
/// </summary>
public static class SecureBilling
{
	// The payload of the purchase under way, if one was asked for.
	public static string currentGooglePayload;

	public static void BillingLog(string log)
	{
		if (DebugHelper.enableLog)
			Debug.Log("[Billing] " + log);
		Util.LogToServer(log);
	}

	/// <summary>
	/// True while a payload is still generated or confirmed but not complete.
	/// </summary>
	public static bool inPreProcess()
	{
		if (Mode.abs_me == null)
			return false;
		return !Helper.Net.GooglePayloadChecked();
	}

	/// <summary>
	/// A payload the store never confirmed is cancelled; one the server confirmed is credited.
	/// </summary>
	public static void PreBillingProcess()
	{
		if (Mode.abs_me == null)
			return;

		foreach (JsonGooglePayload load in new List<JsonGooglePayload>(Mode.abs_me.google_payloads.Values))
		{
			if ("generated" == load.status)
			{
				cancelGooglePayload(load.payload);
			}
			else if ("confirmed" == load.status)
			{
				purchaseGoogle(load.order_id);
			}
		}
	}

	/// <summary>
	/// The store reported a purchase: its signed data goes to the server, and once the server
	/// confirms it the store is told to consume it.
	/// </summary>
	public static void confirmGoogleOrder(Hashtable h)
	{
		string signedData = h["signedData"].ToString();
		string signature = h["signature"].ToString();

		Hashtable trh = UT.JSON.Parser.ParseJSON(signedData);
		Billing.GooglePlay.JsonOrder order;
		Billing.GooglePlay.JSON.Loader.Parse(trh, out order);
		BillingLog("confirmGoogleOrder : " + order.orderId);

		var req = new ConfirmGoogleOrder(ConfirmGoogleOrder.CreateGooglePlayReceipt(signedData, signature));
		Util.RPC_Send(req, new RPCHandlers(
			delegate(object r, RPCClient client) {
				ConfirmGoogleOrder res = (ConfirmGoogleOrder)r;
				if (res.response != null && res.response.google_payload != null)
				{
					Mode.abs_me.google_payloads.update(res.response.google_payload.id, res.response.google_payload);
				}
				BillingLog("ConfirmGoogleOrder OK : " + order.orderId);
				BaseExternalAPICaller.IABConfirmPendingPurchase(order.orderId);
			},
			delegate(object r, RPCClient client) {
				BillingLog("ConfirmGoogleOrder Error : " + order.orderId);
				_modal_cash_charge_Anchor.cashChargeInProgress = false;
			}));
	}

	public static void cancelGooglePayload(string payload)
	{
		if (string.IsNullOrEmpty(payload))
			return;

		if (payload == currentGooglePayload)
			currentGooglePayload = null;

		BillingLog("cancelGooglePayload : " + payload);
		Util.RPC_Send(new CancelGooglePayload(payload), new RPCHandlers(
			delegate(object r, RPCClient client) {
			},
			delegate(object r, RPCClient client) {
			}));
	}

	/// <summary>
	/// The store consumed the order: the server credits it.
	/// </summary>
	public static void purchaseGoogle(string orderId)
	{
		if (string.IsNullOrEmpty(orderId))
			return;

		BillingLog("purchaseGoogle : " + orderId);
		Util.RPC_Send(new PurchaseGoogle(orderId), new RPCHandlers(
			delegate(object r, RPCClient client) {
				// The server has credited the order, so its payload is done.
				foreach (JsonGooglePayload load in Mode.abs_me.google_payloads.Values)
				{
					if (load.order_id == orderId)
						load.status = "complete";
				}
				_modal_cash_charge_Anchor.cashChargeInProgress = false;
				BillingLog("PurchaseGoogle OK : " + orderId);
			},
			delegate(object r, RPCClient client) {
				_modal_cash_charge_Anchor.cashChargeInProgress = false;
				BillingLog("PurchaseGoogle Error : " + orderId);
			}));
	}
}
