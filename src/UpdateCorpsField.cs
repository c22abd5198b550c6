/*
 * Saves unit and obstacle positions for the corps field. Both arrays are kept in fields and sent
 * comma-joined. HandleResponse replaces force when present and runs returned events.
 */
using System.Collections;
using UT;

public class UpdateCorpsField : RPCRequest
{
    public Response response;
    public string[] unitPos;
    public string[] obstaclePos;

    public UpdateCorpsField(string[] playerUnitPos, string[] obstaclePos)
    {
        // The arrays are stored by reference, so later changes the caller makes to them show
        // through these fields.
        this.unitPos = playerUnitPos;
        this.obstaclePos = obstaclePos;

        uri = @"/api/update-corps-field";
        param["units"] = string.Join(",", playerUnitPos);
        // Example: ["a","b"] sends "a,b", and an empty array sends an empty string.
        param["obstacles"] = string.Join(",", obstaclePos);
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
        public JsonForce force;
        public JsonEvent[] events;
    }
}
