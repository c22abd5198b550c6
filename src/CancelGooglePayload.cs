/*
 * Cancels a purchase payload on the server and mirrors the result locally. HandleResponse searches
 * client.me.google_payloads for the entry whose payload string matches the returned one, replaces
 * it under the same key, then logs every stored payload.
 */
using System.Collections;
using System.Collections.Generic;
using UT;
using UE = UnityEngine;

public class CancelGooglePayload : RPCRequest
{
    public Response response;

    public CancelGooglePayload( string payload )
        : base()
    {
        uri = "/api/cancel-google-payload";
        param["payload"] = payload;
    }
    
    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response.google_payload != null)
        {
            JsonGooglePayload res_jgp = response.google_payload;
            
            foreach (KeyValuePair<string, JsonGooglePayload> v in client.me.google_payloads)
            {
                JsonGooglePayload jgp = v.Value;
                // The match is on the payload string, not the dictionary key. break stops at the
                // first match, and when nothing matches, the returned payload is not stored.
                if(jgp.payload == res_jgp.payload)
                {
                    client.me.google_payloads.update( v.Key, res_jgp );
                    break;
                }
            }
            
            if(DebugHelper.enableLog)     UE.Debug.Log( "#google_payload: " + res_jgp.payload );
        }
        
        // This dump runs on every response, whether or not a payload came back, and does not check
        // DebugHelper.enableLog.
        foreach (KeyValuePair<string, JsonGooglePayload> v in client.me.google_payloads)
        {
            UE.Debug.Log ("------ : " + v.Value.product + " : " + v.Value.payload + " : " + v.Value.status );
        }
        
        yield break;
    }
    
    public class Response
    {
        public JsonGooglePayload google_payload;
    }
}
