/*
 * Downloads a version index file and then every asset it lists into a per-host folder, showing
 * progress on NGUI widgets and offering a retry button on failure. Start loops over
 * CheckResources, which fetches or reuses the index, parses it with CSVResources, and walks its
 * entries, calling Download for each file not already on disk. These coroutines share the
 * www_error field: an empty value means success, and any step that sets it makes the rest stop and
 * delete that step's file. On success the modal object is destroyed; on failure Start waits until
 * OnRedownload hides the button, then retries from the beginning.
 */
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloader
/// </summary>
public class _modal_downloading_wait : MonoBehaviour
{
	public UILabel Label_Txt;
	public UILabel Label_Error;
	public UISprite Sprite_BG;
	public UISprite Sprite_Icon;
	public GameObject CenterPos;
	public GameObject BottomPos;
	public UISlider Slider_Percent;
	public UILabel Label_Percent;
	public GameObject Button_Redownload;

	/// <summary>
	/// The single in-flight request; Download creates it and DisposeWWW releases it, so downloads
	/// run one after another.
	/// </summary>
	WWW www = null;
	CSVResources resources = null;
	/// <summary>
	/// Seconds allowed per download; RecalculateTimelimit resets it for each listed asset, while
	/// the index download uses whatever value is current.
	/// </summary>
	float time_limit = 30.0f;
	/// <summary>
	/// Empty means the last step succeeded; "timeout" is a distinct marker that Start checks to
	/// choose its message.
	/// </summary>
	string www_error = string.Empty;

	/// <summary>
	/// Gets the save dir.
	/// </summary>
	/// <value>The save dir.</value>
	public string saveDir
	{ get{ return  string.Format( "{0}/assets/{1}" , Metadata.GetDataPath() , Util.RPC.host_key);}}

	/// <summary>
	/// Gets the asset file.
	/// </summary>
	/// <returns>The asset file.</returns>
	/// <param name="filename">Filename.</param>
	public string GetAssetFile( string filename )
	{
		return string.Format( "{0}/{1}" , saveDir , filename );
	}

	/// <summary>
	/// Prepare directory.
	/// </summary>
	public void Prepare()
	{
		Directory.CreateDirectory( saveDir );
	}

