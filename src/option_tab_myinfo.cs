/*
 * Fills and drives the my-info tab of the options dialog. Start shows level, force name,
 * nationality icon, user ID and invite code. ApplyFBInfo sets the face image, nickname and the
 * social login button label. The logout, unregister, notice, rename and EULA handlers destroy
 * ParentObject first and then open their own dialog. After a social login, OnFacebookLoggedIn
 * requests the profile, and CO_RefreshMyInfo waits for it before re-running ApplyFBInfo; OnInquiry
 * gathers device data and sends a support e-mail built from server config.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static WarcloudApp;

public class option_tab_myinfo : MonoBehaviour {
	public GameObject ParentObject;
	public UILabel Label_Level;
	public WWWTexture FaceTexture;
	public UILabel Label_Nickname;
	public UILabel Label_ForceName;
	public UISprite Icon_Nationality;
	public UILabel Label_UserID;
    public GameObject Button_FacebookLogout;
	public UILabel Label_FacebookLogout;
	public UILabel Invite_Code;
    public GameObject Button_Unregister;
    public GameObject InvitationPanel;

	void Awake() {
		// Tags this object so ObjectTag can find it by type Facebook and the name "melistener".
		ObjectTag.Tagging( gameObject , ObjectType.Facebook , "melistener" );
	}
	void Start() {
        // The default add-friend sprite shows until ApplyFBInfo sets the face URL.
        UIHelper.SetActive(FaceTexture.defaultSprite.gameObject, true);
        FaceTexture.spriteName = "order_add_friend";
		JsonForce myForce = Mode.abs_me.force;
		Label_Level.text = myForce.level.ToString();

		Label_ForceName.text = string.Format(LangConf.GetText("text_force_name_format"), myForce.nickname);
		Icon_Nationality.spriteName = UI.TooltipUtil.GetNationalityIcon(myForce.nationality);
		Icon_Nationality.MakePixelPerfect();

		// The user ID label is left untouched when there is no external user.
		if (ExternalAPIModule.mExtUser != null)
			Label_UserID.text = "" + ExternalAPIModule.mExtUser.user_id;
        
        // 친구초대 기능이 꺼져있으면 패널을 삭제한다.
        if (!ContentsConfig.enabled_friend_invitation)
        {
            UIHelper.SetActive(InvitationPanel, false);
        }
        else
        {
            // This guest check sits inside the invitation-enabled branch, so with invitations off
            // a guest keeps the unregister button and the user ID label is not replaced.
            if (Util.isGuestLogin())//게스트 가입자의 경우 초대코드 보여주지 못 하게.
            {
                Invite_Code.text = "";
                Label_UserID.text = LangConf.GetText("anonymous");
                UIHelper.SetActive(Button_Unregister, false);
            }
            else{
                Invite_Code.text = Mode.abs_me.account.invite_code;
            }
        }

		ApplyFBInfo();
	}

	/// <summary>
	/// Re-run from CO_RefreshMyInfo and UpdateME as well as Start; it only sets texts, the face URL
	/// and the button state, so repeated calls are harmless.
	/// </summary>
	void ApplyFBInfo() {
		FaceTexture.SetURL(Util.GetMyFaceURL());
		Label_Nickname.text = Util.GetMyAccount();

        // 페이스북 연동 기능이 꺼져있으면, 로그아웃 버튼을 가린다.
        if (!ContentsConfig.enable_facebook)
        {
            UIHelper.SetActive(Button_FacebookLogout, false);
        }
        else if (FB.IsLoggedIn)
		{
			Label_FacebookLogout.text = LangConf.GetText("ButtonLogout");
		}
		else
		{
			Label_FacebookLogout.text = LangConf.GetText("ButtonLoginConfirm");
		}
	}

	void Update() {
	}

	/// <summary>
	/// The dialog closes before the confirmation opens. On Yes, the external user, SNS friends and
	/// local content values are cleared and the EULA flag is set to "NO" so agreement is asked
	/// again, all before the logout call.
	/// </summary>
	void OnLogout() {
		Destroy( ParentObject );

		Helper.View.Modal.ShowSimpleAsk( "text_kakaotalk_logout" , "img_main_icon_social" , "logout" ,
			// Yes
			delegate() {
				ExternalAPIModule.mExtUser = null;
				ExternalAPIModule.ClearSNSFriends();
				Label_Nickname.text = String.Empty;
				Label_FacebookLogout.text = LangConf.GetText("ButtonLoginConfirm");

				// 최초 로그인 관련 코드
				ContentsValue.ClearLocal();
				// 약관 동의 설정치를 초기화
				PlayerPrefs.SetString( "WARSTORY-EULA-AGREE" , "NO" );

				BaseExternalAPICaller.CallLogout( );
			} ,
			// No
			null );
	}

	void OnUnregister() {
        Destroy(ParentObject);

        // 중계소를 가지고 있으면 탈퇴하면 중계소를 잃기 때문에 탈퇴를 막는다.
        if (string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()) == false )
        {
            Util.ShowMessageBox(LangConf.GetText("cannot_unregister_due_to_corps"));
            return;
        }

        // Range with int arguments excludes the upper bound, so the code is a three-digit number
        // from 100 to 999. For example, 472 appears in the message and "472" is the input the
        // check dialog expects.
        int rng = UnityEngine.Random.Range( 100, 1000 );
		string checkMessage = string.Format( LangConf.GetText( "text_kakaotalk_unregister1_doublecheck" ) , rng );

		Helper.View.AskInputCheckDialog(	LangConf.GetText( "text_kakaotalk_unregister2" ) ,
											checkMessage ,
											rng.ToString() ,
											new modal_double_check_ask.OKListener(
												delegate() {
													Label_Nickname.text = String.Empty;
													Label_FacebookLogout.text = LangConf.GetText("ButtonLoginConfirm");
													PlayerPrefs.SetString( "WARSTORY-EULA-AGREE" , "NO" );
													
													// Unregister is requested before the local force is
													// deleted.
													BaseExternalAPICaller.CallUnregister(  );
													Util.DeleteForce();
												}
	) );
	}

	void OnNotice() {
		Destroy( ParentObject );

		Util.AddNoticePanel();
	}

	void OnRenameForce() {
		Destroy( ParentObject );

		Helper.View.PopupRenameForceDialog();
	}
	
	void OnEula1() {
		Destroy( ParentObject );
		
		ShowWarstoryEulaDialog(1);
	}

	void OnEula3() {
		Destroy( ParentObject );
		
        // EULA mode 3 is shown when allow_flurry is false, mode 4 when it is true.
        if (Mode.abs_me.account.allow_flurry == false )
		{
			ShowWarstoryEulaDialog(3);
		}
		else
		{
            ShowWarstoryEulaDialog(4);
		}
	}

    /// <summary>
    /// Returns null without creating anything when an object named "WarstoryEulaDialog" already
    /// exists, so repeated taps open a single dialog. Otherwise it adds the prefab under the UI
    /// camera root with that name and sets its eula_mode.
    /// </summary>
    public static _modal_terms_and_conditions ShowWarstoryEulaDialog(int id)
    {
        if (GameObject.Find("WarstoryEulaDialog") != null)
            return null;
        
        GameObject goEula = Main.Script.AddPrefab(UICam.mainObject, Common.EulaDialogPrefab, "WarstoryEulaDialog");
        _modal_terms_and_conditions dlg = goEula.GetComponent<_modal_terms_and_conditions>();
        dlg.eula_mode = id;

        return dlg;
    }

    /// <summary>
    /// Uses the same single-instance pattern as ShowWarstoryEulaDialog, keyed on the object name
    /// "modal_cs_dialog".
    /// </summary>
    public static modal_cs_dialog ShowCSDialog()
    {
        if (GameObject.Find("modal_cs_dialog") != null)
            return null;

        GameObject go = Main.Script.AddPrefab(UICam.mainObject, BC.UI.CSDialogPrefab, "modal_cs_dialog");
        modal_cs_dialog dlg = go.GetComponent<modal_cs_dialog>();

        return dlg;
    }

    void OnInquiry()
    {
		if (DebugHelper.enableLog) Debug.Log("OnInquiry()");
		
	    Destroy( ParentObject );

        string strOS = "Android ";

		// Device info is requested before DEVICE_NAME and ANDROID_VERSION are read below.
		BaseExternalAPICaller.CallDeviceInfo();

		string strUserId = (ExternalAPIModule.mExtUser == null) ? string.Empty : ExternalAPIModule.mExtUser.user_id;
        string strCash = (Mode.abs_me == null || Mode.abs_me.force == null) ? "0" : Mode.abs_me.force.cash.ToString();
		// The rooted flag is "Y" or "N" and is appended to the OS text, giving for example
		// "Android " + version + " N".
		string strREL = (BaseExternalAPICaller.CallIsRooting()) ? "Y" : "N";

		// 메일 보내기
		SendEmailToFenrevio( ExternalAPIModule.DEVICE_NAME, 
		                   strOS + ExternalAPIModule.ANDROID_VERSION + " " + strREL, 
		                   Version.version );
	}


	private void SendEmailToFenrevio(string device, string os, string version){

		string eMailBody = Util_ServerValue.GetConfig ("cs_email_body", string.Empty);
		string strUserId = Mode.abs_me.account.user_id;
		string nickname = Mode.abs_me.force.nickname;

		// The body template from server config takes placeholders 0 to 4 as user ID, nickname,
		// device, OS text and version. Config text holds line breaks as a backslash followed by n
		// or r, so the next two lines turn them into real ones. An empty template gives an empty
		// body.
		eMailBody = string.Format( eMailBody , strUserId , nickname , device , os , version ) ;

		// 메일의 엔터 처리
		eMailBody = eMailBody.Replace("\\n", "\n");
		eMailBody = eMailBody.Replace("\\r", "\r");

		// Recipient, CC and subject also come from server config, each with a fallback when the
		// key is missing.
		BaseExternalAPICaller.CallSendEmail(Util_ServerValue.GetConfig("cs_email_to", "support@publisher.example"), 
		                                    Util_ServerValue.GetConfig("cs_email_cc", string.Empty), Util_ServerValue.GetConfig("cs_email_subject", "warstory cs email"), 
		                                    eMailBody );
	}

	/// <summary>
	/// When logged in, this resets the face to the default sprite and runs the normal logout flow;
	/// otherwise it offers to link the guest account.
	/// </summary>
	void OnFacebookLogout() {
        if (FB.IsLoggedIn)
        {
            UIHelper.SetActive(FaceTexture.defaultSprite.gameObject, true);
		    FaceTexture.spriteName = "order_add_friend";

		    OnLogout ();
        }
        else
        {
            Helper.View.Modal.ShowConvertAccount("guest_link_facebook_login");
        }
    }
    
	/// <summary>
	/// Only a result with no error text counts as success and starts the logged-in refresh; the
	/// message is logged either way.
	/// </summary>
	void FBCallback(FBResult result)
	{
		string msg;
		if (!String.IsNullOrEmpty(result.Error)) {
			msg = "Error Response:\n" + result.Error;
		} else {
			msg = "Success Response:\n";
			OnFacebookLoggedIn();
		}
		
		Debug.Log (msg);
	}
	/// <summary>
	/// Waits one frame, polls every frame until the profile request is no longer pending, and only
	/// then re-applies the profile info.
	/// </summary>
	IEnumerator CO_RefreshMyInfo() {
		yield return null;
		
		while (ExternalAPIModule.IsWaitingForFBMeResult())
			yield return null;
		
		ApplyFBInfo();
	}
	void OnFacebookLoggedIn()
	{
		Label_FacebookLogout.text = LangConf.GetText("ButtonLogout");
		
		ExternalAPIModule.RequestFacebookME();

		// Both calls use the method name because StopCoroutine(string) only stops coroutines
		// started by name. Stopping first leaves a single poller running when logins repeat.
		StopCoroutine( "CO_RefreshMyInfo" );
		StartCoroutine( "CO_RefreshMyInfo" );
	}
	
	/// <summary>
	/// Each link button opens a URL from server config, with a built-in fallback when the key is
	/// missing.
	/// </summary>
	void OnGoToCommunity() {
		Application.OpenURL( Util_ServerValue.GetConfig( "community_page_link" , "https://www.facebook.com/ExampleGameCommunity" ) );
	}

	void OnGoToSupport() {
		Application.OpenURL( Util_ServerValue.GetConfig( "support_page_link" , "http://support.publisher.example/tickets/submit" ) );
	}

	void OnGoToTermsOfService() {
		Application.OpenURL( Util_ServerValue.GetConfig( "terms_of_service_page_link" , "http://www.publisher.example/legal/terms-of-service" ) );
	}
	
	void OnGoToPrivacyPolicy() {
		Application.OpenURL( Util_ServerValue.GetConfig( "privacy_policy_page_link" , "http://www.publisher.example/legal/privacy-policy" ) );
	}

	void UpdateME() {
		ApplyFBInfo();
	}
}
