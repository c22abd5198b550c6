using System;

public class JsonSocialRanking
{
	public string id;
	public JsonSocialRankingItem[] rankings;
	public string updated;
	public int cooltime;
	public string message;

	// When the ranking was received; cooltime counts from here.
	public DateTime create_time = DateTime.Now;
}
