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
}
