/*
 * Reports play time to the server and applies the reply. Parse fills response from the decoded
 * table, and HandleResponse reads it, so it needs Parse to have run first. It replaces the
 * client's force, merges each returned mission into client.me.missions, and runs any returned
 * events as a nested coroutine before finishing.
 */
using System.Collections;
using UT;

public class AccumulatePlaytime : RPCRequest
{
    public Response response;

    public class Response
    {
        public JsonForce force;
        public JsonAchievement[] missions;
        public JsonEvent[] events;
    }

    public AccumulatePlaytime(string play_time)
        : base()
    {
        this.uri = "/api/accumulate-playtime";
        // play_time is sent exactly as given, with no formatting or checks here.
        this.param["play_time"] = play_time;
    }

    public override void Parse(Hashtable h)
    {
        UT.JSON.Loader.Parse(h, out this.response);
    }

    public override IEnumerator HandleResponse(RPCClient client)
    {
        if (this.response != null)
        {
            // 체력 갱신
            if (this.response.force != null)
            {
                client.me.force = this.response.force;
            }

            // 미션 갱신
            if (this.response.missions != null)
            {
                foreach (JsonAchievement jm in this.response.missions)
                {
                    // Missions are keyed by jm.id, and missions absent from the reply are not
                    // touched by this loop.
                    client.me.missions.update(jm.id, jm);
                }
            }

            // 이벤트 처리
            if (this.response.events != null)
            {
                yield return client.StartCoroutine(client.OnEvents(this.response.events));
            }
        }
        yield return null;
    }
}
