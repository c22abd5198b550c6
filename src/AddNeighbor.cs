/*
 * Sends an invite code to the add-neighbor endpoint; once the reply is handled the friend list is
 * marked dirty, and the parsed neighbors are kept only in the response.
 */
using System.Collections;
using UnityEngine;

public class AddNeighbor : RPCRequest {
	public Response response;
	public string code;

	public class Response {
		public JsonNeighbor [] neighbors;
	}
	
	public AddNeighbor(string code) {
		this.code = code;
		uri = "/api/add-neighbor";
		param["invite_code"] = code;
	}
	
	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		ExternalAPIModule.SetFriendListDirty();
		yield break;
	}
}
