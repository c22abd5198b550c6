/*
 * Calls the ping endpoint with no parameters. Parse and HandleResponse are empty, so no reply data
 * reaches the client.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
public class CheckPing : RPCRequest
{
    public Response response = null;

    public CheckPing()
    {
        uri        =  "/api/ping";
       
    }

    public override void Parse(Hashtable h)
    {
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }


	public class Response
	{
    }
}
