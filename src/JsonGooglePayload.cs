/// <summary>
/// A Google purchase record: order, product, status, payload, data and the buying user.
/// </summary>
public class JsonGooglePayload
{
	public string id;
	public string payload;
	public string user_id;
	public string order_id;
	public string product;
	public string status;
	public string data;
}
