/*
 * Drives the login screen. CO_EnableLoginButton waits for the terms dialog, fetches and shows ads,
 * then keeps the login button disabled until metadata has loaded. OnClick checks the user id,
 * saves it, clears caches and cookies, and sends a Login request. When the response has no force,
 * OnLoginOK first runs nationality selection. It then starts either the first-login flow or a
 * basecamp reload and destroys the login dialog. OnLoginError only clears waitLogin so another
 * click can retry.
 */
using UnityEngine;
using System.Collections;
using System;
using UI;

public class _BaseLoginHandler : ScriptBase
{
	protected GameObject nationalitySelectDialog;

	/// <summary>
	/// Hides the owner, shows the nationality dialog and polls it every frame. Each completed
	/// selection sends CreateForce, then LoadForce. Any failure calls ConfirmCancel and polling
	/// continues, so the coroutine ends only when LoadForce succeeds.
	/// </summary>
	protected IEnumerator CO_SelectNationality( JsonMe jme , GameObject _owner )
	{
		UIHelper.ShowByLayer( _owner , false );
		GameObject nationalitySelectPrefab = ( GameObject )Resources.Load("Prefabs_UI/modal_select_national_Anchor");
		nationalitySelectDialog = AddPrefab(WarcloudApp.UICam.mainObject, nationalitySelectPrefab, "modal_select_national_anchor");
		// One frame is yielded so the new prefab is set up before GetComponent.
		yield return null;
		
		_modal_select_national_anchor comp = nationalitySelectDialog.GetComponent<_modal_select_national_anchor>();
		
		Util.ShowLoadingWait( false );
		
		while ( true )
		{
			yield return null;
			
			if ( comp.selectDone )
			{
				Util.ShowLoadingWait( true, LangConf.GetText("txt_loading_create_force") );
				
				ContentsValue.ClearLocal();
				
				
				//Request CreateForce
				CreateForce reqCreateForce = new CreateForce(comp.selectNation, comp.forceName);
				yield return StartCoroutine(Util.RPC.Send(reqCreateForce, null, null, true));
				
				if ( reqCreateForce.error != null )
				{
					Debug.LogError( "create force error. " );
					Helper.View.Modal.ShowErrorDialog( reqCreateForce.error, false );
					comp.ConfirmCancel();
					continue;
				}
				
				//if error is NoError request LoadForce
				int error_count = 0; //if request LoadForce is error , try 5 times
				int max_error   = 5;
				// error_count starts at 0 and the test is <= 5, so up to six LoadForce attempts
				// run, each after a one-second wait. A sixth failure leaves error_count at 6 and
				// shows the timeout dialog.
				while ( error_count <= max_error )
				{
					yield return new WaitForSeconds( 1.0f );
					
					LoadForce reqLoadForce = new LoadForce(true);
					yield return StartCoroutine(Util.RPC.Send(reqLoadForce, null, null, true));
						
					if (reqLoadForce.error != null)
					{
						error_count++;
						if ( DebugHelper.enableLog )
							Debug.LogWarning( reqLoadForce.error.message );
					}
					else
					{
						yield break;
					}
				}
				
				if ( error_count > max_error )
				{
					Helper.View.Modal.ShowErrorDialog( "TimeoutError" , "too many errors" , "please try later" );
					comp.ConfirmCancel();
					continue;
				}
			}
		}
	}
}

public class _LoginButtonHandler_KOR : _BaseLoginHandler
{
	
	public GameObject	Owner;
	public GameObject	Login_Anchor;
	public GameObject 	Login_Input;
	public GameObject 	Login_Button;
	
	public GameObject 	FX_Anchor;
	public GameObject	FX_Prefab;
	
	private bool waitLogin  = false;
	
	private _Main mMain;
	private UIInput mInput;
	
	private bool inCoroutine   = false;
	private bool checkButtonState = false;
	
	private bool atFirst = true;
    
    void Start ()
    {
        mMain        = WarcloudApp.Main.Script;
        mInput       = Login_Input.GetComponent< UIInput >();
		mInput.text = PConf.Ins.Value.userid;
		mMain.phase = _Main.Phase.ServerLogin;
		
        // basecamp setting
        Mode.SetMyBasecamp();
		
		StartCoroutine( CO_EnableLoginButton() );
    }
	
