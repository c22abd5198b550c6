/*
 * Sends the attendance request with no parameters and applies the reply. Once Parse has filled
 * response, HandleResponse replaces the client's force when present and waits on client.OnEvents
 * for any returned events.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

public class Attend : RPCRequest
{
    public Response response;

    public class Response
    {
        public JsonForce force;
        public JsonRewardType reward;
        public JsonEvent[] events;
    }

    public Attend()
        : base()
    {
        this.uri = "/api/attend";
    }

    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            // 체력 갱신
            if (this.response.force != null)
            {
                client.me.force = this.response.force;
            }

            // 이벤트 처리 (ex. 출석체크 했어요)
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
        // The coroutine always gets at least one step from this yield, even when response is null.
        yield return null;
    }
}
