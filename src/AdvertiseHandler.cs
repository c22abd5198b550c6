/*
 * Adds ad playback to a UI button and passes ad-manager events back to it. The static factories
 * add the component, set up the button and call Initialize, which subscribes three handlers to
 * ADCAdManager; OnDestroy removes the same three. PerformButtonPressLogic stores an optional
 * coroutine callback and starts the zone's video, and OnVideoFinished later runs that callback
 * once. Counters kept in PlayerPrefs decide when the post-combat ad is attached and when the
 * forced-ad guide panel appears.
 */
using UnityEngine;
using System.Collections;

public class AdvertiseHandler : MonoBehaviour {
    public delegate IEnumerator CoDelegate(bool ad_shown);
    public UIImageButton button;

    public string zoneIdKey = "AdZone_FreeWarBonds";
    public bool _will_reward = true;

    private CoDelegate after_show_ad;


    /// <summary>
    /// 버튼에 AdvertiseHandler를 추가한다.
    /// </summary>
    public static AdvertiseHandler AdAttach(GameObject button)
    {
        AdvertiseHandler handler = button.AddComponent<AdvertiseHandler>();
        handler.zoneIdKey = "AdZone_FreeWarBonds";
        handler.button = button.GetComponent<UIImageButton>();
        handler.button.disabledSprite = "btn_barrackinfo_social_Disable";
        // The button stays disabled until an availability report for the zone turns it on through
        // UpdateReadyTexture.
        handler.button.isEnabled = false;
        
        var slicedSprite = button.GetComponentInChildren<UISlicedSprite>();
        if (slicedSprite)
            slicedSprite.spriteName = "btn_barrackinfo_social_Disable";
        else
        {
            var sprite = button.GetComponentInChildren<UISprite>();
            sprite.spriteName = "btn_barrackinfo_social_Disable";
        }

        handler.Initialize(true);

        return handler;
    }

    /// <summary>
    /// Returns null when no ad should be attached, so callers must check for null. When the counter
    /// is missing it is stored as 1, but the local value stays -1, so that call returns null. With
    /// advertise_after_combat at 3, the calls store 1, 2 and 3, and the third call resets the
    /// counter to 0 and attaches; after that, an ad is attached on every third call.
    /// </summary>
    public static AdvertiseHandler AdAttachAfterCombat(GameObject button)
    {
        //VIP 포인트 구입이나 인보 시작 보상으로 특정 값을 초과한 사용자는 전면광고가 나오지 않는다.
        if(500 <= Mode.abs_me.account.vip_point)
            return null;

        var combat_advertise_count = PlayerPrefs.GetInt("combat_advertise_count", -1);
        if (combat_advertise_count == -1)
        {
            PlayerPrefs.SetInt("combat_advertise_count", 1);
        }
        else
            PlayerPrefs.SetInt("combat_advertise_count", ++combat_advertise_count);
       
        if(combat_advertise_count < Util_ServerValue.advertise_after_combat)
            return null;
        else
        {
            PlayerPrefs.SetInt("combat_advertise_count", 0);
        }

        AdvertiseHandler handler = button.AddComponent<AdvertiseHandler>();
        handler.zoneIdKey = "AdZone_InsterstitialAfterBattle";
        handler.button = button.GetComponent<UIImageButton>();
        handler.button.disabledSprite = "btn_barrackinfo_social_Disable";
        handler._will_reward = false;

        // Passing false skips the immediate availability check, so the button's enabled state is
        // left as it is until an availability event arrives.
        handler.Initialize(false);

        return handler;
    }

    /// <summary>
    /// The counter is kept per user. The first call stores 5, which already meets
    /// CheckForcedViewCount's threshold of 5, so the guide panel appears at the first check; after
    /// the reset to 0, five more calls are needed.
    /// </summary>
    public static void AddForcedViewCount() 
    {
        string playerPrefsKey = Mode.abs_me.account.user_id + "_forced_view_ad_count";
        var forced_view_ad_count = PlayerPrefs.GetInt(playerPrefsKey, -1);
        if (forced_view_ad_count == -1)
        {
            PlayerPrefs.SetInt(playerPrefsKey, 5);
        }
        else
            PlayerPrefs.SetInt(playerPrefsKey, forced_view_ad_count+1);
    }

