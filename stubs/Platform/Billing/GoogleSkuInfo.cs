// Stands in for the Google Play billing plugin: a product's price as the store shows it; the store sends none here.
public class GoogleSkuInfo
{
	public string productId;
	public string price;
	public string price_currency_code;
}
