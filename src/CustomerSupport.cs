/*
 * Submits a support message along with device and account details. The server reply is ignored,
 * because Parse reads nothing and HandleResponse ends at once.
 */
using System.Collections;
using UT;

public class CustomerSupport : RPCRequest
{
    public CustomerSupport(string email, string user_id, string category, string content, string client_version, string os_version, string device, int cash, string looted, string phone)
    {
        uri = "/api/customer-support";
        param["email"] = email;
        param["user_id"] = user_id;
        param["category"] = category;
        param["content"] = content;
        param["client_version"] = client_version;
        param["os_version"] = os_version;
        param["device"] = device;
        // cash is the only non-string argument and is sent as its decimal text, so 1200 becomes
        // "1200".
        param["cash"] = cash.ToString();
        param["looted"] = looted;
        param["phone"] = phone;
    }

    public override void Parse(System.Collections.Hashtable h)
    {

    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        yield break;
    }
}
