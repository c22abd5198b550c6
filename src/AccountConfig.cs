/*
 * Holds static UI timers and a purchase check, plus a CacheDate helper that keeps in PlayerPrefs
 * the last local date on which Save ran.
 */
using System;


public class AccountConfig
{
	public class CacheDate
	{
		public CacheDate(string _dateKey)
		{
			dateKey = _dateKey;
		}
		
		public bool IsNewDay()
		{
			string _today = DateTime.Now.ToString("yyyy-MM-dd");
			// With nothing stored, the default date differs from today, so IsNewDay stays true
			// until Save first runs.
			string _prevDay = UnityEngine.PlayerPrefs.GetString(dateKey, "2000-01-01");
			if(_today != _prevDay) {
				return true;
			}
			return false;
		}
		
		public void Save()
		{
			string _today = DateTime.Now.ToString("yyyy-MM-dd");
			UnityEngine.PlayerPrefs.SetString(dateKey, _today);
		}
		
		private string dateKey;
	}
	
	public static void Reset()
	{
		// Both guide popup timers keep their values here.
		AccountConfig.cashTwinkleDisableTime = 0f;
		AccountConfig.shopTwinkleDisableTime = 0f;
	}
	
	public static float cashTwinkleDisableTime;
	public static float shopTwinkleDisableTime;
	
	public static float cashGuidePopupDisableTime;
	public static float shopGuidePopupDisableTime;
	
	public static bool bought10plus10cash
	{ get {
			return Helper.View.HasPurchased("cash-1100") || 
					Helper.View.HasPurchased("com.iap.warstory.1100.event");
	} }
}
