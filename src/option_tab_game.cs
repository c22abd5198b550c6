/*
 * Handles the game-tab options. OnEnable copies the cloud, weather and tooltip settings into the
 * checkboxes. The check handlers write changes into PConf.Ins.Value and set changed, and OnDestroy
 * saves PConf only when changed is set. The hide-tooltip choice is kept apart, as a date string in
 * PlayerPrefs written on every destroy. The coupon button is hidden when the server config
 * disables coupons; the coupon, credit and wiki buttons open other pages.
 */
using UnityEngine;
using System;

public class option_tab_game : MonoBehaviour {
    /// <summary>
    /// PlayerPrefs key for the local date, formatted yyyy-MM-dd, on which unit tooltips were
    /// hidden.
    /// </summary>
    private const string PREFS_KEY_HIDE_TOOLTIP = "UNIT_TOOLTIPS_HIDE_DATE";

    public GameObject ParentObject;
    public UICheckbox Check_GameCloud;
    public UICheckbox Check_GameWeather;
    public UICheckbox Check_GameHideTooltip;

    public GameObject btnCoupon;

	bool changed = false;
	/// <summary>
	/// Last cloud value seen, so OnCheckGameCloud acts only on a real change.
	/// </summary>
	bool onPopupGameCloud = true;

	void Start () {
        if (!Util_ServerValue.IsEnableConfig("promotion_coupon_enabled", true))
        {
            UIHelper.SetActive(btnCoupon, false);
        }
    }
	
	void Update () {
		
	}

	void OnEnable() {
		onPopupGameCloud = PConf.Ins.Value.game_cloud;
		Check_GameCloud.isChecked = onPopupGameCloud;
		Check_GameWeather.isChecked = PConf.Ins.Value.game_weather;
		Check_GameHideTooltip.isChecked = ContentsConfig.hide_unit_tooltips;
        if (!Util_ServerValue.IsEnableConfig("promotion_coupon_enabled", true))
        {
            UIHelper.SetActive(btnCoupon, false);
        }
    }

	void OnDestroy() {
        UpdateUnitTooltipHideDate(Check_GameHideTooltip.isChecked);
		if (changed) {
			PConf.Ins.SaveOptions();
		}
	}


	/// <summary>
	/// Besides storing the value, this shows or hides the clouds panel at once.
	/// </summary>
	void OnCheckGameCloud(bool check) {
		if (check != onPopupGameCloud) {
			changed = true;
			if (DebugHelper.enableLog)Debug.Log( "OnCheckCloud : " + check );
			PConf.Ins.Value.game_cloud = check;
			onPopupGameCloud = check;
			Util.ShowCloudsPanel( check );
        }
    }

	/// <summary>
	/// Sets changed when the value differs, so a weather change alone is saved by SaveOptions in OnDestroy.
	/// </summary>
	void OnCheckGameWeather(bool check) {
		if (check != PConf.Ins.Value.game_weather) changed = true;
		if (DebugHelper.enableLog)Debug.Log( "OnCheckWeather : " + check );
		PConf.Ins.Value.game_weather = check;
    }

    void OnCheckGameHideTooltips( bool check )
    {

    }

	void OnResetCombat() {
	}

	void Request_ResetCombat( string combatID ) {
	}

    /// <summary>
    /// Returns true only when the stored date equals today's local date, so hiding lasts for the
    /// rest of that day. If it is set on one day, the next day's string differs and false is
    /// returned. With nothing stored, the fixed past default never matches.
    /// </summary>
    public static bool isHideUnitTooltips()
    {
        string sCurrentDate = System.DateTime.Now.ToString( "yyyy-MM-dd" );

        string sHideDate = PlayerPrefs.GetString( PREFS_KEY_HIDE_TOOLTIP, "2000-01-01" );

        if( sCurrentDate == sHideDate )
            return true;
        
        return false;
    }


    /// <summary>
    /// Writes today's date when hiding, or the fixed past default when not, so isHideUnitTooltips
    /// turns false again. ContentsConfig.hide_unit_tooltips is also set for the running session.
    /// </summary>
    public void UpdateUnitTooltipHideDate(bool hide)
    {
        ContentsConfig.hide_unit_tooltips = hide;

        string sKeyValue = null;

        if( hide == false )
            sKeyValue = "2000-01-01";
        else
            sKeyValue = System.DateTime.Now.ToString( "yyyy-MM-dd" );

        PlayerPrefs.SetString( PREFS_KEY_HIDE_TOOLTIP, sKeyValue );
    }

    /// <summary>
    /// The options dialog is destroyed before the coupon popup opens, so the two are never shown
    /// together.
    /// </summary>
    void OnCoupon()
    {
        Destroy( ParentObject );

        Helper.View.PopupCouponInputDialog();
    }

    void OnCredit()
    {
        Destroy( ParentObject );

        Helper.View.PopupCreditPageDialog();
    }

    void OnWiki()
    {
        Application.OpenURL( Util_ServerValue.GetConfig("wiki_page_link", "http://pocketplatoons.gamepedia.com/Pocket_Platoons_Wiki") );
    }
}
