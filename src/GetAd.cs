/*
 * Fetches ads from a system endpoint into Response, which holds an Ad whose items each have a link
 * and an image string. HandleResponse applies nothing, so readers use response directly.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class GetAd : RPCRequest
{
    public Response response = null;

    public GetAd()
    {
        uri = "/sys/ad";
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }
	public class AdItem
	{
        public string url;
		public string image;
	}
	public class Ad
	{
        public AdItem[] items;
	}
	public class Response
	{
		public Ad ad;
	}
}
