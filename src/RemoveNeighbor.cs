/*
 * Asks the server to drop a neighbor, then removes that ID from the local neighbor list using the
 * requested ID, whatever the reply holds.
 */
using System.Collections;

public class RemoveNeighbor : RPCRequest {
	public Response response;
	public string neighborID;

	public RemoveNeighbor(string neighborID) {
		this.neighborID = neighborID;
		uri = "/api/remove-neighbor";
		param["id"] = neighborID;
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
    client.me.neighbors.remove(neighborID);
		yield break;
	}
	
	public class Response {
		public JsonForce force;
	}
}
