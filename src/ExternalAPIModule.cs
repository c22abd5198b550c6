/*
 * Connects native SNS login, friend-list, device-info and in-app billing callbacks to game state,
 * keeping most of that state in static fields that any code can read. The native side reports each
 * outcome as a short string such as "complete" or "error" to the virtual On* handlers. These
 * handlers log the message, show message boxes and start coroutines for logout, unregister and
 * friend parsing. Friends live in two dictionaries: registered friends are rebuilt lazily from the
 * player's neighbors by OrganizeRegisteredFriends whenever a dirty flag is set, and SNS friends
 * are filled from the Kakao friend JSON or the Facebook Graph API response. Facebook requests are
 * serialized by static waiting flags and throttled by a timestamp, and billing callbacks forward
 * to SecureBilling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Kakao;
using UT.JSON;
using static Delegate;
using Facebook;

public class ExternalAPIModule : MonoBehaviour {

    /// <summary>
    /// Set true only when OnAPI receives "guest"; OnLogout and OnUnregister clear it whatever
    /// message they get.
    /// </summary>
    public static bool IsGuest                                  = false;
    /// <summary>
    /// Reset by AfterLoginComplete and set true by CO_OnFriendsResult once the RPC client has the
    /// player's force loaded.
    /// </summary>
    public static bool IsForceLoaded                            = false;
    public static string RefToken                               = string.Empty;
    public static string AccToken                               = string.Empty;
    /// <summary>
    /// Created by OnMeResult with the SNS id, or by FBMECallback if still null; GetMyName and
    /// GetFriendName read its nickname.
    /// </summary>
    public static JsonLocalUser mExtUser                        = null;
    private static GameObject s_gameObject                      = null;
    /// <summary>
    /// Started is set at the beginning of CO_OnFriendsResult, Completed only after both friend
    /// lists parsed; AfterLoginComplete resets both.
    /// </summary>
    public static bool FriendProcessStarted                     = false;
    public static bool FriendProcessCompleted                   = false;
    public static string jsonStringMe                           = string.Empty;
    public static string jsonStringFriends                      = string.Empty;
    /// <summary>
    /// Keys differ by source: CO_OnFriendsResult keys entries by facebook_id, while
    /// OrganizeRegisteredFriends rebuilds it keyed by neighbor id.
    /// </summary>
    private static Dictionary<string, ExternalFriendInfo> mRegisteredFriends = new Dictionary<string, ExternalFriendInfo>();
    /// <summary>
    /// Keyed by facebook_id from Kakao or Graph responses, and may also hold the "request_friends"
    /// placeholder added by RequestFacebookFriends.
    /// </summary>
    private static Dictionary<string, ExternalFriendInfo> mSNSFriends        = new Dictionary<string, ExternalFriendInfo>();

    /// <summary>
    /// These four are filled by OnDeviceInfo from "KEY|value" messages; GCM_REGID also feeds
    /// GetDeviceTokens.
    /// </summary>
    public static string GCM_REGID                              = string.Empty;
    public static string DEVICE_NAME                            = string.Empty;
    public static string ANDROID_VERSION                        = string.Empty;
    public static string PHONE_NUMBER                           = string.Empty;

    private bool mInit                                          = false;
    /// <summary>
    /// Written by OnIABBillingSupported each time the store reports billing support.
    /// </summary>
    public static bool isBillingSupported                       = false;

    /// <summary>
    /// When set, its login button handler is driven by OnMeResult and OnDirectPlay, and its click
    /// is re-enabled after errors.
    /// </summary>
    public static _modal_login_facebook mLoginFB                = null;

    public delegate void FacebookIDQueryResult(string fid);

    /// <summary>
    /// True between the FB.Login call and its callback.
    /// </summary>
    private static bool isWaitingForLoginResult = false;
    /// <summary>
    /// Set just before the friends FB.API call and cleared first thing in FBFriendsCallback;
    /// RequestFacebookFriends returns early while it is set.
    /// </summary>
    private static bool isWaitingFBFriendListResponse = false;          //중복 api 호출 방지
    /// <summary>
    /// Makes RequestFacebookAccountInfo calls run one at a time: each waits until the previous
    /// callback clears it.
    /// </summary>
    private static bool isWaitingFBMEResponse = false;
    /// <summary>
    /// Dirty flag for the registered-friend list; starting true makes the first lookup rebuild it
    /// from neighbors.
    /// </summary>
    private static bool needToReOrganizeFriendList = true;
	/// <summary>
	/// Starting one hour in the past lets the first friend request pass the throttle whenever the
	/// configured interval is 60 minutes or less.
	/// </summary>
	private static DateTime last_fb_friends_update_time = DateTime.Now.AddHours (-1);
    /// <summary>
    /// Empty form-data dictionary passed with the friends Graph request.
    /// </summary>
    private static Dictionary<string, string> ret = new Dictionary<string, string>();

    /// <summary>
    /// Adds and registers the component only when the object lacks one; a component added here runs
    /// Start later, which registers it again.
    /// </summary>
    public static void Create(GameObject go) {
        s_gameObject = go;
        ExternalAPIModule component = go.GetComponent<ExternalAPIModule>();
        if (null == component) {
            component = go.AddComponent<ExternalAPIModule>();
            BaseExternalAPICaller.RegisterHandler(component);
        }
    }

    /// <summary>
    /// Registering after Init lets native callbacks reach this instance.
    /// </summary>
    void Start() {
        this.Init();
        BaseExternalAPICaller.RegisterHandler(this);
    }

    /// <summary>
    /// Always three slots, only the first filled; concatenating with string.Empty turns a null
    /// GCM_REGID into "".
    /// </summary>
    public static string[] GetDeviceTokens() {
        string[] tokens = new string[3];
        tokens[0] = string.Empty + GCM_REGID;
        tokens[1] = string.Empty;
        tokens[2] = string.Empty;
        return tokens;
    }

    void Init() {
        if (!mInit) {
            mInit = true;
        }
    }
    void OnEnable() {
    }

    void Update() {

    }

    /// <summary>
    /// Re-enables the login dialog's button after a failure so the user can try again.
    /// </summary>
    public static void ResetFENVEVIALoginButton() {
        if (null != mLoginFB) {
            mLoginFB.mEnableClick = true;
        }
    }

    /// <summary>
    /// Every message is logged; only "guest" changes state.
    /// </summary>
    public virtual void OnAPI(string msg) {
        Log.Print("OnAPI():" + msg);
        if ("true" == msg) {
        }
        else if ("guest" == msg) {
            IsGuest = true;
        }
    }

    /// <summary>
    /// Drops friend state from any previous session before CallMe asks the native side for the
    /// user's profile, which comes back through OnMeResult.
    /// </summary>
    public static void AfterLoginComplete() {
        IsForceLoaded = false;
        mSNSFriends.Clear();
        mRegisteredFriends.Clear();
        FriendProcessStarted = false;
        FriendProcessCompleted = false;

        BaseExternalAPICaller.CallMe();
        if (null != s_gameObject) {
        }
    }
    /// <summary>
    /// Polls every 0.25 s until the API reports ready, giving up for guests, then calls CallFriends
    /// every 5 s until CO_OnFriendsResult sets FriendProcessStarted.
    /// </summary>
    static IEnumerator CO_CheckFriends() {
        while (true) {

            if (IsGuest) {
                yield break;
            }

            if (BaseExternalAPICaller.APIStatus()) {
                break;
            }
            yield return new WaitForSeconds(0.25f);
        }

        while (!FriendProcessStarted) {
            BaseExternalAPICaller.CallFriends();
            yield return new WaitForSeconds(5.0f);
        }
    }

    /// <summary>
    /// "complete" starts the post-login steps; "error" logs out the native session, shows a message
    /// chosen by use_pubgame_market with a " : Login" suffix, and re-enables the button. Other
    /// messages are only logged, and exceptions are logged only when DebugHelper.enableLog is on.
    /// </summary>
    public virtual void OnLogin(string msg) {
        try {
            Log.Print("OnLogin():" + msg);
            if (msg == "complete") {
                AfterLoginComplete();
            }
            else if (msg == "error") {
				BaseExternalAPICaller.CallLogout();
                if (ContentsConfig.use_pubgame_market)
                    Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_login_error_pubgame") + " : Login");
                else Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_login_error") + " : Login");
                ResetFENVEVIALoginButton();
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Same flow as OnLogin; only the " : LoginGuest" suffix in the error text differs.
    /// </summary>
    public virtual void OnLoginGuest(string msg) {
        try {
            Log.Print("OnLoginGuest():" + msg);
            if (msg == "complete") {
                AfterLoginComplete();
            }
            else if (msg == "error") {
				BaseExternalAPICaller.CallLogout();
                if (ContentsConfig.use_pubgame_market)
                    Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_login_error_pubgame") + " : LoginGuest");
                else Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_login_error") + " : LoginGuest");
                ResetFENVEVIALoginButton();
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Only "complete" runs the logout coroutine, but IsGuest is cleared for every message, errors
    /// included.
    /// </summary>
    public virtual void OnLogout(string msg) {
        try {
            Log.Print("OnLogout():" + msg);
            if (msg == "complete") {
                StartCoroutine(CO_OnLogout("Logout..."));
            } else if (msg == "error") {
                Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_error") + " : Logout");
            }
            IsGuest = false;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// The two try blocks are separate so that a failure while resetting state still hides the
    /// spinner and reopens the login dialog after the 1.25 s wait.
    /// </summary>
    IEnumerator CO_OnLogout(string title) {

        try {
            Mode.InitState();
            WarcloudApp.Main.Script.ClearBasecamp();
            Util.ShowLoadingWait(true, title);
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        yield return new WaitForSeconds(1.25f);

        try {
            Util.ShowLoadingWait(false);
            WarcloudApp.Main.Script.ShowLoginDialog(true);
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }

    /// <summary>
    /// Mirrors OnLogout but runs the unregister coroutine, which deletes data before logging out.
    /// </summary>
    public virtual void OnUnregister(string msg) {
        try {
            Log.Print("OnUnregister():" + msg);
            if( msg == "complete" )
            {
                StartCoroutine(CO_OnUnregister());
            } else if (msg == "error") {
                Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_error") + " : Unregister");
            }
            IsGuest = false;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Removes local combat saves and sends DeleteForce for the current user, waits one frame, then
    /// runs the logout flow; an exception here is caught, so logout still follows.
    /// </summary>
    IEnumerator CO_OnUnregister() {
        try {
            CombatSimulator.RemoveAllSaves();

            Util.RPC_Send(new DeleteForce(Mode.me.account.user_id));
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        yield return null;

        try {
            StartCoroutine(CO_OnLogout("Kakao Talk Unregister"));
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    
    /// <summary>
    /// Only "error" is handled, with a message and a button reset.
    /// </summary>
    public virtual void OnMe(string msg) {
        try {
            Log.Print("OnMe():" + msg);
            if (msg == "error") {
                Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_error"));
                ResetFENVEVIALoginButton();
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// With use_pubgame_market the id gets a "p" prefix before any use, so "123" becomes "p123" for
    /// both the button handler and the guest_convert dialog. mExtUser is replaced outright,
    /// dropping any Facebook fields set earlier.
    /// </summary>
    public virtual void OnMeResult(String myid) {
        if (ContentsConfig.use_pubgame_market)
            myid = "p" + myid;
        try {
            mExtUser = new JsonLocalUser();
            mExtUser.user_id = myid;
            _LoginButtonHandler hld;

            if( null != mLoginFB )
            {
                hld = mLoginFB.Button_Login.GetComponent<_LoginButtonHandler>();
                if( hld != null )
                {
                    hld.id = mExtUser.user_id;
                    // Starts the handler's OnClick coroutine with (true, false), the reverse of
                    // the flags OnDirectPlay passes.
                    StartCoroutine(hld.OnClick( true, false));
                }
            } 
            // An open guest_convert dialog also receives the id through SendMessage.
            ObjectTag guestConvert = ObjectTag.Find(ObjectType.Dialog, "guest_convert");
            if (guestConvert != null) {
                guestConvert.gameObject.SendMessage("OnMeResult", myid);
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Same path as OnMeResult but without an id: the handler gets (false, true) and the dialog
    /// gets an empty string.
    /// </summary>
    public virtual void OnDirectPlay() {
        try {
            _LoginButtonHandler hld = null;
            if (null != mLoginFB) {
                hld = mLoginFB.Button_Login.GetComponent<_LoginButtonHandler>();
                if (hld != null) {
                    StartCoroutine(hld.OnClick(false, true));
                }
            } 
            ObjectTag guestConvert = ObjectTag.Find(ObjectType.Dialog, "guest_convert");
            if (guestConvert != null) {
                guestConvert.gameObject.SendMessage("OnMeResult", string.Empty);
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Only "error" is handled; the result itself arrives through OnFriendsResult.
    /// </summary>
    public virtual void OnFriends(string msg) {
        try {
            Log.Print("OnFriends():" + msg);
            if (msg == "error") {
                Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_error") + " : Friends");
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Parsing runs in a coroutine so it can then wait for the RPC connection.
    /// </summary>
    public virtual void OnFriendsResult(string json) {
        try {
            Log.Print("OnFriendsResult():" + json);
            StartCoroutine(CO_OnFriendsResult(json));
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }

    IEnumerator CO_OnFriendsResult(string json) {
        try {
            // Set before parsing, so CO_CheckFriends stops retrying even if the parse below
            // throws.
            FriendProcessStarted = true;
            jsonStringFriends = json;
            mRegisteredFriends.Clear();
            mSNSFriends.Clear();
            JsonFriends friends = null;
            // If the parse leaves friends null, reading app_friends_info throws; the catch logs it
            // and FriendProcessCompleted stays false.
            Kakao.JSON.Loader.Parse( UT.JSON.Parser.ParseJSON(json), out friends);
            int idx = 0;
            string[] appfriends = new string[friends.app_friends_info.Length];
            foreach (JsonFriend jf in friends.app_friends_info) {
                // App friends go into the registered list with appfriend true and other friends
                // into the SNS list, both keyed by facebook_id; a repeated id overwrites the
                // earlier entry.
                AddFriendInfo(true, jf, mRegisteredFriends);
                appfriends[idx++] = string.Empty + jf.facebook_id;
            }
            foreach (JsonFriend jf in friends.friends_info) {
                AddFriendInfo(false, jf, mSNSFriends);
            }
            FriendProcessCompleted = true;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        // The do-while waits at least one 0.1 s step, then keeps waiting until the RPC client, its
        // me and its force all exist.
        do {
            yield return new WaitForSeconds(0.1f);
        } while (null == Util.RPC || Util.RPC.me == null || Util.RPC.me.force == null);
        // A further 0.5 s pause before marking the force as loaded.
        yield return new WaitForSeconds(0.5f);
        try {
            if (!IsForceLoaded) {
                IsForceLoaded = true;
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }

    /// <summary>
    /// Only "error" shows a message; other results are logged.
    /// </summary>
    public virtual void OnSendmessage(string msg) {
        try {
            Log.Print("OnSendmessage():" + msg);
            if (msg == "error") {
                Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_error"));
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Shows a confirmation on "complete" and the error text on "error".
    /// </summary>
    public virtual void OnSendStory(string msg) {
        try {
            Log.Print("OnSendStory():" + msg);
            if (msg == "complete") {
                Util.ShowMessageBox(LangConf.GetText("text_kakao_story_complete"));
            } else if (msg == "error") {
                Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_error") + " : " + msg);
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// "complete" needs no action here; only "error" shows a message.
    /// </summary>
    public virtual void OnSendPayment(string msg) {
        try {
            Log.Print("OnSendPayment():" + msg);
            if (msg == "complete") {
            } else if (msg == "error") {
                Util.ShowMessageBox(LangConf.GetText("text_kakaotalk_error") + " : " + msg);
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Errors during the KakaoLogin, Title and ServerLogin phases are only logged.
    /// STATUS_INVALID_GRANT opens an error dialog whose close callback runs the logout coroutine
    /// with that text as the spinner title, and any other code is shown raw.
    /// </summary>
    public virtual void OnError(string err) {
        try {
            Log.Print("OnError():" + err);
            if (WarcloudApp.Main.Script.phase == _Main.Phase.KakaoLogin) {
                return;
            }
            if (_Main.Phase.Title == WarcloudApp.Main.Script.phase) {
                return;
            }
            if (_Main.Phase.ServerLogin == WarcloudApp.Main.Script.phase) {
                return;
            }
            if (err== "STATUS_INVALID_GRANT") {
                Helper.View.Modal.ShowErrorDialog("KakaoTalk Error", "text_kakaotalk_invalid_grant" , string.Empty, ((_modal_common_Anchor _comp)=>{
					Util.StartCoroutine(CO_OnLogout(LangConf.GetText("text_kakaotalk_invalid_grant")));
				}));
            } else {
                Util.ShowMessageBox("KakaoTalk Error : " + err);
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }

    /// <summary>
    /// Upserts by facebook_id: an existing entry is updated in place, so other holders of that
    /// object see the new data, while a new id adds an entry. A null jf is ignored, and a null id
    /// makes ContainsKey throw ArgumentNullException, which is caught and logged. Adding id "f1"
    /// with false and then true leaves one entry with appfriend true.
    /// </summary>
    public static void AddFriendInfo(bool appfriend, JsonFriend jf, Dictionary<string, ExternalFriendInfo> friends) {
        try {
            if (jf == null) {
                return;
            }

            string key = jf.facebook_id;
            if (friends.ContainsKey(key)) {
                friends[key].mJsonFriend = jf;
                friends[key].appfriend = appfriend;
                return;
            }

            var info = new ExternalFriendInfo();
            info.key = key;
            info.mJsonFriend = jf;
            info.appfriend = appfriend;
            friends.Add(info.key, info);
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Keys by neighbor id rather than facebook id, and stores a fresh JsonFriend holding only the
    /// facebook id. It returns null when the id is already present, so callers only get newly
    /// created entries.
    /// </summary>
    public static ExternalFriendInfo AddFriendInfo(JsonNeighbor jn) {
       Debug.Log ("jn "+jn.id);
        try {
            if (jn == null || mRegisteredFriends == null) {
                return null;
            }

            if (mRegisteredFriends.ContainsKey(jn.id)) {
                return null;
            }

            var info = new ExternalFriendInfo();
            info.key = jn.id;
            info.appfriend = true;
            info.mJsonFriend = new JsonFriend();
            info.mJsonFriend.facebook_id = jn.facebook_id;
            mRegisteredFriends.Add(info.key, info);
            return info;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Lists keys of registered entries that have friend data; after a rebuild these are neighbor
    /// ids. It does not call OrganizeRegisteredFriends, so the list may be stale.
    /// </summary>
    public static string[] AppFriends {
        get {
            try {
                var found = new List<string>();
                foreach (var info in mRegisteredFriends.Values) {
                    if (info.mJsonFriend != null) {
                        found.Add(info.key);
                    }
                }
                return found.ToArray();
            } catch (Exception e) {
                if (DebugHelper.enableLog) {
                    Debug.LogError(e.Message);
                }
            }
            return new string[0];
        }
    }
    /// <summary>
    /// Also removes the "request_friends" placeholder until RequestFacebookFriends adds it back.
    /// </summary>
    public static void ClearSNSFriends() {
        mSNSFriends.Clear();
    }
    public static bool IsSNSFriend(string key) {
        return mSNSFriends.ContainsKey(key);
    }
    public static ExternalFriendInfo GetFriendInfoFromSNSList(string key) {
        if (mSNSFriends.ContainsKey(key)) {
            return mSNSFriends[key];
        }
        return null;
    }
    /// <summary>
    /// Checks registered friends before SNS friends and does not trigger a rebuild.
    /// </summary>
    public static ExternalFriendInfo GetFriendInfo(string key) {
        try {
            if (mRegisteredFriends.ContainsKey(key)) {
                return mRegisteredFriends[key];
            }
            if (mSNSFriends.ContainsKey(key)) {
                return mSNSFriends[key];
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return null;
    }
    /// <summary>
    /// Rebuilds if dirty, then checks the logged-in user, then a registered friend with a non-empty
    /// nickname, then the SNS entry, whose nickname may be null; otherwise returns "".
    /// </summary>
    public static string GetFriendName(string key) {
        OrganizeRegisteredFriends();

        try {
            if (mExtUser != null && mExtUser.user_id == key)
                return mExtUser.nickname;
            if (mRegisteredFriends.ContainsKey(key) && !string.IsNullOrEmpty(mRegisteredFriends[key].nickname))
                return mRegisteredFriends[key].nickname;
            if (mSNSFriends.ContainsKey(key))
                return mSNSFriends[key].nickname;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// Rebuilds first, so the answer reflects the current neighbor list.
    /// </summary>
    public static bool IsRegisteredFriend(string key) {
        OrganizeRegisteredFriends();

        try {
            if (mRegisteredFriends.ContainsKey(key)) {
                return true;
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return false;
    }

    /// <summary>
    /// Does not mark the list dirty; the next rebuild from neighbors adds the key back if it is
    /// still a neighbor.
    /// </summary>
    public static void RemoveRegisteredFriend(string key) {
        mRegisteredFriends.Remove(key);
    }

    /// <summary>
    /// Linear scan over values; entries are always stored under their own key, so this finds the
    /// same entry as a direct lookup.
    /// </summary>
    public static ExternalFriendInfo GetRegisteredFriend(string key) {
        OrganizeRegisteredFriends();

        try {
            foreach (ExternalFriendInfo friend in mRegisteredFriends.Values) {
                if (friend.key == key) {
                    return friend;
                }
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first match in dictionary order, and only entries that have friend data can
    /// match.
    /// </summary>
    public static ExternalFriendInfo GetRegisteredFriendByFBID(string key) {
        OrganizeRegisteredFriends();
     
        try {
            foreach (ExternalFriendInfo friend in mRegisteredFriends.Values) {
                if ( friend.mJsonFriend != null && friend.mJsonFriend.facebook_id == key) {
                    return friend;
                }
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Like GetRegisteredFriendByFBID but without rebuilding first.
    /// </summary>
    public static bool IsRegisteredFriendByFBID(string key) {
        try {
            foreach (ExternalFriendInfo friend in mRegisteredFriends.Values) {
                if (friend.mJsonFriend != null && friend.mJsonFriend.facebook_id == key) {
                    return true;
                }
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return false;
    }

    /// <summary>
    /// Prefers the external user's nickname, which may still be null before Facebook data arrives,
    /// and falls back to Mode.forcename when no external user exists.
    /// </summary>
    public static string GetMyName() {
        try {
            if (mExtUser != null) {
                return mExtUser.nickname;
            }
            return Mode.forcename;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Rebuilds first, so the registered count reflects the current neighbors.
    /// </summary>
    public static int GetFriendsCount(bool isAppFriend) {
        OrganizeRegisteredFriends();
        try {
            if (isAppFriend) {
                return mRegisteredFriends.Count;
            }
            return mSNSFriends.Count;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return 0;
    }
    /// <summary>
    /// Returns copies of the value collections in dictionary order without rebuilding; changes to
    /// the array do not touch the dictionaries.
    /// </summary>
    public static ExternalFriendInfo[] GetFriendInfo(bool isAppFriend) {
        try {
            if (isAppFriend) {
                ExternalFriendInfo[] list = new ExternalFriendInfo[mRegisteredFriends.Count];
                mRegisteredFriends.Values.CopyTo(list, 0);
                return list;
            }
            ExternalFriendInfo[] fl = new ExternalFriendInfo[mSNSFriends.Count];
            mSNSFriends.Values.CopyTo(fl, 0);
            return fl;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        return new ExternalFriendInfo[0];
    }
    // android
    public virtual void OnDeviceInfo(string info) {
        try {
            Log.Print("OnDeviceInfo():" + info);
            if (string.IsNullOrEmpty(info)) {
                return;
            }
            string[] tempStr = info.Split(new Char[] { '|' });
            if (tempStr.Length != 2) return;
            if (tempStr[0].CompareTo("REGID") == 0) {
                GCM_REGID = tempStr[1];
            }
            else if (tempStr[0].CompareTo("DEVICE") == 0) {
                DEVICE_NAME = tempStr[1];
            }
            else if (tempStr[0].CompareTo("VERSION") == 0) {
                ANDROID_VERSION = tempStr[1];
            }
            else if (tempStr[0].CompareTo("PHONENUMBER") == 0) {
                PHONE_NUMBER = tempStr[1];
            }
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }
    /// <summary>
    /// Waits 2 s before asking the Android manager to initialise billing again.
    /// </summary>
    IEnumerator CO_RetryInitIABAndroid() {
        yield return new WaitForSeconds(2.0f);
        if (AndroidManager.Instance != null) {
            AndroidManager.Instance.InitIABAndroid();
        }
    }
    // google
    void OnIABBillingSupported(bool isSupported) 
    {
        // Each false report schedules one more retry, so retries continue as long as billing keeps
        // being reported unsupported.
        SecureBilling.BillingLog("OnIABBillingSupported : "+isSupported);
        try {
            isBillingSupported = isSupported;
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
        if(!isSupported) {
            Debug.LogError("iab billing supported fail. retry");
            StartCoroutine(CO_RetryInitIABAndroid());
        }
    }

    /// <summary>
    /// Passes straight through to SecureBilling.
    /// </summary>
    public static void PreBillingProcess() {
        SecureBilling.PreBillingProcess();
    }

    /// <summary>
    /// Hands the store's purchase table to SecureBilling for order confirmation; exceptions are
    /// only logged.
    /// </summary>
    void OnIABPurchaseSucceeded(System.Collections.Hashtable h)
    {
        SecureBilling.BillingLog("OnIABPurchaseSucceeded");
        try {
            SecureBilling.confirmGoogleOrder(h);
        } catch (Exception e) {
            if (DebugHelper.enableLog) {
                Debug.LogError(e.Message);
            }
        }
    }

    /// <summary>
    /// Cancels the pending payload and clears the charge-in-progress flag so the cash dialog can
    /// start another purchase.
    /// </summary>
    void OnIABPurchaseCancelled(string error)
    {
        SecureBilling.BillingLog("OnIABPurchaseCancelled");
        SecureBilling.cancelGooglePayload(SecureBilling.currentGooglePayload);
        _modal_cash_charge_Anchor.cashChargeInProgress = false;
    }

    /// <summary>
    /// Same cleanup as a cancelled purchase.
    /// </summary>
    void OnIABPurchaseFailed(string error)
    {
        SecureBilling.BillingLog("OnIABPurchaseFailed");
        SecureBilling.cancelGooglePayload(SecureBilling.currentGooglePayload);
        _modal_cash_charge_Anchor.cashChargeInProgress = false;
    }

    /// <summary>
    /// Packs orderId and productId into a table so the order loader can build the order the cash
    /// dialog updates, then passes the order id to purchaseGoogle.
    /// </summary>
    void OnIABConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        SecureBilling.BillingLog("OnIABConsumePurchaseSucceeded");
        //consumption of purchased is done
        System.Collections.Hashtable h = new System.Collections.Hashtable();
        h.Add("orderId", purchase.orderId);
        h.Add("productId", purchase.productId);
        Billing.GooglePlay.JsonOrder order;
        Billing.GooglePlay.JSON.Loader.Parse(h, out order);
        _modal_cash_charge_Anchor.UpdateBillingOrder(order);

        SecureBilling.purchaseGoogle(purchase.orderId);
    }

    /// <summary>
    /// Only logged; no state changes.
    /// </summary>
    void OnIABConsumePurchaseFailedEvent(string error)
    {
        SecureBilling.BillingLog("OnIABConsumePurchaseFailed");
    }



    /// <summary>
    /// Guests are refused unless server config enable_guest_facebook_login is true (default false):
    /// a convert-account dialog opens and resultDelegate is never called. When already logged in,
    /// the delegate gets an FBResult with empty text and no refresh runs.
    /// </summary>
    public static void FacebookLogin(FacebookDelegate resultDelegate) {
        if (Util.isGuestLogin() && !Util_ServerValue.IsEnableConfig("enable_guest_facebook_login", false)) {
            if (ContentsConfig.use_pubgame_market) {
                Helper.View.Modal.ShowConvertAccount("text_not_allowed_to_login_facebook_in_guestmode_pubgame");
            } else {
                Helper.View.Modal.ShowConvertAccount("text_not_allowed_to_login_facebook_in_guestmode");
            }
            return;
        }

        if(!FB.IsLoggedIn) {
            isWaitingForLoginResult = true;
            // The permission list comes from server config, with the shown string as default; the
            // callback runs on success and on failure.
            FB.Login(Util_ServerValue.GetConfig("facebook_permission", "email,publish_actions,user_friends,user_photos"), delegate(FBResult result) {
                isWaitingForLoginResult = false;
                // Moving the timer an hour back lets the friend request below pass the throttle.
                last_fb_friends_update_time = DateTime.Now.AddHours (-1);
                if(string.IsNullOrEmpty(result.Error)) {
                    RequestFacebookME();
                    Util.StartCoroutine(RequestFacebookFriends(false));
                    StatisticsHelper.SetLoginFacebook();
                    StatisticsHelper.FireEvent_Facebook_Login();
                }

                // resultDelegate runs for both outcomes; an exception it throws is caught and
                // logged.
                try {
                    if(resultDelegate != null) {
                        resultDelegate(result);
                    }
                } catch (Exception) {
                    Debug.LogError("resultDelegate error. it may be a dangling pointer?");
                }
            });
        } else {
            if(resultDelegate != null) {
                resultDelegate(new FBResult("", null));
            }
        }
    }
    /// <summary>
    /// Marks the registered list for a rebuild on the next lookup that calls
    /// OrganizeRegisteredFriends.
    /// </summary>
    public static void SetFriendListDirty() {
        needToReOrganizeFriendList = true;
    }

	/// <summary>
	/// Lets the next RequestFacebookFriends call pass the throttle, assuming an interval of 60
	/// minutes or less.
	/// </summary>
	public static void ResetFBFriendsUpdateTimer() {
		last_fb_friends_update_time = DateTime.Now.AddHours (-1);
	}

    /// <summary>
    /// Rebuilds registered friends from the player's neighbors while keeping Facebook data already
    /// fetched. The flag is cleared first, so a second call does nothing until something marks it
    /// dirty again. With no neighbors loaded, the list ends up empty.
    /// </summary>
    public static void OrganizeRegisteredFriends() {
        if (!needToReOrganizeFriendList) return;
        needToReOrganizeFriendList = false;

        //refresh friend lists
        Dictionary<string, JsonFriend> definedFaceBookinfo = new Dictionary<string, JsonFriend>();
        // Indexes current friend data by facebook id, skipping entries without an id; the first
        // entry for an id wins.
        foreach (ExternalFriendInfo efi in mRegisteredFriends.Values) {
            if (efi.mJsonFriend == null) {
                continue;
            }
            if (string.IsNullOrEmpty(efi.mJsonFriend.facebook_id)) {
                continue;
            }
            if (definedFaceBookinfo.ContainsKey(efi.mJsonFriend.facebook_id)) {
                continue;
            }

            definedFaceBookinfo.Add(efi.mJsonFriend.facebook_id, efi.mJsonFriend);
        }
        // Cleared only after indexing, since the index holds the old JsonFriend objects.
        mRegisteredFriends.Clear();

        if (Mode.abs_me != null && Mode.abs_me.neighbors != null) {
            foreach (JsonNeighbor jn in Mode.abs_me.neighbors.Values) {
                // Each neighbor gets an entry keyed by its id; duplicate neighbor ids return null
                // and are skipped. If neighbor "n1" has facebook id "f9" and the old list held a
                // JsonFriend for "f9", entry "n1" takes that object with its name and picture.
                ExternalFriendInfo efi = AddFriendInfo(jn);
                //reuse friends info
                JsonFriend jsonFriend;
                if( efi != null && efi.mJsonFriend != null && string.IsNullOrEmpty(efi.mJsonFriend.facebook_id) == false && definedFaceBookinfo.TryGetValue(efi.mJsonFriend.facebook_id, out jsonFriend))
                {
                    //friend's profile image is not removed from cache
                    efi.mJsonFriend = jsonFriend;
                }
            }
        }

    }

    /// <summary>
    /// Before any login check, makes sure the SNS list holds a "request_friends" placeholder with a
    /// localized label, and updates any registered friend carrying that id.
    /// </summary>
    public static IEnumerator RequestFacebookFriends(bool force) {
        
        Kakao.JsonFriend kj = new Kakao.JsonFriend();
        kj.facebook_id = "request_friends";
        kj.friend_nickname = LangConf.GetText("text_neighbor_request");
        ExternalFriendInfo efi = GetRegisteredFriendByFBID (kj.facebook_id);
        if (efi != null)
            efi.mJsonFriend = kj;
        
        AddFriendInfo(false, kj, mSNSFriends);

		// Stops when not logged in or while a friends request is outstanding.
		if (!FB.IsLoggedIn || isWaitingFBFriendListResponse) {
            yield break;
        }

        SetFriendListDirty();
		// The throttle adds facebook_friends_update_interval_in_min to the last request time: with
		// a 30-minute interval and a request 20 minutes ago, nothing is sent unless force is true.
		DateTime time_next = last_fb_friends_update_time.AddMinutes (ContentsValue.facebook_friends_update_interval_in_min);
		if (DateTime.Now >= time_next || force || mSNSFriends.Count == 0) {
			while (isWaitingFBFriendListResponse) {
				yield return null;
			}
			// Clearing the list also removes the placeholder; FBFriendsCallback refills it from
			// the response.
			mSNSFriends.Clear ();
			last_fb_friends_update_time = DateTime.Now;
			isWaitingFBFriendListResponse = true;
			// Asks for installed, id, name and picture of each friend, and the response goes to
			// FBFriendsCallback.
			FB.API ("me/friends?fields=installed,id,name,picture", HttpMethod.GET, FBFriendsCallback, ret);
		}
    }

    public static bool IsWaitingFBFriendsResponse() {
        return isWaitingFBFriendListResponse;
    }

    /// <summary>
    /// Does nothing when not logged in, so fbresult is never called. Otherwise it waits frame by
    /// frame for any earlier request, then takes the flag, which the callback clears before calling
    /// fbresult.
    /// </summary>
    public static IEnumerator RequestFacebookAccountInfo(string id, FacebookDelegate fbresult) {
        if (!FB.IsLoggedIn) {
            yield break;
        }
        while (isWaitingFBMEResponse) {
            yield return null;
        }
        isWaitingFBMEResponse = true;
        SetFriendListDirty();
        FB.API(string.Format("{0}?fields=picture,name,id", id), HttpMethod.GET, delegate (FBResult result) {
            isWaitingFBMEResponse = false;
            if (fbresult != null) {
                fbresult(result);
            }
        });
    }
    public static bool IsWaitingForFBMeResult() {
        return isWaitingFBMEResponse ;
    }
    //createing user facebook infomation from facebook response
    static JsonFriend ParseFacebookAccountQueryResult(Hashtable ht) {
        // Missing fields keep their defaults, and message_blocked is always false. "installed"
        // accepts a string equal to "true" in any case, or a bool. For
        // {"id":"42","picture":{"data":{"url":"u"}}} the result has facebook_id "42",
        // profile_image_url "u" and app_installed false.
        JsonFriend jf = new JsonFriend();
        if (ht["id"] != null) {
            jf.facebook_id = (string)ht["id"];
        }
        if (ht["name"] != null) {
            jf.nickname = (string)ht["name"];
        }
        jf.message_blocked = false;
        if (ht["picture"] != null) {
            Hashtable picture = (Hashtable)ht["picture"];
            if (picture["data"] != null) {
                Hashtable data = (Hashtable)picture["data"];
                if (data["url"] != null) {
                    jf.profile_image_url = (string)data["url"];
                }
            }
        }
        if (ht["installed"] != null) {
            if (ht["installed"] is string) {
                string text = (string)ht["installed"];
                jf.app_installed = (text.ToLower() == "true");
            } else if (ht["installed"] is bool) {
                jf.app_installed = (bool)ht["installed"];
            }
        }
        return jf;
    }

    /// <summary>
    /// Parses the raw response text, then applies the same field mapping.
    /// </summary>
    public static JsonFriend ParseFacebookAccountQueryResult(string text) {
        Hashtable ht = UT.JSON.Parser.ParseJSON(text);
        return ParseFacebookAccountQueryResult(ht);
    }

    /// <summary>
    /// Builds the ME callback once and caches it in meCallback, so repeated calls reuse the same
    /// delegate.
    /// </summary>
    public static void RequestFacebookME() {
        SetFriendListDirty();
        
        string meid = "me";

        if(meCallback == null) {
            meCallback = delegate(FBResult result) {
                // Updates mExtUser first, so the listeners notified below read the new Facebook
                // data.
                FBMECallback(result);

                if(mExtUser != null) {
                    // Read after FBMECallback has run, so this holds the id just received, not an
                    // earlier one.
                    string prev_fbid = mExtUser.facebookid;
					
                    //refresh registered UI with facebook info
                    List<ObjectTag> facebookListener = ObjectTag.GetTagTypeList(ObjectType.Facebook, "melistener");
                    for(int i = 0; i < facebookListener.Count; i++) {
                        if(facebookListener[i] != null && facebookListener[i].gameObject != null) {
                            facebookListener[i].gameObject.SendMessage("UpdateME");
                        }
                    }
					
                    if (!string.IsNullOrEmpty (prev_fbid)) {
                        // The register-facebook mission dialog appears only when the received id
                        // differs from the one saved in PConf or on the account, and a mission
                        // exists.
                        if( prev_fbid != PConf.Ins.Value.facebookid || (
                            Mode.abs_me != null && Mode.abs_me.account != null &&  Mode.abs_me.account.facebook_id != prev_fbid ) ){

                            Debug.Log ("register facebookid "+prev_fbid);
                            JsonAchievement jsa = Util.GetRegisterFacebookMission();
                            if (jsa != null){
                                _main_top_Anchor.ShowEventDialog(jsa);
                            }
                        }
                    }
                }
            };
        }
        Util.StartCoroutine(RequestFacebookAccountInfo(meid, meCallback));
    }

    /// <summary>
    /// Built on the first RequestFacebookME call and reused after that.
    /// </summary>
    static FacebookDelegate meCallback = null;
    /// <summary>
    /// On success creates mExtUser if needed and overwrites its facebook id, nickname and picture
    /// URL, leaving user_id as is; an error is only logged.
    /// </summary>
    static void FBMECallback(FBResult result) {
        SetFriendListDirty();
        if(string.IsNullOrEmpty(result.Error)) {
            if(mExtUser == null) {
                mExtUser = new JsonLocalUser();
            }

            JsonFriend jf = ParseFacebookAccountQueryResult(result.Text);
            mExtUser.facebookid = jf.facebook_id;
            mExtUser.nickname = jf.nickname;
            mExtUser.profile_image_url = jf.profile_image_url;
        } else {
            Debug.LogError(result.Error);
        }
    }

    /// <summary>
    /// Clears the waiting flag before anything else, so a failed parse still allows the next
    /// request.
    /// </summary>
    static void FBFriendsCallback(FBResult result) {
		Debug.Log ("received friend list");
		isWaitingFBFriendListResponse = false;
        SetFriendListDirty();

        List<string> friendUpdateList = new List<string>();
        if (string.IsNullOrEmpty(result.Error)) {
            Hashtable ht;
            try {
                // An unparsable response returns without notifying listeners.
                ht = UT.JSON.Parser.ParseJSON(result.Text);
            } catch (Exception) {
                return;
            }
            object[] data;
            try {
                data = (object[])ht["data"];
            } catch (Exception) {
                return;
            }
            for (int i = 0; i < data.Length; i++) {
                try {
                    Hashtable dd = (Hashtable)data[i];
                    // For each friend, any registered friend with that facebook id gets the new
                    // data, and the SNS list gets an upsert with appfriend set from app_installed.
                    JsonFriend jf = ParseFacebookAccountQueryResult(dd);
                    ExternalFriendInfo efi = GetRegisteredFriendByFBID(jf.facebook_id);
                    if (efi != null) {
                        efi.mJsonFriend = jf;
                    }
                    AddFriendInfo(jf.app_installed, jf, mSNSFriends);

                    // Only registered friends with a facebook id are queued for the UI; a
                    // malformed entry is skipped silently by the empty catch.
                    if (efi != null && string.IsNullOrEmpty(efi.facebook_id) == false) {
                        friendUpdateList.Add(efi.facebook_id);
                    }
                } catch (Exception) {
                }
            } 
        } else {
            Debug.LogError(result.Error);
        }
        //refresh registered UI with facebook info
        if (friendUpdateList.Count > 0) {
            // Listeners tagged "friendslistener" get the list of updated ids, and only when at
            // least one registered friend changed.
            List<ObjectTag> facebookListener = ObjectTag.GetTagTypeList(ObjectType.Facebook, "friendslistener");
            for (int i = 0; i < facebookListener.Count; i++) {
                if (facebookListener[i] != null && facebookListener[i].gameObject != null) {
                    facebookListener[i].gameObject.SendMessage("UpdateFriends", friendUpdateList);
                }
            }
        }
    }

    /// <summary>
    /// Shows the cancel notice; no billing state is changed here.
    /// </summary>
    private void OnCustomMarketPurchaseFailed() {
        Helper.View.Modal.ShowSimpleConfirm("text_cash_charge_cancel_notice", null);
    }

    /// <summary>
    /// Sends the receipt JSON with the current cash to the server, as PmangVerifyPurchase when
    /// use_pubgame_market is set and as PritadexInAppPurchase otherwise. On the first path, success
    /// only checks for null request or response.
    /// </summary>
    private void OnCustomMarketPurchaseSucceeded(string resJson) {        
        Debug.Log("OnCustomMarketPurchaseSucceeded");
        JsonCustomMakretPurchaseReceipt receipt = JsonCustomMakretPurchaseReceipt.Load(resJson);
        if (ContentsConfig.use_pubgame_market) {
            PmangVerifyPurchase req = new PmangVerifyPurchase(resJson);
            req.currentCash = Mode.abs_me.force.cash;
            Util.RPC_Send(req, new RPCHandlers(delegate (object request, RPCClient client) {
                //#not_support_request_name PmangVerifyPurchase
                PmangVerifyPurchase r = (PmangVerifyPurchase)request;
                if (r == null) {
                    Debug.Log("request is null");
                    return;
                }
                if (r.response == null) {
                    Debug.Log("response is null");
                    return;
                }
            }
               , delegate (object request, RPCClient client) {
                   //#not_support_request_name PmangVerifyPurchase
                   PmangVerifyPurchase r = (PmangVerifyPurchase)request;
                   Debug.LogError(r.error);
               }));
        } else {
            PritadexInAppPurchase req = new PritadexInAppPurchase(resJson);
            req.currentCash = Mode.abs_me.force.cash;
            Util.RPC_Send(req, new RPCHandlers(delegate (object request, RPCClient client) {
                //#not_support_request_name PritadexInAppPurchase
                PritadexInAppPurchase r = (PritadexInAppPurchase)request;
                if (r == null) {
                    Debug.Log("request is null");
                    return;
                }
                if (r.response == null) {
                    Debug.Log("response is null");
                    return;
                }

                // Status drives the reply. For "ok", the order id is split on "pid": "abcpid77"
                // gives ["abc","77"], and product type "77" is reported with the amount if known.
                // "update" and "invalid product" show their own messages, and any other status
                // shows the failure text.
                if (r.response.receipt != null && r.response.receipt.status != null) {
                    string[] productSplit = receipt.orderId.Split(new string[] { "pid" }, StringSplitOptions.None);

                    switch (r.response.receipt.status) {
                        case "ok":
                            JsonProductType productType;
                            if (productSplit.Length == 2 && Mode.meta.productTypes.TryGetValue(productSplit[1], out productType)) {
                                Billing.Reporter.SendPaymentInfoToKakao(productType, receipt.amount);
                            }
                            break;
                        case "update":
                            Helper.View.Modal.ShowSimpleConfirm("text_custom_market_purchase_update");
                            break;
                        case "invalid product":
                            Helper.View.Modal.ShowSimpleConfirm("text_custom_market_purchase_invalid_product");
                            break;
                        case "fail":
                        default:
                            Helper.View.Modal.ShowSimpleConfirm("text_custom_market_purchase_fail");
                            break;
                    }
                }
            }
               , delegate (object request, RPCClient client) {
                   //#not_support_request_name PritadexInAppPurchase
                   PritadexInAppPurchase r = (PritadexInAppPurchase)request;
                   // An RPC failure is logged and the purchase-cancel message is shown.
                   Debug.LogError(r.error);
                   Helper.View.Modal.ShowSimpleConfirm("text_custom_market_purchase_cancel");
               }));
        }
    }
}
