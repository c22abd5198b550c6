/*
 * Uploads an error dump tagged with a version string. Parse and HandleResponse do nothing, so no
 * reply data reaches the client.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
public class ErrorReport : RPCRequest
{
    public ErrorReport(string version, string dump)
    {
        uri             = "/api/error-report";
        param["version"]= version;
        param["dump"]   = dump;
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
