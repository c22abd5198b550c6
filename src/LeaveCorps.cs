/*
 * Leaves the corps. HandleResponse replaces force when present, runs returned events, and then
 * fires the coalition-leave statistics event.
 */
using System.Collections;
using UT;

public class LeaveCorps : RPCRequest
{
    public Response response;

    public LeaveCorps()
    {
        uri = "/api/leave-corps";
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
        
        // Fires after the events finish, and also when response is null, so the statistic is
        // recorded for every reply that reaches this coroutine.
        StatisticsHelper.FireEvent_Coalition_Leave();
    }

    public class Response
    {
        public JsonForce force;
        public JsonEvent[] events;
    }
}
