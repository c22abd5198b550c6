/*
 * Revives a unit by ID, either with an item or by exchanging cash, as the caller chooses. A parsed
 * reply sets the force tagged as unit revival, replaces the cached unit and replays events. It
 * then reports the exchange-cash amount to statistics, labelled with the unit's nickname.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class ReviveUnit : RPCRequest
{
    public Response response;
    public int unitID;
    public bool useItem;
    public int exchange_cash;

    public ReviveUnit (int unitID, bool useItem, int ex_cash)
    {
        this.unitID = unitID;
        this.useItem = useItem;
        exchange_cash = ex_cash;
        uri = "/api/revive-unit";
        param["id"] = unitID.ToString ();
        // The flag is sent under the key "item" as "True" or "False".
        param["item"] = useItem.ToString ();
        param["exchange_cash"] = ex_cash.ToString ();
    }
    
    public override void Parse (Hashtable h)
    {		
        UT.JSON.Loader.Parse (h, out response);
    }
    
    public override IEnumerator HandleResponse (RPCClient client)
    {		
        if (response == null) yield break;
        client.me.SetForce (response.force, StatisticsHelper.SourceType.UnitRevive);
        client.me.units.update (response.unit.id, response.unit);
        if (response != null && response.events != null) {
            yield return client.StartCoroutine (client.OnEvents (response.events));
        }

        StatisticsHelper.SendExchangeCashEvent(exchange_cash, "ReviveUnit " + response.unit.nickname);
    }
    
    public class Response
    {
        public JsonForce force;
        public JsonUnit unit;		
        public JsonEvent[] events;
    }
}
