/*
 * Sends a purchase receipt for server confirmation. The static helpers build that receipt as a
 * flat JSON-style object string. HandleResponse does nothing, so callers read
 * response.google_payload themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UT;

public class ConfirmGoogleOrder : RPCRequest
{
    /// <summary>
    /// Among these requests, only this one returns false for clearOnError.
    /// </summary>
    public override bool clearOnError { get { return false; } }

    public Response response;
    public string receipt;
    public ConfirmGoogleOrder( string receipt )
        : base()
    {
        this.receipt = receipt;
        uri = "/api/confirm-google-order";
        param["receipt"] = receipt;
    }
    
    public static string BuildReceipt(Dictionary<string, string> dict)
    {
        var valuePairs = new List<string>();
        foreach (var pair in dict)
        {
            // Keys and values are quoted but not escaped, so any quote inside a value must already
            // be escaped.
            valuePairs.Add(string.Format("\"{0}\": \"{1}\"", pair.Key, pair.Value));
        }

        // Example: platform=google-play and signature=abc give {"platform":
        // "google-play","signature": "abc"}, and an empty dictionary gives {}.
        return "{" + string.Join(",", valuePairs.ToArray()) + "}";
    }
    
    public static string CreateGooglePlayReceipt(string message, string signature)
    {
        var dict = new Dictionary<string, string>();
        dict.Add("platform", "google-play");
        // Only the message is escaped, so {"a":1} becomes {\"a\":1}; the signature is inserted as
        // is.
        dict.Add("message", message.Replace("\"", "\\\""));
        dict.Add("signature", signature);

        return BuildReceipt(dict);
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
