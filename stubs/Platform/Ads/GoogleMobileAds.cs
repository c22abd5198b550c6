// Stands in for Google Mobile Ads: the banner size and ad request that src/ChartboostSDK/Defination.cs names; no ad is ever loaded.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
	}

	public class AdRequest
	{
	}
}
