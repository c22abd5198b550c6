/*
 * Loads one neighbor's base for viewing. The reply first updates the player's own force and
 * neighbor entry. A separate Me is then built from the neighbor's force and collections and stored
 * in client.neighbor, and returned events run last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetNeighbor : RPCRequest {
	public Response response;
	public string neighborID;

	public GetNeighbor(string neighborID) {
		this.neighborID = neighborID;
		uri = "/api/get-neighbor";
		param["id"] = neighborID;
	}

	public override void Parse(Hashtable h) {
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client) {
    if (DebugHelper.enableLog) Debug.Log("Load Neighbor...");
		// Expects a parsed reply carrying my_neighbor, whose id keys the update of the player's
		// own neighbor list.
		client.me.force = response.my_force;
    client.me.neighbors.update(response.my_neighbor.id, response.my_neighbor);
		
		Me neighbor = new Me();
		neighbor.force = response.force;
    
    // Each collection is cleared before filling. The buildings, units and supports arrays are read
    // without a null check, so the reply must carry them, even if empty.
    neighbor.buildings.Clear();
    foreach (var v in response.buildings) {
      neighbor.buildings.update(v.id, v);
    }
    if (DebugHelper.enableLog) Debug.Log("#buildings: " + neighbor.buildings.Count);

    neighbor.units.Clear();
    foreach (var v in response.units) {
      neighbor.units.update(v.id, v);
    }
    if (DebugHelper.enableLog) Debug.Log("#units: " + neighbor.units.Count);

    neighbor.supports.Clear();
    foreach (var v in response.supports) {
      neighbor.supports.update(v.id, v);
    }
    if (DebugHelper.enableLog) Debug.Log("#supports: " + neighbor.supports.Count);

    // Invasions, defense fields and aides are optional: a missing array leaves that collection
    // empty and skips its count log.
    neighbor.invasions.Clear();
    if (response.invasions != null) {
      foreach (var v in response.invasions) {
        neighbor.invasions.update(v.id, v);
      }
      if (DebugHelper.enableLog) Debug.Log("#invasions: " + neighbor.invasions.Count);
    }

    neighbor.defense_fields.Clear();
    if (response.defense_fields != null) {
      foreach (var v in response.defense_fields) {
        neighbor.defense_fields.update(v.id, v);
      }
      if (DebugHelper.enableLog) Debug.Log("#defense_fields: " + neighbor.defense_fields.Count);
    }

		neighbor.aides.Clear();
		if (response.aides != null) {
			foreach (var v in response.aides) {
				neighbor.aides.update(v.id, v);
			}
			if (DebugHelper.enableLog) Debug.Log("#aides: " + neighbor.aides.Count);
		}

    // The neighbor is assigned only after all of its collections are filled, and before the events
    // run.
    client.neighbor = neighbor;
		
		if (response != null && response.events != null) {
			yield return client.StartCoroutine (client.OnEvents (response.events));
		}
	}
	
	public class Response {
		public JsonForce my_force;
		public JsonNeighbor my_neighbor;
		public JsonForce force;
    public JsonBuilding [] buildings;
    public JsonUnit [] units;
    public JsonNeighborSupport [] supports;
    public JsonInvasion [] invasions;
    public JsonDefenseField [] defense_fields;
		public JsonAide[] aides;
    public JsonEvent [] events;
	}
}
