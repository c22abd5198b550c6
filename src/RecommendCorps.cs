/*
 * Pages through recommended corps using a static offset that every instance shares. The
 * constructor sends the current offset, and each reply with a non-negative offset stores it for
 * the next request.
 */
using System.Collections;
using UT;

public class RecommendCorps : RPCRequest
{
    public Response response;
    public static int offset = 0;

    public RecommendCorps()
    {
        uri = "/api/recommend-corps";
        // The offset is read at construction, so a request built before an earlier reply has been
        // handled sends the older value.
        param["offset"] = offset.ToString();
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            // A negative offset leaves the stored value unchanged.
            if ((this.response.offset >= 0))
            {
                offset = this.response.offset;
            }

            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
        yield return null;
    }

    public class Response
    {
        public JsonCorpsRanking[] corps_result;
        public JsonEvent[] events;
        public int offset;
    }
}
