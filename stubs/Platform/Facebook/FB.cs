// Stands in for Facebook's SDK: FB, on a phone where no Facebook account is signed in and no Facebook screen can open.
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public class FB
{
	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static string UserId
	{
		get { return string.Empty; }
	}

	// Init ends at once and brings back no session.
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	// No login screen can open, so the login is cancelled.
	public static void Login(string scope, FacebookDelegate callback)
	{
		Fail(callback, "Login cancelled");
	}

	public static void Logout()
	{
		// No session to end.
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		Fail(callback, "Not logged in");
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
	{
		Fail(callback, "Not logged in");
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		Fail(callback, "Not logged in");
	}

	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		Fail(callback, "Not logged in");
	}

	static void Fail(FacebookDelegate callback, string error)
	{
		if (callback != null)
			callback(new FBResult(string.Empty, error));
	}
}
