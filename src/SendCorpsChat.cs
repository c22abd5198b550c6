/*
 * Posts a message to corps chat. The returned chats stay in response. HandleResponse runs any
 * events, fires the coalition-chat statistics event and then yields once more.
 */
using System.Collections;
using UT;

public class SendCorpsChat : RPCRequest
{
    public Response response;

    public SendCorpsChat(string msg)
    {
        uri = "/api/send-corps-chat";
        param["msg"] = msg;
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
        
        // Fires even when response is null.
        StatisticsHelper.FireEvent_Coalition_Chat();
        yield return null;
    }

    public class Response
    {
        public JsonChatObj[] chats;
        public JsonEvent[] events;
    }
}
