/*
 * Fetches corps chat messages with no parameters. The chats stay in response for the caller, while
 * HandleResponse runs returned events and then yields null once.
 */
using System.Collections;
using UT;

public class GetCorpsChat : RPCRequest
{
    public Response response;

    public GetCorpsChat()
    {
        uri = "/api/get-corps-chat";
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            if ( this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
        // This trailing yield gives one extra step even when response is null.
        yield return null;
    }

    public class Response
    {
        public JsonChatObj[] chats;
        public JsonEvent[] events;
    }
}
