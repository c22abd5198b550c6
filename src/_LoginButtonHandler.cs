using UnityEngine;
using System.Collections;

/// <summary>
/// Login button of the login dialogs. With an id input the typed id logs in; without one a click
/// asks the phone to sign in, and the answer (ExternalAPIModule.OnMeResult or OnDirectPlay) comes
/// back to OnClick(bool, bool).
/// </summary>
public class _LoginButtonHandler : _BaseLoginHandler
{
	public GameObject	Owner;
	public GameObject	Login_Anchor;
	public GameObject 	Login_Input;
	public GameObject 	Login_Button;

	public GameObject	FX_Prefab;

	/// <summary>
	/// The signed-in user's id, set by ExternalAPIModule.OnMeResult.
	/// </summary>
	[HideInInspector]
	public string id = string.Empty;

	private bool waitLogin = false;

	private _Main mMain;
	private UIInput mInput;

	private bool inCoroutine = false;

	void Start ()
	{
		mMain = WarcloudApp.Main.Script;
		if ( Login_Input != null )
		{
			mInput = Login_Input.GetComponent< UIInput >();
			mInput.text = PConf.Ins.Value.userid;
		}
		mMain.phase = _Main.Phase.ServerLogin;

		Mode.SetMyBasecamp();

		StartCoroutine( CO_EnableLoginButton() );
	}

	void OnEnable ()
	{
		if ( mMain != null )
			mMain.phase = _Main.Phase.ServerLogin;
	}

	/// <summary>
	/// The button stays disabled until the terms are agreed and the metadata is loaded.
	/// </summary>
	IEnumerator CO_EnableLoginButton ()
	{
		if ( inCoroutine )
			yield break;
		inCoroutine = true;

		UIHelper.EnableButton( Login_Button , false );

		if ( _modal_terms_and_conditions.AtFirst )
		{
			option_tab_myinfo.ShowWarstoryEulaDialog(0);
			do
			{
				yield return new WaitForSeconds(0.333f);
			} while ( _modal_terms_and_conditions.AtFirst );
		}

		while ( Util.RPC == null || Util.RPC.metadata == null || !Util.RPC.metadata_loaded )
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
		inCoroutine = false;
	}

	public void ResetLogin()
	{
		waitLogin = false;
		UIHelper.EnableButton( Login_Button , true );
		ExternalAPIModule.ResetFENVEVIALoginButton();
	}

	void OnMetadataError()
	{
		Helper.Play.Quit();
	}

	/// <summary>
	/// Button click. A repeated click waits until the sign-in answered (mEnableClick).
	/// </summary>
	IEnumerator OnClick()
	{
		if ( Login_Input != null )
		{
			yield return StartCoroutine( OnClick( false , false ) );
			yield break;
		}

		_modal_login_facebook dialog = ExternalAPIModule.mLoginFB;
		if ( dialog != null )
		{
			if ( !dialog.mEnableClick )
				yield break;
			dialog.mEnableClick = false;
		}
		ExternalAPIModule.mExtUser = null;
		BaseExternalAPICaller.CallLogin();
	}

	/// <summary>
	/// Logs in to the game server: with the signed-in user's id (_extUser), with the id of the last
	/// login (_directPlay), or else with the typed id.
	/// </summary>
	public IEnumerator OnClick( bool _extUser , bool _directPlay )
	{
		if ( !Util.RPC.metadata_loaded )
		{
			Helper.View.Modal.ShowSimpleConfirm( "text_metada_load_error" , OnMetadataError );
			yield break;
		}

		string userid;
		if ( _extUser )
		{
			userid = id;
		}
		else if ( _directPlay || mInput == null )
		{
			userid = PConf.Ins.Value.userid;
		}
		else
		{
			userid = mInput.text;
		}

		if ( string.IsNullOrEmpty( userid ) )
		{
			ExternalAPIModule.ResetFENVEVIALoginButton();
			yield break;
		}

		if ( waitLogin )
		{
			if ( DebugHelper.enableLog ) Debug.Log( "Already Login Progress..." );
			yield break;
		}
		waitLogin = true;

		Util.ShowLoadingWait( true , LangConf.GetText( "txt_loading_login_start" ));
		UIHelper.EnableButton( Login_Button , false );

		// wait for initialize completed.
		while ( !Util.InitCompleted )
		{
			yield return new WaitForSeconds( 0.05f );
		}

		string[] tokens = ExternalAPIModule.GetDeviceTokens();

		userid = userid.Replace( '\0' , '_' );

		PConf.Ins.Value.userid = userid;
		PConf.Ins.SaveAll();

		Util.ShowLoadingText( "txt_loading_login_progress" );

		WWWTexture.ClearCache();
		Util.RPC.ClearCookie();

		string kakao_token = string.Empty;

		Login reqLogin;
		if ( ContentsConfig.enableSecureLogin )
		{
			reqLogin = new Login( userid , tokens[0] , tokens[1] , tokens[2] , kakao_token , true );
		}
		else
		{
			reqLogin = new Login( userid , tokens[0] , tokens[1] , tokens[2] , kakao_token );
		}
		Util.RPC_Send( reqLogin , new RPCHandlers( OnLoginOK , OnLoginError ) );
	}

	public IEnumerator OnLoginOK( object req , RPCClient client )
	{
		Login r = ( Login )req;
		JsonMe jme = r.response;

		CorpsHelper.ClearCache();

		if ( jme.force == null )
		{
			yield return StartCoroutine( CO_SelectNationality( jme , Owner ) );
		}

		Helper.View.RecordLastLoadForceFieldTime(null);
		bool firstLogin = Mode.IsFirstLogin();

		if ( firstLogin )
		{
			Util.StartCoroutine( Helper.Net.FirstLoginProcess( client.me ) );
		}
		else
		{
			WarcloudApp.Main.Script.ReloadBasecamp();

			Util.ShowLoadingText( "txt_loading_login_ok" );

			yield return null;

			Util.StartCoroutine( Helper.Net.Complete_Me( client.me ) );
		}

		// The dialog is kept for a later relogin; it is shown again by _Main.
		waitLogin = false;
		UIHelper.EnableButton( Login_Button , true );
		ExternalAPIModule.ResetFENVEVIALoginButton();
		NGUITools.SetActive( Login_Anchor , false );
		GameObject.Destroy( nationalitySelectDialog );
		if ( !firstLogin )
			Util.ShowLoadingWait( false );
	}

	public IEnumerator OnLoginError( object req , RPCClient client )
	{
		yield return null;
		Util.ShowLoadingWait( false );
		ResetLogin();
	}
}