	/// <summary>
	/// Checks that the path resolves to a location under the save dir.
	/// </summary>
	private bool IsInsideSaveDir( string path )
	{
		try
		{
			// Appending a separator stops a sibling folder whose name merely starts with the save
			// dir name from passing the prefix test.
			string baseDir = Path.GetFullPath( saveDir ).TrimEnd( Path.DirectorySeparatorChar , Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			return Path.GetFullPath( path ).StartsWith( baseDir , System.StringComparison.Ordinal );
		}
		catch ( System.Exception )
		{
			// Paths that GetFullPath cannot resolve count as outside, so the caller rejects the
			// entry.
			return false;
		}
	}

	/// <summary>
	/// Start this instance. Coroutine!
	/// </summary>
	/// <returns>The start.</returns>
	IEnumerator Start()
	{
		Label_Txt.transform.position = CenterPos.transform.position;
		SetText( "Downloading Assets..." );
		NGUITools.SetActive( Button_Redownload , false );

		while( true )
		{
			// Clearing the error before each attempt is required because CheckResources treats any
			// non-empty value as failure.
			www = null;
			www_error = string.Empty;

			SetText( string.Empty );
			SetPercent( 0.0f );
			Label_Error.text = string.Empty;

			yield return StartCoroutine( CheckResources() );
			
			if ( string.IsNullOrEmpty( www_error ) )
			{
				if ( DebugHelper.enableLog ) Debug.Log("All Download OK");
				NGUITools.Destroy( this.gameObject );
				break;
			}
			SetPercent( 0.0f );
			if ( www_error == "timeout" )
			{
				Label_Percent.text = LangConf.GetText( "text_download_timeout" );

			}
			else
			{
				Label_Percent.text = LangConf.GetText( "text_download_error" );

				// Error text is cut to its first 64 characters so a long exception dump fits the
				// label.
				if ( www_error.Length < 64 )
				{
					Label_Error.text = www_error;
				}
				else
				{
					Label_Error.text = www_error.Substring( 0 , 64 );
				}
			}

			SetText( LangConf.GetText( "text_download_redownload_message" ) );
			NGUITools.SetActive(  Button_Redownload , true );
			
			// Polls once per frame; OnRedownload hiding the button ends this wait and restarts the
			// outer loop.
			while( Button_Redownload.active )
				yield return null;

		}

		yield break;
	}
	
	void Update()
	{

	}
	
	public void SetText( string text )
	{
		Label_Txt.text = text;
	}
	
	public void SetPercent(float rate)
	{
		Slider_Percent.sliderValue = rate;
		// Converts the 0 to 1 rate into a whole percent, so a rate of 0.5 becomes "50%".
		Label_Percent.text = string.Format( "{0}%" , ( int )( rate / 0.01f ) );
	}
	
	private IEnumerator CheckResources()
	{
		if ( DebugHelper.enableLog ) Debug.Log( "CheckResources()" );

		ResetUI( LangConf.GetText( "text_download_info" ) );

		string ver_file_path = GetAssetFile( "warstory_assets_" + Version.version + ".txt" );
		// An index file already present is reused; only the existence of a local file is checked,
		// here and for each asset.
		if ( File.Exists( ver_file_path ) )
		{
			SetPercent( 1.0f );
		}
		else
		{
			string url = "http://cdn.assets.example/warstory_assets_" + Util.RPC.host_key + "_" + Version.version + ".txt"; 
			yield return StartCoroutine ( Download( true , url , ver_file_path ) );
		}

		if ( !string.IsNullOrEmpty( www_error ) ) 
		{
			// Removing the index on failure forces a fresh download on the next retry instead of
			// reusing a bad file.
			if ( File.Exists( ver_file_path ) ) {File.Delete( ver_file_path );}
			yield break;
		}

		try
		{
			resources = CSVResources.LoadFromFile( ver_file_path );
		}
		catch ( System.Exception ex )
		{
			ResetError( "CSV Resource Info File Error : " + ex.ToString() , true );
		}
		
		// Also covers a parse that returned nothing without throwing.
		if ( resources == null )
		{
			www_error = "CSV Resource Info File Error : NULL";
		}
	
		if ( !string.IsNullOrEmpty( www_error ) ) 
		{
			if ( File.Exists( ver_file_path ) )	File.Delete( ver_file_path );
			yield break;
		}

		int file_index = 1;
		foreach ( CSVResourceData data in resources.data )
		{
			// For example the third of five entries shows "3 / 5 files"; file_index is read before
			// it is incremented.
			ResetUI( LangConf.GetText( "text_download_assets" ) + " " + ( file_index++ ) + " / " + resources.data.Length + " files" );

			RecalculateTimelimit( data.size );

			string file_path = GetAssetFile( data.name );
			// Entry names come from the downloaded index, so a name such as "../x" that resolves
			// outside the save dir stops the whole run.
			if ( !IsInsideSaveDir( file_path ) )
			{
				ResetError( "CSV Resource Info File Error : invalid name " + data.name , true );
				yield break;
			}

			if ( File.Exists( file_path ) ) 
			{
				SetPercent( 1.0f );
			}
			else
			{
				yield return StartCoroutine( Download( false , data.url , file_path ) );
			}

			if ( !string.IsNullOrEmpty( www_error ) )
			{ 
				// Deleting the failed file keeps the File.Exists check from treating a partly
				// written file as complete on retry.
				if ( File.Exists( file_path ) )	File.Delete( file_path );
				yield break;
			}
		}
	}

	IEnumerator CheckStatus()
	{
		yield return null;
	}

	void DisposeWWW()
	{
		www.Dispose();
		www = null;
		if ( !string.IsNullOrEmpty( www_error ) && DebugHelper.enableLog )
		{
			Debug.LogError( www_error );
		}
	}

	void ResetError( string error , bool logerror )
	{		
		www_error = error;

		if ( logerror && DebugHelper.enableLog )
		{
			Debug.LogError( error );
		}
	}

	void ResetUI( string text )
	{
		SetText( text );
		SetPercent( 0.0f );
		Label_Error.text = string.Empty;
	}

	void RecalculateTimelimit( int size )
	{
		time_limit = 30.0f;
		// A size of zero or less keeps the 30 second default.
		if ( 0 < size )
		{
			// Allows 100000 size units per second: a size of 5000000 gives 50 seconds, while
			// 1000000 gives 10 and so stays at 30.
			float limit = size / 100000.0f;
			if ( 30.0f < limit )
			{
				time_limit = limit;
			}

			Debug.LogWarning( "Time Limit : " + time_limit );
		}
	}

	private IEnumerator Download( bool isVersion , string url , string filepath )
	{
		if ( isVersion )
		{
			if ( DebugHelper.enableLog ) Debug.Log( "DownloadVersion(" + url + "," + filepath + ")" );
		}
		else
		{
			if ( DebugHelper.enableLog ) Debug.Log( "DownloadResource(" + url + "," + filepath + ")" );

		}
		

		bool error = false;

		float fElapsed = 0.0f;

		try
		{
			www = new WWW( url );
		}
		catch ( System.Exception ex )
		{
			error = true;
			ResetError( ex.ToString() , true );
		}
		
		//--------------------------------------------------------------------------------------------------------------------
		// If not error and WWW is not done
		// continue until timelimit excess or done
		//--------------------------------------------------------------------------------------------------------------------
		if ( !error){
			// The loop ends when the request finishes, reports an error, or the summed frame time
			// reaches time_limit; progress is mirrored to the slider each frame.
			while ( !www.isDone && www.error == null  && fElapsed < time_limit )
			{			
				yield return null;
				
				fElapsed += Time.deltaTime;
				
				SetPercent( www.progress );
			}
		}

		//--------------------------------------------------------------------------------------------------------------------
		// If error while creating WWW
		// error
		//--------------------------------------------------------------------------------------------------------------------
		if ( error)
		{
			DisposeWWW();
			yield break;
		}
		
		//--------------------------------------------------------------------------------------------------------------------
		// If not error , timelimit excess and WWW not done
		// error
		//--------------------------------------------------------------------------------------------------------------------
		if ( fElapsed >= time_limit )
		{
			// The timeout marker is not logged here; Start shows a dedicated timeout message for
			// it.
			ResetError( "timeout" , false );
			DisposeWWW();
			yield break;
		}
		
		//--------------------------------------------------------------------------------------------------------------------
		// If not error , within timelimit but WWW has error
		// error
		//--------------------------------------------------------------------------------------------------------------------
		if ( www.error != null)
		{
			ResetError( www.error , false );
			DisposeWWW();
			yield break;
		}
		
		//--------------------------------------------------------------------------------------------------------------------
		// If not error and WWW downloading completed
		// write file
		//--------------------------------------------------------------------------------------------------------------------
		Prepare();

		// Prepare has already run just above, so the folder exists before File.Create.
		try
		{
			FileStream file = File.Create( filepath );
			file.Write( www.bytes , 0 , www.bytes.Length);
			file.Close();
			
		}catch( System.Exception ex )
		{
			ResetError( ex.ToString() , true );
			yield break;
		}

		yield break;
	}

	/// <summary>
	/// Hides the redownload button.
	/// </summary>
	void OnRedownload()
	{
		// Hiding the button is what releases the wait loop in Start.
		NGUITools.SetActive( Button_Redownload , false );
	}
}
