/*
 * Places a new building of a given type at a grid position and facing, optionally paying with
 * exchanged cash. HandleResponse applies the force and building only when present, plays events,
 * then sends exchange statistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class StartConstructBuilding : RPCRequest
{
    public class Response
    {
        public JsonForce force;
        public JsonBuilding building;
        public JsonRewardType reward;
        public JsonEvent[] events;
    }

    public Response response = null;
    public string buildingType;
    public int x;
    public int y;
    public string direction;
    public int exchange_cash;

    public StartConstructBuilding (string buildingType, int x, int y, string direction, int exchange_cash)
    {
        this.buildingType = buildingType;
        this.x = x;
        this.y = y;
        this.direction = direction;
        this.exchange_cash = exchange_cash;

        uri = "/api/start-construct-building";
        param["building_type"] = buildingType;
        param["x"] = x.ToString ();
        param["y"] = y.ToString ();
        // Direction is cut to its upper-cased first letter, e.g. "east" gives "E".
        param["direction"] = direction [0].ToString ().ToUpper ();
        // exchange_cash becomes its decimal text, "0" when no cash is exchanged.
        param["exchange_cash"] = string.Empty + exchange_cash;
    }

    public override void Parse (Hashtable h)
    {
        UT.JSON.Loader.Parse (h, out response);
    }

    public override IEnumerator HandleResponse (RPCClient client)
    {
        if (response != null && response.force != null) {
            client.me.SetForce (response.force, StatisticsHelper.SourceType.Building);
        }

        if (response != null && response.building != null) {
            client.me.buildings.update (response.building.id, response.building);
        }
        
        if (response != null && response.events != null) {
            yield return client.StartCoroutine (client.OnEvents (response.events));
        }
        
        // When the reply holds a building, the exchange is reported twice: once under the server's
        // building type and once under a label built from the requested type.
        if(response != null && response.building != null){
            StatisticsHelper.SendExchangeCashEvent(exchange_cash , response.building.building_type);
        }
        
        StatisticsHelper.SendExchangeCashEvent(exchange_cash , "StartConstructBuilding " + this.buildingType);
    }

}
