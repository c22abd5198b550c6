/*
 * Promotes a unit by ID with a named ability, then takes the reply's force and unit into client.me
 * and runs any events. A null reply leaves local state unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PromoteUnit : RPCRequest {
  public Response response;
  public int unitID;
  public string ability;
  
  public PromoteUnit(int unitID, string ability) {
    this.unitID = unitID;
    this.ability = ability;
    uri = "/api/promote-unit";
    param["id"] = unitID.ToString();
    param["ability"] = ability;
  }
  
  public override void Parse(Hashtable h) {
    UT.JSON.Loader.Parse(h, out response);
  }
  
  public override IEnumerator HandleResponse(RPCClient client) {

    // These lines apply the force and unit only when the reply carries them. The
    // reward in the reply is not applied.
    if (response != null) {
      // The force is assigned whenever a reply was parsed, even if its force is null; only the
      // unit update checks that the field is present.
      client.me.force = response.force;
    }
    if (response != null && response.unit != null) {
      client.me.units.update(response.unit.id, response.unit);
    }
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
