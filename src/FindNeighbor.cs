/*
 * Searches for neighbors. The filter is sent as "type,value" only when a filter type is given, so
 * an empty type sends no filter. Results stay in response.data, and the friend list is marked
 * dirty.
 */
using System.Collections;
using UnityEngine;

public class FindNeighbor : RPCRequest {
	public Response response;
	public string filter;

	public class Response {
		public JsonNeighbor [] data;
	}
	
	public FindNeighbor(string filterType, string filterValue) {
    this.filter = filterType + "," + filterValue;
		uri = "/api/find-neighbor";
		if(string.Empty != filterType)
		{
			param["filter"] = this.filter;
		}
	}
	
	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		ExternalAPIModule.SetFriendListDirty();
		yield break;
  }
}
