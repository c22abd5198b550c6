// Stands in for the phone's native bridge: a phone with no account signed in, no friends and no native screens.
// Built into Assembly-CSharp, not Platform.csproj, because PurchaseProductInCustomMarket takes the game's JsonProductType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BaseExternalAPICaller
{
	// Where the market page would open after a version error.
	public static string ForcedRedirectMarketAddress;

	// The script that hears the answers, by its object's name and a method, as the native side sends them.
	static MonoBehaviour sHandler;

	public static void Initialize()
	{
		// No native plugin to start.
	}

	public static void RegisterHandler(MonoBehaviour handler)
	{
		sHandler = handler;
	}

	// The game server: GAME_HOST_KEY, else "local", the server stand-in on this machine.
	public static string GetHostKey()
	{
		string key = Environment.GetEnvironmentVariable("GAME_HOST_KEY");
		return string.IsNullOrEmpty(key) ? "local" : key;
	}

	// Ready only with an account signed in.
	public static bool APIStatus()
	{
		return false;
	}

	public static bool CallIsPhone()
	{
		return false;
	}

	// The su binary that a rooted phone carries.
	public static bool CallIsRooting()
	{
		return File.Exists("/system/bin/su") || File.Exists("/system/xbin/su");
	}

	public static void CallDeviceInfo()
	{
		Answer("OnDeviceInfo", "DEVICE|" + Environment.MachineName);
		Answer("OnDeviceInfo", "VERSION|" + Environment.OSVersion.Version);
	}

	// Sign-in: no account can be picked, so each call fails; a logout always ends signed out.
	public static void CallLogin()
	{
		Answer("OnLogin", "error");
	}

	public static void CallLogout()
	{
		Answer("OnLogout", "complete");
	}

	public static void CallUnregister()
	{
		Answer("OnUnregister", "error");
	}

	public static void CallMe()
	{
		Answer("OnMe", "error");
	}

	public static void CallFriends()
	{
		Answer("OnFriends", "error");
	}

	public static void CallSendmessage(string receiverId, string message)
	{
		Answer("OnSendmessage", "error");
	}

	// Billing: no store account, so nothing is ever paid.
	public static void IABPurchaseProduct(string productId, string requestId)
	{
		Answer("OnIABPurchaseFailed", "Billing unavailable: " + productId);
	}

	public static void IABConfirmPendingPurchase(string orderId)
	{
		Answer("OnIABConsumePurchaseFailedEvent", "No such purchase: " + orderId);
	}

	public static void PurchaseProductInCustomMarket(JsonProductType product)
	{
		Answer("OnCustomMarketPurchaseFailed", null);
	}

	// Alarms, the store page and mail open the phone's own screens, which are not here.
	public static void CallPushAlarm(int id, int seconds, string message)
	{
	}

	public static void CallPopAlarm(int id)
	{
	}

	public static void CallGotoMarket()
	{
	}

	public static void CallGotoReviewPage()
	{
	}

	public static void CallSendEmail(string to, string cc, string subject, string body)
	{
	}

	// Analytics: accepted and recorded nowhere.
	public static void CallFlurryInit(string apiKey)
	{
	}

	public static void CallFlurrySetUserId(string userId)
	{
	}

	public static void CallFlurryEvent(string eventName, Dictionary<string, string> parameters = null, bool timed = false)
	{
	}

	public static void CallFlurryError(string errorId, string message, string errorClass)
	{
	}

	// Sends a method and its argument to the handler's object by name on the next frame, as the native side does.
	internal static void Answer(string method, object arg)
	{
		if (sHandler == null)
			return;
		sHandler.StartCoroutine(CO_Answer(sHandler.gameObject.name, method, arg));
	}

	static IEnumerator CO_Answer(string objectName, string method, object arg)
	{
		yield return null;
		GameObject go = GameObject.Find(objectName);
		if (go != null)
			go.SendMessage(method, arg);
	}
}
