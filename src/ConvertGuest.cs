/*
 * Converts a guest account by sending the user ID in the clear and the token wrapped in JSON,
 * AES-encrypted with the user ID and a fixed label. The reply replaces the account and the force
 * only where the server sent them, then an analytics event fires.
 */
using System.Collections;

public class ConvertGuest : RPCRequest {
	public Response response;

	public class Response {
		public JsonAccount account;
		public JsonForce force;
	}

	public ConvertGuest(string userid, string token) {
		uri = "/api/convert-guest";
		param ["user_id"] = userid;

		param ["payload"] = CipherHelper.EncryptAES (ToJson (token), userid, "login");
	}

	public string ToJson(string token) {
		return string.Format("{{\"token\":\"{0}\"}}", token);
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}

	public override IEnumerator HandleResponse(RPCClient client) {
		if (response == null) {
			if(DebugHelper.enableLog) UnityEngine.Debug.LogError("CreateForce: null json");
			yield break;
		}

		if(response.account != null) client.me.account = response.account;
		if(response.force != null)	client.me.force = response.force;

		StatisticsHelper.SendGuestFacebookEvent();
	}
}
