/*
 * Gathers static helpers on the partial Util class. UpdateRPCRequests sends queued RPC requests
 * one after another and, when the queue is empty during play, sends a ping. Other helpers apply
 * saved audio options to the main camera, pick objects under the mouse with raycasts and an
 * optional alpha test, and merge hashtables. The rest rewrite ids and chat text and run the
 * account deletion and relogin flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Util
{
    public class ReqStruct
    {
        public string reqname_;
        public string reqmessage_;
        public int reqamount_;

        public ReqStruct(string _name, string _message, int? _amount)
        {
            this.reqname_ = _name;
            this.reqmessage_ = _message;
            // A null amount is stored as 0.
            this.reqamount_ = (_amount != null) ? (int)_amount : 0;
        }
    }

    public class TileCheckInfo
    {
        public int tileGapX;
        public int tileGapY;
        public bool applyTileSize = true;

        public TileCheckInfo(int _tileGapX, int _tileGapY, bool _applyTileSize)
        {
            tileGapX = _tileGapX;
            tileGapY = _tileGapY;
            applyTileSize = _applyTileSize;
        }
    }

    public delegate void DamagePatternDelegate(int tileX, int tileY, int damage);

	public class RPCRequestItem
	{
		public RPCRequest req;
		public RPCClient.OKHandler okHandler;
		public RPCClient.ErrorHandler errHandler;
		
		public RPCRequestItem(RPCRequest _req, RPCClient.OKHandler _ok, RPCClient.ErrorHandler _error)
		{
			this.req = _req;
			this.okHandler = _ok;
			this.errHandler = _error;
		}
	}
	
	/// <summary>
	/// Never ends, so it must run as a coroutine. Items leave RPCRequestItems first in, first out,
	/// and each send waits until rpc.isPending clears plus 0.2 seconds before the next.
	/// </summary>
	public static IEnumerator UpdateRPCRequests()
	{
		while ( true )
		{
			RPCClient rpc = RPC;
			if ( rpc != null )
			{
				if ( RPCRequestItems.Count > 0 )
				{
					RPCRequestItem requestItem = RPCRequestItems[0];
					// The item is removed before sending, so it is not sent again whatever its
					// outcome.
					RPCRequestItems.RemoveAt( 0 );
					
					StartCoroutine( rpc.Send( requestItem.req, requestItem.okHandler, requestItem.errHandler, true ) );
					while ( rpc.isPending )
						yield return null;
					
					yield return new WaitForSeconds( 0.2f );
				}
				else if ( WarcloudApp.Main != null && WarcloudApp.Main.Script != null && WarcloudApp.Main.Script.phase == _Main.Phase.InGame && rpc.isPingTiming )
				{
					// Pings only when nothing is queued, the main script is in the InGame phase
					// and the client reports ping timing.
					SendRPCPing();
				}
			}
			
			yield return null;
		}
	}

	private static void SendRPCPing()
	{
		CheckPing pingReq = new CheckPing();
		
		Delegate.MyOKHandler ok = delegate(object req, RPCClient client) {
		};
		
		Delegate.MyErrorHandler err = delegate(object req, RPCClient client) {
		};
		
		RPC_Send( pingReq, new RPCHandlers( ok, err ) );
	}
	
	/// <summary>
	/// Splits on 'x', so "640x480" gives (640, 480). Text without an 'x' leaves tmp too short and
	/// throws, and any parts after the second are ignored.
	/// </summary>
	public static Vector2 _ParseSize(string _s)
	{
		string[] tmp = _s.Split('x');
		return new Vector2(float.Parse(tmp[0]), float.Parse(tmp[1]));
	}

	public static void StartScene() {
		// garbage collection
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Only the first AudioSource on the main camera is treated as music. With no sources it
	/// returns; otherwise it enables and plays that source when the music option is on, and stops
	/// and disables it when off.
	/// </summary>
	static public void CheckMusicOption() {
		JSystemConfig saveData = PConf.Ins.Value;
		UnityEngine.AudioSource[] audioSources = UnityEngine.Camera.main.GetComponents<UnityEngine.AudioSource>();
		UnityEngine.AudioSource musicPlayer = null;
		if ( audioSources.Length == 0) {
			return;
		} else if( audioSources.Length == 1) {
			musicPlayer = audioSources[0];
		} else {
			// When there are two or more sources, the first one is taken as the music player.
			musicPlayer = audioSources[0];
		}
		if ( saveData.music) {
			if(null != musicPlayer) {
				musicPlayer.enabled = true;
			}
			if(null != musicPlayer) {
				musicPlayer.Play();
			}
		} else {
			if(null != musicPlayer) {
				musicPlayer.Stop();
			}
			if(null != musicPlayer) {
				musicPlayer.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Returns when the main camera has fewer than two AudioSources. Otherwise it sets the first
	/// two volumes to 1 when the sound option is on and to 0 when off, leaving later sources
	/// untouched.
	/// </summary>
	static public void CheckSoundOption() {
		JSystemConfig saveData = PConf.Ins.Value;
		UnityEngine.AudioSource[] audioSources = UnityEngine.Camera.main.GetComponents<UnityEngine.AudioSource>();
		UnityEngine.AudioSource musicPlayer = null;
		UnityEngine.AudioSource effectPlayer = null;
		if ( audioSources.Length == 0) {
			return;
		} else if( audioSources.Length == 1) {
			return;
		}
		musicPlayer = audioSources[0];
		effectPlayer = audioSources[1];
		if ( saveData.sound) {
			if(null != musicPlayer) {
				musicPlayer.volume = 1.0f;
			}
			if(null != effectPlayer) {
				effectPlayer.volume = 1.0f;
			}
		} else {
			if(null != musicPlayer) {
				musicPlayer.volume = 0.0f;
			}
			if(null != effectPlayer) {
				effectPlayer.volume = 0.0f;
			}
		}
	}

	static public void SetMainTexture(object _obj, Texture _tex) {
		if ( typeof(UnityEngine.GameObject) == _obj.GetType() ) {
			UnityEngine.GameObject obj = (UnityEngine.GameObject)_obj;
			obj.renderer.material.mainTexture = _tex;
		}
	}
	
	static public void SetMainTexture(object _obj, string _texname) {
		if ( typeof(UnityEngine.GameObject) == _obj.GetType() ) {
			UnityEngine.GameObject obj = (UnityEngine.GameObject)_obj;
			obj.renderer.material.mainTexture = (UnityEngine.Texture)UnityEngine.Resources.Load(_texname);
		}
	}
	
	public static GameObject GameObjectAtMousePosition()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		if( Physics.Raycast(ray, out hitInfo) )
		{
			return hitInfo.collider.gameObject;
		}
		return null;
	}

	public static bool GameObjectAtMousePosition(GameObject _go)
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		if( _go.collider.Raycast(ray, out hitInfo, float.MaxValue) ) {
			return true;
		}
		return false;
	}

	public static GameObject GameObjectAtMousePositionEx()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// RaycastAll returns hits in no set order, so the first qualifying hit in the array wins,
		// not necessarily the nearest.
		RaycastHit[] hitInfoes = Physics.RaycastAll(ray);
		foreach(var hitInfo in hitInfoes) {
			if("Background" == hitInfo.collider.name) continue;
			if("ZeroGround" == hitInfo.collider.name) continue;
			Vector3 localHit = hitInfo.transform.InverseTransformPoint(hitInfo.point);
			Texture2D texture = hitInfo.collider.gameObject.renderer.material.GetTexture("_MainTex") as Texture2D;
			// Maps the zero-centred local hit to texels with x mirrored. For a 256 by 256 texture,
			// a local hit of (0.25, 0.1) gives (64, 153.6), which reads pixel (64, 153).
			Vector2 texCoord = new Vector2(texture.width * (0.5f - localHit.x), texture.height * (0.5f + localHit.y));
			Color pixel = texture.GetPixel((int)texCoord.x, (int)texCoord.y);
			// Any alpha above zero counts, so fully transparent texels let the pick fall through
			// to the next hit.
			if(0.0f < pixel.a) {
				return hitInfo.collider.gameObject;
			}
		}
		return null;
	}

	public static bool GameObjectAtMousePositionEx(GameObject _go)
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		if( _go.collider.Raycast(ray, out hitInfo, float.MaxValue) ) {
			Vector3 localHit = hitInfo.transform.InverseTransformPoint(hitInfo.point);
			Texture2D texture = hitInfo.collider.gameObject.renderer.material.GetTexture("_MainTex") as Texture2D;
			Vector2 texCoord = new Vector2(texture.width * (0.5f - localHit.x), texture.height * (0.5f + localHit.y));
			Color pixel = texture.GetPixel((int)texCoord.x, (int)texCoord.y);
			if(0.0f < pixel.a) {
				return true;
			}
			return false;
		}
		return false;
	}

	static public void LogToServer(string log)
	{
		try {
			string uid = string.Empty;
			if( null != RPC && null != RPC.me && null != RPC.me.account )
			{
				uid = RPC.me.account.id;
			}
			WarstoryBillingGuard.Save_Log(uid, log);
		}
		catch(System.Exception e)
		{
			// Any exception from saving is swallowed and shown only when debug logging is on.
			if( DebugHelper.enableLog)
				Debug.LogWarning(e);
		}
	}
	
	enum TimeKeyword { Day = 0, Hour, Min, Sec, Max }
	
	// 주어진 id 리스트에 해당하는 목록이 남아 있는지를 확인하는 함수.
	public static bool HasPlayTimeAchievement()
    {
		foreach( var mission in Mode.abs_me.missions.Values ) {
			// Returns true as soon as any of these eight daily play-time missions is present and
			// not yet completed.
			if ( mission.id == "us-pt1-daily" ||
				mission.id == "us-pt2-daily" ||
				mission.id == "us-pt3-daily" ||
				mission.id == "us-pt4-daily" ||
				mission.id == "ger-pt1-daily" ||
				mission.id == "ger-pt2-daily" ||
				mission.id == "ger-pt3-daily" ||
				mission.id == "ger-pt4-daily" ) {
					if ( mission.is_completed == false ) {
						return true;
					}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the first mission with either facebook id, or null when the player data or its
	/// missions are missing.
	/// </summary>
	public static JsonAchievement GetRegisterFacebookMission()
	{
		if ( Mode.abs_me == null || Mode.abs_me.missions == null )
			return null;
		
		foreach( var mission in Mode.abs_me.missions.Values ) {
			if ( mission.id == "us-facebook" || mission.id == "ger-facebook" )
				return mission;
		}
		return null;
	}

	public static bool IsFirstCharged()
	{
		if ( Mode.abs_me != null && Mode.abs_me.force != null && Mode.abs_me.force.flags != null) {
			for( int i = 0; i < Mode.abs_me.force.flags.Length; ++i ) {
				var flag = Mode.abs_me.force.flags[i];
				if ( flag.name == "first_charged" ) {
					// Only the first flag named first_charged is checked, and it counts only when
					// its value is "1"; a missing flag gives false.
					return ( flag.value.ToLower() == "1" );
				}
			}
		}
		return false;
	}

	/// <summary>
	/// XORs each character with the key character at its index modulo the key length, so index 5
	/// uses key[1]. Applying it twice restores the input.
	/// </summary>
	public static string XOR(string message) {
		string key = "word";
		string decrypted = string.Empty;
		for (int i = 0; i < message.Length; i++) {
			decrypted += (char)(message[i] ^ key[i % key.Length]);
		}
		return decrypted;
	}
	
	public static string GetLocalizeKey(GameObject go)
	{
		UILocalize locale = go.GetComponent<UILocalize>();
		if ( null == locale )
        {
			locale = go.GetComponentInChildren<UILocalize>();
		}
		if ( locale )
        {
			return locale.key;
		}

		return string.Empty;
	}
	
	public static bool SetLocalize(GameObject go, string key)
	{
		UILocalize locale = go.GetComponent<UILocalize>();
		if ( null == locale )
        {
			locale = go.GetComponentInChildren<UILocalize>();
		}
		if ( locale )
        {
			locale.key = key;
			locale.Localize();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds a new table from the entries of added, then the entries of add, which win on equal
	/// keys: {a:1, b:2} and {b:3, c:4} give {a:1, b:3, c:4}. Null inputs count as empty.
	/// </summary>
	public static Hashtable HashSum(Hashtable added, Hashtable add)
	{
		Hashtable hash = new Hashtable();
		
		if( null == added )
		{
			added = new Hashtable();
		}
		if( null == add )
		{
			add = new Hashtable();
		}
		
		foreach(DictionaryEntry entry in added)
		{
			hash.Add(entry.Key, entry.Value);
		}
		
		foreach(DictionaryEntry entry in add)
		{
			if( hash.ContainsKey(entry.Key) )
			{
				hash[entry.Key] = entry.Value;
			}
			else
			{
				hash.Add(entry.Key, entry.Value);
			}
		}
		
		return hash;
	}

	/// <summary>
	/// Strips a leading "tu_" and a trailing "_e" independently, so both "tu_abc_e" and "abc_e"
	/// become "abc".
	/// </summary>
	public static string ConvTutorialUnitID(string id)
	{
		string newid = id;
		
		if ( newid.StartsWith("tu_") )
		{
			newid = newid.Remove(0, 3);
		}
		
		if ( newid.EndsWith("_e") )
		{
			newid = newid.Remove(newid.Length - 2, 2);
		}
		
		return newid;
	}
	
	/// <summary>
	/// Only text starting with "metamsg/" is converted. The second segment is a LangConf key whose
	/// %s becomes {0}, which is then filled with the third segment. Fewer than three segments
	/// throws.
	/// </summary>
	public static string ConvMetaChat(string text)
	{
		string newText = (string)text.Clone();
		if ( newText.StartsWith("metamsg/") )
		{
			string[] meta = newText.Split('/');
			string key = meta[1];
			string convText = LangConf.GetText(key);
			convText = convText.Replace("%s", "{0}");
			string name = meta[2];
			newText = string.Format(convText, name);
		}
		return newText;
	}

	/// <summary>
	/// Clears local combat saves and shows the wait screen before sending. On success it logs out
	/// of Facebook if logged in, clears the external user and friends, and starts the relogin
	/// coroutine; either outcome hides the wait screen.
	/// </summary>
	public static void DeleteForce()
	{
		if ( DebugHelper.enableLog)
			Debug.Log("dev0001--------------Mode.me.account.user_id : " + Mode.me.account.user_id);
		CombatSimulator.RemoveAllSaves();

		ShowLoadingWait(true);

		DeleteForce req = new DeleteForce(Mode.me.account.user_id);
		
		Delegate.MyOKHandler ok = delegate(object _req, RPCClient client) {
			if ( FB.IsLoggedIn )
			{
				FB.Logout();
				ExternalAPIModule.mExtUser = null;
				ExternalAPIModule.ClearSNSFriends();
			}
			
			StartCoroutine( CO_WaitRelogin() );
			ShowLoadingWait(false);
		};
		
		Delegate.MyErrorHandler err = delegate(object _req, RPCClient client) {
			ShowLoadingWait(false);
			Debug.Log("DeleteForce error");
		};
		
		RPC_Send(req, new RPCHandlers(ok, err));
	}
	
	/// <summary>
	/// Waits one frame, then keeps yielding until FB.IsLoggedIn is false before asking Helper.View
	/// to relogin.
	/// </summary>
	public static IEnumerator CO_WaitRelogin()
	{
		yield return null;
		
		while( FB.IsLoggedIn )
		{
			if ( false == FB.IsLoggedIn )
				break;
			
			yield return null;
		}

		Helper.View.Relogin();
	}
}
