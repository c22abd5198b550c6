/*
 * Asks the server to send a message of a given category, optionally to a target user. It then
 * replaces the local account and force and runs events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

using Billing;
public class SendKakaoMsg : RPCRequest
{
    public Response response = null;
    public string userID;
    /// <summary>
    /// This category-only form leaves userID null and sends no target key.
    /// </summary>
    public SendKakaoMsg(string category)
    {
        uri = "/api/send-kakao-msg";
        param["category"] = category;
    }
    
    public SendKakaoMsg(string category, string userID)
    {
        this.userID = userID;
        uri = "/api/send-kakao-msg";
        param["category"] = category;
        param["target"] = userID;
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        // Returns before account or force are touched when nothing was parsed.
        if (response == null) yield break;
        // The account and force are applied; the reward in the response is left to the callers.
        client.me.account = response.account;
        client.me.force = response.force;
        if(response != null && response.events != null)
        {
            yield return client.StartCoroutine(client.OnEvents(response.events));
        }
        yield break;
    }

    public class Response
    {
        public JsonAccount     account;
        public JsonForce       force;
        public JsonRewardType  reward;
        public JsonEvent[]     events;

    }
}
