/*
 * Asks the server to lend a neighbor's units for one combat, sending the neighbor ID and the
 * combat key. Only the reply's events are handed to the client; the returned units stay in the
 * response field.
 */
using System.Collections;
using UnityEngine;

public class BorrowUnits : RPCRequest {
	public Response response;
	public string userID;
  public string combatKey;

	public class Response {
		public JsonUnit [] units;
    public JsonEvent [] events;
	}
	
	public BorrowUnits(string userID, string combatKey) {
		this.userID = userID;
    this.combatKey = combatKey;
		uri = "/api/borrow-units";
		param["neighbor"] = userID;
    param["combat"] = combatKey;
	}
	
	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
    if (response != null && response.events != null) {
      yield return client.StartCoroutine (client.OnEvents (response.events));
    }
  }
}
