/*
 * Calls the unregister endpoint with no parameters and ignores the reply.
 */
using UnityEngine;
using System.Collections;

public class Unregister : RPCRequest {
	public Unregister() {
		uri = "/api/unregister";	
	}
	
	public override void Parse(Hashtable h) {
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		yield break;
	}
}
