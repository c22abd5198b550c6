/*
 * Asks the server for an enemy, sending a seed as a decimal string. It then replaces the local
 * force, passes the reward to the client and runs any events.
 */
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class FindEnemy : RPCRequest
{
    public Response response = null;

    public FindEnemy(int seed)
    {
        uri = "/api/find-enemy";
        param["seed"] = seed.ToString();
    }

    public override void Parse(Hashtable h)
    {
        Loader.Parse(h, out response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (response != null)
        {
            client.me.force = response.force;
            client.OnReward(response.reward);
            if(response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(response.events));
            }
        }
	}
    public class Response
    {
        public JsonForce        force;
        /// <summary>
        /// Parse fills enemy_force, but HandleResponse does not apply it; it stays readable on
        /// response.
        /// </summary>
        public JsonForce        enemy_force;
        public JsonRewardType   reward;
        public JsonEvent[]      events;
    }
}
