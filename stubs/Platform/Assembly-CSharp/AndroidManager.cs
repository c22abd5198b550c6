// Stands in for the phone's Android plugin: no store account, so no billing, no product prices and no push.
// Built into Assembly-CSharp beside BaseExternalAPICaller, whose handler hears its answers.
using System.Collections.Generic;

public class AndroidManager
{
	static readonly AndroidManager sInstance = new AndroidManager();

	public static AndroidManager Instance
	{
		get { return sInstance; }
	}

	// The store's prices; null, as no store answers here.
	public List<GoogleSkuInfo> _skuInfo;

	public void InitIABAndroid()
	{
		BaseExternalAPICaller.Answer("OnIABBillingSupported", false);
	}

	// No push service: no registration id ever comes back.
	public void RegisterPushNotification()
	{
	}

	public void UnregisterPushNotification()
	{
	}
}
