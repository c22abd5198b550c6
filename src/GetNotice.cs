/*
 * Fetches notices from a system endpoint. Each notice has a title, content, created time, target
 * platforms and a language, all kept as received. HandleResponse applies nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class GetNotice : RPCRequest
{
    public Response response = null;

    public GetNotice()
    {
        uri = "/sys/notice";
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }
	public class Notice
	{
        public string title;
		public string content;
        public string created;
        public string[] platforms;
        public string lang;
	}
	public class Response
	{
		public Notice[] notices;
	}
}
