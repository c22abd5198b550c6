/*
 * Sends the app friend IDs comma-joined and merges each non-null returned neighbor into
 * client.me.neighbors by id; entries missing from the reply are left in place. Events run next,
 * then the friend list is marked dirty, and a null reply skips all three steps.
 */
using System.Collections;
using UnityEngine;

public class GetNeighbors : RPCRequest {
	public Response response;
	public string[] appFriends;
	public class Response {
		public JsonNeighbor [] neighbors;
		public JsonEvent [] events;
	}
	
	public GetNeighbors(string[] appFriends) {
		this.appFriends = appFriends;
		uri = "/api/get-neighbors";
		param["friends"] = string.Join(",", appFriends);
	}
	
	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}

	public override IEnumerator HandleResponse(RPCClient client) {
    if (response == null) yield break;
    if (response.neighbors != null) {
      foreach (var neighbor in response.neighbors) {
        if (neighbor != null)
          client.me.neighbors.update(neighbor.id, neighbor);
      }
    }
		
    if (response != null && response.events != null) {
      yield return client.StartCoroutine (client.OnEvents (response.events));
    }

		ExternalAPIModule.SetFriendListDirty();
	}
}
