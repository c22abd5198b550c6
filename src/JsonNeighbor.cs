public class JsonNeighbor
{
	public string id;
	public string nickname;
	public string kind;
	public string nationality;
	public int level;
	public int fame_level;
	public string rank;
	public string[] prev_ranks;
	public bool is_npc;
	public int energy;
	public int? request_item_time;
	public int? send_free_gift_time;
	public int? send_back_gift_time;
	public string sticker;
	public string facebook_id;

	/// <summary>
	/// send_free_gift_time is the time left until the next free gift; none left means it may go.
	/// </summary>
	public bool isEnableSendGift
	{
		get { return send_free_gift_time == null || send_free_gift_time.Value <= 0; }
	}
}
