/*
 * Creates the player's force from a nationality and a nickname. The reply is a full player record
 * loaded into a fresh Me that replaces client.me, and the loaded force's nationality is then sent
 * as an analytics event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreateForce : RPCRequest {
	public JsonMe response;
	
	public CreateForce(string nationality, string nickname) {
		uri = "/api/create-force";
		param["nationality"] = nationality;
		param["nickname"] = nickname;
	}
	
	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
		if (response == null) {
			if(DebugHelper.enableLog) {
				Debug.LogError("CreateForce: null json");
			}
			yield break;
		}
		
		client.me = new Me();
		client.me.Load (response);

		Dictionary<string,string> mapdata = new Dictionary<string, string>();
		mapdata.Add ("Nationality", client.me.force.nationality);
		
		BaseExternalAPICaller.CallFlurryEvent("CreateForce", mapdata, false);

	}
}
