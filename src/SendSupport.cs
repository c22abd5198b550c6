/*
 * Sends support to a neighbor. SendSupport handles a single target, given either as a target
 * string or as map coordinates. BulkSendSupport sends several categories and targets at once as
 * comma-joined lists. Both handlers replace the force, store the returned neighbor and replay
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class SendSupport : RPCRequest
{
	public Response response;				
	public string neighborID;
	public string category;
	public string target;

	public SendSupport (string neighborID, string category, string target)
	{
		this.neighborID = neighborID;
		this.category = category;
		this.target = target;
		uri = "/api/send-support";
		param ["id"] = neighborID;
		param ["category"] = category;
		param ["target"] = target;
	}

	public SendSupport(string neighborID, string category, int x, int y)
	{
		this.neighborID = neighborID;
		this.category = category;
		uri = "/api/send-support";
		param ["id"] = neighborID;
		param ["category"] = category;
		// Coordinates go under "arg" as x and y separated by a space, e.g. x 5 and y 12 give "5
		// 12"; this form leaves target null and sends no "target".
		param ["arg"] = string.Format ("{0} {1}", x, y);
	}
	
	public override void Parse (Hashtable h)
	{		
		UT.JSON.Loader.Parse (h, out response);
	}
	
	public override IEnumerator HandleResponse (RPCClient client)
	{		
		if (response == null) yield break;
		client.me.force = response.force;
		// The reply is expected to carry the neighbor, whose record replaces the cached one by ID.
		client.me.neighbors.update (response.neighbor.id, response.neighbor);		
        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
	}
	
	public class Response
	{
		public JsonForce force;
		public JsonNeighbor neighbor;
		public JsonRewardType reward;
		public JsonEvent[] events;
	}
}

public class BulkSendSupport : RPCRequest
{
    public Response response;

    public BulkSendSupport(string neighborID, string[] category, string[] targets)
    {
        uri = "/api/bulk-send-support";
        param["id"] = neighborID;
        // The two lists are joined and sent independently, e.g. {"a","b"} and {"1","2"} give "a,b"
        // and "1,2"; nothing here checks that they have the same length.
        param["category"] = string.Join(",", category);
        param["targets"] = string.Join(",", targets);
    }

    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response == null) yield break;
        client.me.force = response.force;
        client.me.neighbors.update(response.neighbor.id, response.neighbor);
        if (response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
    }

    public class Response
    {
        public JsonForce force;
        public JsonNeighbor neighbor;
        public JsonRewardType reward;
        public JsonEvent[] events;
    }
}
