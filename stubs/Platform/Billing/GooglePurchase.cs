// Stands in for the Google Play billing plugin: a purchase that the store consumed; none is ever made here.
public class GooglePurchase
{
	public string orderId;
	public string productId;
}