	void OnEnable ()
	{
		UIHelper.ShowByLayer( gameObject , true );
		if ( mMain != null )
			mMain.phase = _Main.Phase.ServerLogin;
	}
	
	IEnumerator CO_EnableLoginButton ()
	{
		// Stops a second call, such as from ResetLogin, from running alongside one already in
		// progress.
		if ( inCoroutine == true )
			yield break;
		inCoroutine = true;
		
		if ( DebugHelper.enableLog ) Debug.Log( "CO_EnableLoginButton" );

		// 국내에서만 출력
		GetAd.AdItem[] AdItems = null;
		// Polls every 0.333 seconds until _modal_terms_and_conditions.AtFirst becomes false.
		if(_modal_terms_and_conditions.AtFirst)
		{
			option_tab_myinfo.ShowWarstoryEulaDialog(0);
			do
			{
				yield return new WaitForSeconds(0.333f);
				if( DebugHelper.enableLog ) Debug.Log( "---------- Wait Check Terms" );
			} while(_modal_terms_and_conditions.AtFirst);
		}

		Util.ShowLoadingWait( false );
		yield return null;
		Util.ShowLoadingWait( true, LangConf.GetText("text_loading_metadata") );

		// Ad 받아오기
		bool completed = false;
		Util.RPC_Send_NoErrorHandler( new GetAd(), new RPCHandlers( (req,client)=>{
			var r = req as GetAd;
			if(r.response.ad != null && r.response.ad.items != null)
				AdItems = ( GetAd.AdItem[] )r.response.ad.items.Clone();
			else
				AdItems = null;
			completed = true;
		}, (req,client)=>{
			completed = true;
		}));
		// The GetAd reply is awaited for at most 120 × 0.25 s = 30 seconds. Either handler sets
		// completed, and a missing or empty reply leaves AdItems null so no ad is shown.
		for ( int wait = 0 ; wait < 120 ; wait++ )
		{
			yield return new WaitForSeconds( 0.25f );
			if ( completed ) break;
		}
		Util.ShowLoadingWait( false );

		// Ad가 있으면 Modal웹뷰로 띄우기
		if(AdItems != null && 0 < AdItems.Length && !_modal_web_image.CheckAllDisabled(AdItems))
		{
			_modal_web_image.ShowWebImageDialog(AdItems);

			bool show_web_image = true;
			// The ad dialog counts as closed once no object named "EventWebImageDialog" can be
			// found.
			do
			{
				yield return new WaitForSeconds(0.333f);
				var web_image = GameObject.Find("EventWebImageDialog");
				if(web_image == null)
					show_web_image = false;
			} while(show_web_image);
		}

		if ( checkButtonState )
		{
			inCoroutine = false;
			yield break;
		}
		checkButtonState = true;
		
		UIHelper.EnableButton( Login_Button , false );
		// Loops every frame until metadata exists and is flagged loaded, showing the update text
		// while RPCClient.updatingFromServer is set.
		while ( Util.RPC.metadata == null || !Util.RPC.metadata_loaded )
		{
			if ( RPCClient.updatingFromServer )
			{
				Util.ShowLoadingText( "text_loading_metadata_update" , Util.IsShowSplash() );
			}
			else
			{
				Util.ShowLoadingText( "text_loading_metadata" , false );
			}
				
			yield return null;
		}	
		
		UIHelper.EnableButton( Login_Button , true );
		
		checkButtonState = false;
		inCoroutine = false;
	}

	
	void Update ()
	{
	
	}
	
	public void ResetLogin()
	{
		waitLogin = false;
		StartCoroutine( CO_EnableLoginButton() );
	}
	
	void OnMetadataError()
	{
		Helper.Play.Quit();
	}
	
