/*
 * Requests an ability for a unit at a given index; the index is sent but not kept on the object. A
 * non-null reply replaces the force, updates the unit under the reply's unit id and runs any
 * events, while a null reply does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetUnitAbility : RPCRequest {
  public Response response;
  public int unitID;
  
  public GetUnitAbility(int unitID, int index) {
    this.unitID = unitID;
    uri = "/api/get-unit-ability";
    param["id"] = unitID.ToString();
    param["index"] = index.ToString();
  }
  
  public override void Parse(Hashtable h) {
    UT.JSON.Loader.Parse(h, out response);
  }
  
  public override IEnumerator HandleResponse(RPCClient client) {
    if (response != null) {
      client.me.force = response.force;
      client.me.units.update(response.unit.id, response.unit);
      if (response.events != null) {
        yield return client.StartCoroutine(client.OnEvents(response.events));
      }
    }
  }
  
  public class Response {
    public JsonForce force;
    public JsonUnit unit;
    public JsonEvent[] events;
  }
}