    public static void CheckForcedViewCount() 
    {
        string playerPrefsKey = Mode.abs_me.account.user_id + "_forced_view_ad_count";
        var forced_view_ad_count = PlayerPrefs.GetInt(playerPrefsKey, -1);
        if (forced_view_ad_count >= 5)
        {
            var text = LangConf.GetText("text_auto_advertise_alarm");
            Util.AddGuidePanel(text, "free_movie");

            PlayerPrefs.SetInt(playerPrefsKey, 0);
        }
    }

	// Use this for initialization
	public void Start () {
	
	}

    public void Initialize(bool will_reward)
    {
        ADCAdManager.AddOnAdAvailabilityChangeMethod(OnAvailabilityChange);
        ADCAdManager.AddOnVideoStartedMethod(OnVideoStarted);
        ADCAdManager.AddOnVideoFinishedMethod(OnVideoFinished);

        _will_reward = will_reward;
        if(will_reward)
            UpdateReadyTexture(ADCAdManager.IsVideoAvailableByZoneKey("AdZone_FreeWarBonds"));        
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 버튼을 누르면 쓰이는 로직
    /// </summary>
    public void PerformButtonPressLogic(bool will_reward, CoDelegate after_show=null)
    {
        // Rewarded ads are refused once the server-supplied show count reaches its max: the modal
        // is shown and neither the callback nor the ad is started. Non-rewarded shows count toward
        // the forced-view counter instead.
        if (will_reward)
        {
            int show_ad_count = Util_ServerValue.show_ad_count;
            int show_ad_max = Util_ServerValue.show_ad_max;
            if (show_ad_count >= show_ad_max)
            {
                Helper.View.Modal.ShowSimpleConfirm("text_advertise_over_max");
                return;
            }
        }

        else
            AddForcedViewCount();

        // Stored before the show call so that OnVideoFinished can find it when the ad ends.
        after_show_ad = after_show;
        
        ADCAdManager.ShowVideoAdByZoneKey(zoneIdKey, true, false);
    }

    // 광고가 어벨러블할 때 쓰인다.
    public void UpdateReadyTexture(bool availability)
    {
        if (availability)
        {
            button.isEnabled = true;
        }
        else
        {
            button.isEnabled = false;
        }
    }

    // 이벤트 핸들러 :: 광고의 와벨러블상태가 바뀌면 쓰인다.
    public void OnAvailabilityChange(bool availability, string zoneId)
    {
        // Events carry a zone id rather than a key, so the key is resolved to its id before
        // comparing; events for other zones are ignored.
        if(ADCAdManager.GetZoneIdByKey(zoneIdKey) == zoneId)
            UpdateReadyTexture(availability);
    }

    // 이벤트 핸들러 :: 광고가 시작할 때
    public void OnVideoStarted()
    {
        if (_will_reward)
            Util.ShowLoadingWait(true);
    }

    // 이벤트 핸들러 :: 광고가 끝날 때
    public void OnVideoFinished(bool ad_shown)
    {
        if (after_show_ad != null)
        {
            // The field is copied and cleared before the coroutine starts, so a repeated finished
            // event cannot run the same callback twice.
            CoDelegate after_show = after_show_ad;
            after_show_ad = null;
            Util.StartCoroutine(after_show(ad_shown));
        }
    }

    void OnDestroy()
    {
        ADCAdManager.RemoveOnAdAvailabilityChangeMethod(OnAvailabilityChange);
        ADCAdManager.RemoveOnVideoStartedMethod(OnVideoStarted);
        ADCAdManager.RemoveOnVideoFinishedMethod(OnVideoFinished);
    }
}
