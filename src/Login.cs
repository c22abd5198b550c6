/*
 * Logs in by user ID with platform tokens, either as plain parameters or, in the second form, as
 * an AES-encrypted JSON payload keyed by the user ID. Validate clears the client's cookie and
 * always returns true. The reply replaces client.me entirely. If the account allows it or config
 * forces it, the analytics library is started and given the force ID, and then returned events
 * run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Login : RPCRequest {
	public JsonMe response;

	public Login(string userID, string android_token, string ios_token, string pmang_id, string kakao_token) {
		uri = "/api/login";
		param["user_id"] = userID;
		param["android_token"] = android_token;
		param["ios_token"] = ios_token;
		param["pmang_id"] = pmang_id;
		param["kakao_token"] = kakao_token;
	}

	/// <summary>
	/// Only the user ID stays in the clear; the tokens travel inside the encrypted payload.
	/// </summary>
	public Login(string userID, string android_token, string ios_token, string pmang_id, string kakao_token, bool isSecure) {
		uri = "/api/login";
		param["user_id"] = userID;

		param["payload"] = CipherHelper.EncryptAES (ToJson (userID, android_token, ios_token, pmang_id, kakao_token), userID, "login");
	}

	/// <summary>
	/// Joins the four tokens into a flat JSON object with each value quoted as it is; a null token
	/// gives an empty string between the quotes.
	/// </summary>
	public string ToJson(string userID, string android_token, string ios_token, string pmang_id, string kakao_token) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("kakao_token", kakao_token);
		dic.Add("android_token", android_token);
		dic.Add("ios_token", ios_token);
		dic.Add("pmang_id", pmang_id);
		
		string json = "{";
		List<string> arr = new List<string> ();
		foreach (KeyValuePair<string, string> kv in dic) {
			string tmp = string.Format("\"{0}\":\"{1}\"", kv.Key, kv.Value);
			arr.Add (tmp);
		}
		json += string.Join (",", arr.ToArray ());
		json += "}";
		
		return json;
	}

	public override bool Validate(RPCClient client) {
		if(DebugHelper.enableLog) UnityEngine.Debug.Log("devlog-------------------Login:ClearCookie");
		client.ClearCookie();
		
		return true;
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}

	public override IEnumerator HandleResponse(RPCClient client) {
		if (response == null) {
			if(DebugHelper.enableLog) UnityEngine.Debug.LogError("Login: null json");
			yield break;
		}
		if(DebugHelper.enableLog) UnityEngine.Debug.Log(response);
		
		client.me = new Me();
		client.me.Load (response);
		
		// Analytics start only when a non-empty key is configured, and the user ID is set only
		// when a force exists.
		if (client.me.account.allow_flurry || Util_ServerValue.IsEnableConfig("flurry_force_enable", false)) {
			string flurry_key = Util_ServerValue.GetConfig ("flurry_key", string.Empty);
			if (!string.IsNullOrEmpty (flurry_key)) {
				BaseExternalAPICaller.CallFlurryInit (flurry_key);
			}
			
			if (client.me.force != null) {
				BaseExternalAPICaller.CallFlurrySetUserId (client.me.force.id);
			}
		}
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
}
