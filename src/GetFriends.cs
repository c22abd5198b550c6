/*
 * Sends the friend IDs joined with commas, so {"a","b"} goes out as "a,b". The returned neighbors
 * stay in the response, and the friend list is marked dirty.
 */
using UnityEngine;
using System.Collections;

public class GetFriends : RPCRequest {
	public Response response;
	public class Response {
		public JsonNeighbor[] friends;
	}

	public GetFriends(string[] friends) {
		uri = "/api/get-friends";
		param["friends"] = string.Join(",", friends);
	}
	
	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		ExternalAPIModule.SetFriendListDirty();

		yield break;
	}
}
