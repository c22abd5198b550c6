/*
 * Asks the server for a purchase payload for one product. HandleResponse does nothing, so the
 * caller reads response.google_payload directly.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

public class RequestGooglePayload : RPCRequest
{
    public Response response;
    public RequestGooglePayload(string product)
        : base()
    {
        uri = "/api/request-google-payload";
        param["product"] = product;
    }
    
    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }
    
    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }
    
    public class Response
    {
        public JsonGooglePayload google_payload;
    }
}
