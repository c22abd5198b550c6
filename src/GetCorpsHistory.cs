/*
 * Fetches a corps history list for a corps id, optionally narrowed by an extra history_id through
 * the two-argument constructor. HandleResponse replaces force when present and runs returned
 * events, leaving the history entries in response for the caller.
 */
using System;
using System.Collections;
using UT;

public class GetCorpsHistory : RPCRequest
{
    public Response response;

    public GetCorpsHistory(string corpsid)
    {
        uri = "/api/get-corps-history";
        param["corps_id"] = corpsid;
    }

    /// <summary>
    /// Uses the same endpoint and corps_id key as the one-argument form, and adds history_id.
    /// </summary>
    public GetCorpsHistory(string corpsid, string historyid)
    {
        uri = "/api/get-corps-history";
        param["corps_id"] = corpsid;
        param["history_id"] = historyid;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            if (this.response.force != null)
            {
                client.me.force = this.response.force;
            }

            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
    }

    public class Response
    {
        public JsonCorpsHistory[] corps_history;

        public JsonForce force;
        public JsonEvent[] events;

        /// <summary>
        /// Holds the local DateTime.Now from when this Response object was constructed, and carries
        /// the NonSerialized attribute.
        /// </summary>
        [NonSerialized]
        public DateTime create_time;
        public Response() { create_time = DateTime.Now; }
    }
}
