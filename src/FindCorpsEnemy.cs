/*
 * Requests a corps opponent. The reply carries both corps forces, the field, a random seed, force
 * and events. HandleResponse applies only force and events and leaves the rest in response for the
 * caller to read.
 */
using System.Collections;
using UT;

public class FindCorpsEnemy : RPCRequest
{
    public Response response;

    public FindCorpsEnemy(bool find_another)
    {
        uri = "/api/find-corps-enemy";
        // bool.ToString sends "True" or "False", capitalized.
        param["find_another"] = find_another.ToString();
    }

    public override void Parse(System.Collections.Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            if (this.response.force != null)
            {
                client.me.force = this.response.force;
            }
            
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
    }

    public class Response
    {
        public JsonCorpsForce my_corps_force;
        public JsonCorpsForce enemy_corps_force;
        public JsonCorpsField corps_field;
        public JsonForce force;
        public int random_seed;
        public JsonEvent[] events;
    }
}
