/*
 * Requests deletion of a force by user ID. The reply body is ignored, and on any handled reply the
 * local force is set to null and an analytics event is sent.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DeleteForce : RPCRequest {
	public DeleteForce(string user_id) {
		uri = "/api/delete-force";
		param["user_id"] = user_id;
	}
	
	public override void Parse(Hashtable h) {
	
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		client.me.force = null;
		if(DebugHelper.enableLog) Debug.Log ("devlog--------------------------DeleteForce");

		BaseExternalAPICaller.CallFlurryEvent ("DeleteForce", null, false);
		yield break;
	}
}
