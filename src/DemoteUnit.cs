/*
 * Demotes one unit by ID, then takes the server's force and unit record into client.me and runs
 * any returned events; a null reply changes nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DemoteUnit : RPCRequest {
  public Response response;
  public int unitID;
  
  public DemoteUnit(int unitID) {
    this.unitID = unitID;
    uri = "/api/demote-unit";
    param["id"] = unitID.ToString();
  }
  
  public override void Parse(Hashtable h) {
    UT.JSON.Loader.Parse(h, out response);
  }
  
  public override IEnumerator HandleResponse(RPCClient client) {
    if (response == null) yield break;
    
    // Assumes a reply carrying a unit; the reward field is not applied.
    client.me.force = response.force;
    // The update is keyed by the unit ID in the reply, not by the requested unitID, so the stored
    // entry follows what the server returns.
    client.me.units.update(response.unit.id, response.unit);
    
    if (response != null && response.events != null) {
      yield return client.StartCoroutine(client.OnEvents(response.events));
    }
  }
  
  public class Response {
    public JsonForce force;
    public JsonUnit unit;
    public JsonRewardType reward;
    public JsonEvent[] events;
  }
}
