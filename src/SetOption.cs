/*
 * Sets one named option to a value on the server. Each part of the reply is applied only when
 * present: the account, then the reward, then events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;
public class SetOption : RPCRequest
{
    public Response response = null;

    public SetOption(string option, string value)
    {
        uri = "/api/set-option";
        param["option"] = option;
        param["value"] = value;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // Nothing is applied when the reply did not parse.
        if (response != null)
        {
            if (response.account != null)
            {
                UnityEngine.Debug.Log("update account");
                client.me.account = response.account;
            }
            if (response.reward != null)
                client.OnReward(response.reward);
            if (response.events != null)
                yield return client.StartCoroutine(client.OnEvents(response.events));
        }
    }

    public class Response
    {
        public JsonAccount     account;
        public JsonRewardType  reward;
        public JsonEvent[]     events;
    }
}
