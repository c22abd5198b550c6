// A post the game can share on Facebook.
public class JsonFacebookShare
{
	public string id;
	public string title;
	public string description;
	public string link;
	/// <summary>
	/// Read from its own column and, like link, empty when that column is missing.
	/// </summary>
	public string link_evvovex;
	public string actionname;
	public string image;

	public JsonFacebookShare()
	{
	}

	/// <summary>
	/// The key under which JsonCollection keeps shares, ordered by id.
	/// </summary>
	public static string GetID(JsonFacebookShare m)
	{
		return m.id;
	}

	/// <summary>
	/// Reads one share row; each column but id gives an empty string when it is missing.
	/// </summary>
	public static JsonFacebookShare Parse(DictReader r)
	{
		var result = new JsonFacebookShare();
		r.Read("id", out result.id);
		r.Read("title", out result.title, string.Empty);
		r.Read("description", out result.description, string.Empty);
		r.Read("link", out result.link, string.Empty);
		r.Read("link_evvovex", out result.link_evvovex, string.Empty);
		r.Read("actionname", out result.actionname, string.Empty);
		r.Read("image", out result.image, string.Empty);
		return result;
	}
}