	public IEnumerator OnClick()
	{
		if ( !Util.RPC.metadata_loaded )
		{
			Helper.View.Modal.ShowSimpleConfirm( "text_metada_load_error" , OnMetadataError );
			yield break;
		}
		
		
		string id = mInput.text;
		// An empty id is ignored without a message, while ids shorter than six characters get a
		// warning dialog.
		if ( string.IsNullOrEmpty( id ) )
		{
			yield break;
		}
		if ( id.Length < 6 )
		{
			Helper.View.Modal.ShowSimpleConfirm( "text_user_id_too_short" , null );
			yield break;
		}
		
		// waitLogin blocks repeat clicks until OnLoginError or ResetLogin clears it.
		if ( !waitLogin )
		{
			waitLogin = true;
			
			Util.ShowLoadingWait( true , LangConf.GetText( "txt_loading_login_start" ));
			UIHelper.EnableButton( Login_Button , false );

			// host_key is copied from saved config only on this handler's first login attempt.
			if (atFirst) 
			{
				Util.RPC.host_key = PConf.Ins.Value.host_key;
				atFirst = false;
			}

			// wait for initialize completed.
			while ( !Util.InitCompleted )
			{
				yield return new WaitForSeconds( 0.05f );
			}

			string[] tokens = ExternalAPIModule.GetDeviceTokens();
			
			// Null characters in the id are replaced with underscores before it is saved and sent.
			id = id.Replace( '\0' , '_' );
			
			if ( DebugHelper.enableLog ) Debug.Log( "======" + id );
						
			PConf.Ins.Value.userid = id;
			PConf.Ins.SaveAll();		
			
			Util.ShowLoadingText( "txt_loading_login_progress" );
			
			WWWTexture.ClearCache();
			
			if ( DebugHelper.enableLog ) Debug.Log( "D98F9C99" + "-------------------ModalLogin.ClearCookie");
			Util.RPC.ClearCookie();
			
			string kakao_token = string.Empty;
			
			// Both branches send the first three device tokens and an empty kakao_token; the
			// secure variant adds a trailing true argument.
			if(ContentsConfig.enableSecureLogin)
			{
				Login reqLogin = new Login(id, tokens[0], tokens[1], tokens[2], kakao_token, true);
				Util.RPC_Send(reqLogin, new RPCHandlers( OnLoginOK , OnLoginError ));
			}
			else
			{
				Login reqLogin = new Login(id, tokens[0], tokens[1], tokens[2], kakao_token);
				Util.RPC_Send(reqLogin, new RPCHandlers( OnLoginOK , OnLoginError ));
			}
		}
		else if ( DebugHelper.enableLog ) Debug.Log( "Already Login Progress..." );
	}
	
	public IEnumerator OnLoginOK( object req , RPCClient client )
	{
		Login r = ( Login )req;
		JsonMe jme = r.response;

        CorpsHelper.ClearCache();

		// A response without a force sends the user through nationality selection, which returns
		// only after a force loads successfully.
		if ( jme.force == null )
		{
			if ( DebugHelper.enableLog ) Debug.Log( "force NULL --> SelectNationality" );
			yield return StartCoroutine( CO_SelectNationality(jme , Owner ) );
		}
		
		Helper.View.RecordLastLoadForceFieldTime(null);
		bool firstLogin = Mode.IsFirstLogin();
		
		if(firstLogin)
		{
			Util.StartCoroutine(Helper.Net.FirstLoginProcess(client.me));
		}
		else
		{
			if ( DebugHelper.enableLog ) Debug.Log( "--> LoadBasecamp()" );
			WarcloudApp.Main.Script.ReloadBasecamp();
			
			Util.ShowLoadingText( "txt_loading_login_ok" );
			
			yield return null;
			
			Util.StartCoroutine( Helper.Net.Complete_Me( client.me ) );
		}
		
		// The login and nationality dialogs are destroyed on both paths. The loading overlay is
		// hidden here only when this is not the first login.
		GameObject.Destroy(Login_Anchor);
		WarcloudApp.Common.LoginDialog = null;
		GameObject.Destroy(nationalitySelectDialog);
		if(!firstLogin)
			Util.ShowLoadingWait( false );
	}
	
	public IEnumerator OnLoginError( object req , RPCClient client )
	{
		yield return null;
		waitLogin = false;
	}
}
