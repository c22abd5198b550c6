#define ASSERT_LOG
#define TRACE_LOG

using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UT.JSON;

public class RPCClient : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////
	// definition
	//////////////////////////////////////////////////////////////////////////
	public class RPCHistory
	{
		public enum State
		{
			Create,
			Pending,
			Request,
			RequestError,
			HttpError,
			Timeout,
			Receive,
			ReceiveError,
			HandleResponse,
			OnOK,
			HandleError,
			OnError,
			Complete,
			Max,
		}
		
		public string rpcName;
		public float[] times = new float[(int)State.Max];
		
		public RPCHistory(string uri)
		{
			rpcName = uri;
			
			for (int i = 0; i < (int)State.Max; ++i)
				times[i] = 0;
			
			Record(State.Create);
		}
		
		public void Record(State state)
		{
			times[(int)state] = Time.realtimeSinceStartup;
		}
		
		public override string ToString()
		{
			string str = "{" + rpcName + ":";
			
			for (int i = 0; i < (int)State.Max; ++i) {
				if (times[i] != 0) {
					if (i > 0 && string.IsNullOrEmpty(str) == false)
						str += ",";
					
					str += string.Format("{0}={1:0.##}", (State)i, times[i]);
				}
			}
			str += "}";
			
			return str;
		}
	}
	
	public delegate System.Collections.IEnumerator RewardHandler(JsonRewardType reward);
	public delegate System.Collections.IEnumerator OKHandler(object req, RPCClient client);
	public delegate System.Collections.IEnumerator ErrorHandler(object req, RPCClient client);
	public delegate System.Collections.IEnumerator EventHandler(string eventType, object eventObject);
	
	private class ResponseError
	{
		public JsonError error { get; set; }
	}
	//////////////////////////////////////////////////////////////////////////
	// static
	//////////////////////////////////////////////////////////////////////////
	static public string apiVersion = "1.3.2";
	
	static private List<RPCHistory> sHistory = new List<RPCHistory>();
	static public string history {
		get {
			string rv_s = string.Empty;
			foreach (RPCHistory e in sHistory) {
				if (string.IsNullOrEmpty(rv_s) == false)
					rv_s += ", ";
				rv_s += e.ToString();
			}
			return rv_s;
		}
	}
	static public List<RPCHistory> historyList {
		get { return sHistory; }
	}

	static public bool updatingFromServer = false;

	//////////////////////////////////////////////////////////////////////////
	// members
	//////////////////////////////////////////////////////////////////////////
	[System.NonSerialized]
	private Dictionary<string, string> cookies_;
	private Dictionary<string, string> hosts;
	[System.NonSerialized]
	public string temp_host;
	public string host_key;
	public string host {
		get {
			if (string.IsNullOrEmpty(this.temp_host))
				return hosts[this.host_key];
			
			return this.temp_host;
		}
	}
	
	public bool dumpResponse;
	
	public string dumpResponsePath;
	
	public Me me;
	public Me neighbor;

	[System.NonSerialized]
	public Metadata metadata;
	public bool metadata_loaded;
	
	private float lastRequestTime;
	
	private IntervalChecker ic_;
	
	public float authExpireTime;
	
	public bool is_gzip_supported {
		get 
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				return false;
			}

			return true;
		}
	}
	
	//////////////////////////////////////////////////////////////////////////
	// public
	//////////////////////////////////////////////////////////////////////////
	public RPCClient()
	{
		cookies_ = new Dictionary<string, string>();

		hosts = new Dictionary<string, string> {
			{ "local", "http://localhost:8088" },
			{ "oneworld", "http://game-server.example:8088" },
			{ "oneworld_qa", "http://203.0.113.10:8088" },
			{ "enmasse", "http://203.0.113.11:8088" },
			{ "enmasse_qa", "http://203.0.113.12:8088" },
		};
		host_key = "dev";
		
		dumpResponse = true;
		dumpResponsePath = "./json/";

		ic_ = new IntervalChecker(1.0f);
		authExpireTime = 3600;
		isHandled = true;
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		host_key = BaseExternalAPICaller.GetHostKey().Trim();

		if(DebugHelper.enableLog)
			Debug.Log("RPCClient awake...");

		if (UnityEngine.Application.isEditor)
			dumpResponse = true;
		else
			dumpResponse = false;
		if(dumpResponse && Directory.Exists(dumpResponsePath) == false)
			Directory.CreateDirectory(dumpResponsePath);
	}


	
	void Update()
	{
		if (ic_.Pass) {
			return;
		}

		if (me != null) {
			me.Update();
		}
		if (neighbor != null) {
			neighbor.Update();
		}
	}
	
	public bool isAuthorized {
		get { return (cookies_.Count > 0); }
	}
	public bool isPingTiming {
		get { return (lastRequestTime > 0 && Time.realtimeSinceStartup - lastRequestTime > 300); }
	}

	public void ClearCookie()
	{
		if (cookies_ != null) {
			if(DebugHelper.enableLog)
				Debug.Log("dev01-------------------ClearCookie");
			cookies_.Remove("WCSID");
		}
	}
	
	public string SessionID {
		get {
			string temp = cookies_["WCSID"];
			return temp.Substring(temp.IndexOf('=') + 1);
		}
	}
	
	private string cookie {
		get {
			var list = new List<string>();
			foreach (var key in cookies_.Keys)
			{
				list.Add(cookies_[key]);
			}
			return String.Join(";", list.ToArray());
		}
	}

	public IEnumerator Send(RPCRequest req, RPCClient.OKHandler onOK, RPCClient.ErrorHandler onError, bool queueing)
	{
		var history = new RPCHistory(req.uri);
		sHistory.Add(history);
		
		if (!req.Validate(this)) {
			if(DebugHelper.enableLog)
				Debug.LogWarning("invalid request. cancel send.");
			req.error = new JsonError("ValidateError", "invalid request");
		}

		float fElapsed = 0.0f;

		if (queueing) {
			while (isPending && fElapsed < req.timeout) {
				#if !SKIP_QUEUE // SKIP_QUEUE will not use in public build.
				yield return 0;
				fElapsed += Time.deltaTime;
				#endif
			}
			
			isPending = true;
		}
		history.Record(RPCHistory.State.Pending);

		string baseHost = (string.IsNullOrEmpty(req.host) == false ? req.host : host);
		string url = baseHost + req.uri;
		if(DebugHelper.enableLog)
		{
			Debug.Log("[Request] " + req.method + " " + url);
			if (baseHost != host) {
				Debug.Log("this request will be sent to " + baseHost);
			}
		}

		WWWForm form = null;
		Hashtable headers = null;
		WWW www = null;
		bool error = false;
		string errorMsg = "";
		string useragent = "";
		try {
			form = new WWWForm();
			form.AddField("method", req.method);
			foreach (var kv in req.param) {
				form.AddField(kv.Key, kv.Value);
				if(DebugHelper.enableLog)
					Debug.Log(String.Format("  {0}: {1}", kv.Key, kv.Value));
			}

			headers = new Hashtable();
			
			if(is_gzip_supported == true)
				headers["Accept-Encoding"] = "gzip";

			useragent = "warstory/" + apiVersion;

			if(is_gzip_supported == true)
			{
				useragent += (" gzip");
			}

			useragent += (" android");
			
			if(ContentsConfig.use_app01_market == true)
			{
				useragent += (" pritadex");
			}
			else if(ContentsConfig.use_pubgame_market == true)
			{
				useragent += (" pubgame");
			}
			
			if(string.IsNullOrEmpty(ExternalAPIModule.DEVICE_NAME) == false)
			{
				useragent += (" " + ExternalAPIModule.DEVICE_NAME);
			}

			if(string.IsNullOrEmpty(ExternalAPIModule.ANDROID_VERSION) == false)
			{
				useragent += (" ver/" + ExternalAPIModule.ANDROID_VERSION);
			}

			headers["User-Agent"] = useragent;
			if (isAuthorized) {
				headers["COOKIE"] = cookie;
			}
			else
			{
				if(DebugHelper.enableLog)
					Debug.Log("  cookie: not found");
			}
			
			history.Record(RPCHistory.State.Request);
			www = new WWW(url, form.data, headers);

			www.threadPriority = ThreadPriority.High;

			if(DebugHelper.enableLog)
				Debug.Log("  http request sent...");
			if (queueing) {
				lastRequestTime = Time.realtimeSinceStartup;
			}
		} catch (Exception ex) {
			history.Record(RPCHistory.State.RequestError);
			error = true;
			errorMsg = ex.ToString();
			if(DebugHelper.enableLog)
				Debug.LogWarning(ex);
			
			if(DebugHelper.enableDump)
				DebugHelper.AppendDump(req.uri + ":" + ex.ToString());

			BaseExternalAPICaller.CallFlurryError("RPCCLIENT", errorMsg, "EXCEPTION");
		}
		
		
		if(error == false)
		{
		while(www.isDone == false && string.IsNullOrEmpty(www.error) && fElapsed < req.timeout) {
			#if !SKIP_QUEUE // SKIP_QUEUE will not use in public build.
			yield return 0;
			fElapsed += Time.deltaTime;
			#endif
		}
		}
		if (queueing) {
			isPending = false;
			isHandled = false;
		}

		if (error) {
			if (www != null)
				www.Dispose();
			www = null;
			
			if(DebugHelper.enableLog)
				Debug.LogWarning("error occured");
		} else if (fElapsed >= req.timeout) {
			history.Record(RPCHistory.State.Timeout);
			www = null;
			req.error = new JsonError("TimeoutError", fElapsed.ToString());
		} else if (string.IsNullOrEmpty(www.error) == false) {
			history.Record(RPCHistory.State.HttpError);
			req.error = new JsonError("HttpError", www.error);
			if(DebugHelper.enableLog)
				Debug.LogWarning("httperror!!! " + www.error);
		} else {
			history.Record(RPCHistory.State.Receive);
			try {
				if (fElapsed >= req.timeout / 2) 
				{
					if(DebugHelper.enableLog)
						Debug.LogWarning(String.Format("[Response] {0:0.00}s elapsed", fElapsed));
				}
				else if(DebugHelper.enableLog)
					Debug.Log(String.Format("[Response] {0:0.00}s elapsed", fElapsed));

				if(DebugHelper.enableLog)
				{
					foreach (var kv in www.responseHeaders) {
						Debug.Log("***** [" + kv.Key + "]" + kv.Value);
					}
				}
				string contentEncoding;

				www.responseHeaders.TryGetValue("Content-Encoding", out contentEncoding);
				if (string.IsNullOrEmpty(contentEncoding)) 
					www.responseHeaders.TryGetValue("CONTENT-ENCODING", out contentEncoding);
				
				if (string.IsNullOrEmpty(contentEncoding)) 
					www.responseHeaders.TryGetValue("WC-Content-Encoding", out contentEncoding);
				
				if (string.IsNullOrEmpty(contentEncoding)) 
					www.responseHeaders.TryGetValue("WC-CONTENT-ENCODING", out contentEncoding);

				
				bool isGzipped = contentEncoding == "gzip";
				string res;
				if (isGzipped) {
					if(DebugHelper.enableLog)
						Debug.Log("[gzip] " + www.bytesDownloaded + "bytes");
					byte[] decompressed = Ionic.Zlib.GZipStream.UncompressBuffer(www.bytes);
					if(DebugHelper.enableLog)
						Debug.Log("[gzip uncompress] " + decompressed.Length + "bytes");
					res = System.Text.Encoding.UTF8.GetString(decompressed);
				} else {
					if(DebugHelper.enableLog)
						Debug.Log("[plain] " + www.bytesDownloaded + "bytes");
					res = www.text;
				}
				if(DebugHelper.enableLog)
					Debug.Log(res);
				
				bool cookieFound = false;
				string setCookie;

				www.responseHeaders.TryGetValue("Set-Cookie", out setCookie);
				if (string.IsNullOrEmpty(setCookie)) 
					www.responseHeaders.TryGetValue("SET-COOKIE", out setCookie);

				if(setCookie != null && setCookie.Length > 0)
				{	
					var rawCookie = setCookie.Split(';')[0];
					var cookieName = rawCookie.Split('=')[0];

					cookies_[cookieName] = rawCookie;
					cookieFound = true;
				}
				if (cookieFound) 
				{
					foreach (var kv in cookies_) 
					{
						if(DebugHelper.enableLog)
							Debug.Log("  cookie: " + kv.Key);
					}
				} 
				else if (isAuthorized) 
				{
					if(DebugHelper.enableLog)
						Debug.Log("  cookie not found from response but authorized.");
				} 
				else 
				{
					if(DebugHelper.enableLog)
						Debug.Log("  cookie not found from response.");
				}
				

				if(dumpResponse && Application.isEditor)
				{
					
					var urls = www.url.Split(new char[]{'/'}, System.StringSplitOptions.RemoveEmptyEntries);
					var api = urls[urls.Length-1];
					var filename = string.Format("{0}{1}-{2}.json", dumpResponsePath, api, DateTime.Now.ToString("yyyyMMdd-HHmmss"));
					using(TextWriter f = new StreamWriter(filename))
					{
						f.Write(res);
					}
				}

				req.responseText = res;

				bool isJson = false;
				string contentType;
				if (www.responseHeaders.TryGetValue("Content-Type", out contentType)) {
					if (contentType.Contains("json")) {
						isJson = true;
					}
				} else if (string.IsNullOrEmpty(res) == false) {
					if ((res[0] == '{' && res[res.Length-1] == '}') || (res[0] == '[' && res[res.Length-1] == ']')) {
						isJson = true;
					}
				}
				if (isJson) {
					if(DebugHelper.enableLog)
						Debug.Log("json response. try to parse json...");
					try
					{
						var h = UT.JSON.Parser.ParseJSON(res);
						if (h.ContainsKey("error")) {
							req.error = new JsonError();
							UT.JSON.Loader.Parse((Hashtable)h["error"], out req.error);
						} else {
							req.Parse(h);
						}
					}
					catch(Exception e)
					{
						req.error = new JsonError("ParseError", e.ToString());
					}
				} else {
					if(DebugHelper.enableLog)
						Debug.Log("non-json response. skip parsing...");
				}
			} catch(Exception ex) {
				history.Record(RPCHistory.State.ReceiveError);
				error = true;
				errorMsg = ex.ToString();
				
				if(DebugHelper.enableLog)
					Debug.LogWarning(ex);
				
				if(DebugHelper.enableDump)
					DebugHelper.AppendDump(req.uri + ":" + ex.ToString());

				BaseExternalAPICaller.CallFlurryError("RPCCLIENT", errorMsg, "EXCEPTION");
			}	
		}
		
		if(error)
		{
			req.error = new JsonError("ExceptionError", errorMsg);
		}
		
		if (req.error == null) {
			history.Record(RPCHistory.State.HandleResponse);
			yield return StartCoroutine(req.HandleResponse(this));
			if (req.error == null && onOK != null) {
				history.Record(RPCHistory.State.OnOK);
				yield return StartCoroutine(onOK(req, this));
			}
		}

		if (req.error != null) {
			history.Record(RPCHistory.State.HandleError);
			if(DebugHelper.enableLog)
				Debug.LogError(req.error.ToString());

			yield return StartCoroutine(req.HandleError(this));
			if (onError != null) {
				history.Record(RPCHistory.State.OnError);
				yield return StartCoroutine(onError(req, this));
			}
		}

		if (queueing) {
			isHandled = true;
		}
		history.Record(RPCHistory.State.Complete);
		while (sHistory.Count > 10) {
			sHistory.RemoveAt(0);
		}
		yield break;
	}
	
	public EventHandler onEvent;
	
	public IEnumerator OnEvents(JsonEvent[] events) {
		if (events == null)
			yield break;

		foreach (var e in events) {
			if (DebugHelper.enableLog)
				Debug.Log("  event:" + e.type);
			var d = e.data as Hashtable;
			if (d == null) {
				Debug.LogWarning("event is null!! it might be the event that client doesn't handle. " + e.type);
				continue;
			}
			object eventObject = null;
			if (e.type == "update" || e.type == "remove") {
				var isUpdate = (e.type == "update");
				var kind = d["kind"] as string;
				if (string.IsNullOrEmpty(kind)) {
					Debug.LogError("event kind is null!! it might be the event that client doesn't handle. ");
					continue;
				}

				if(DebugHelper.enableLog)
					Debug.Log("  [event] update:" + kind);
				if (kind == "Unit") {
					JsonUnit u;
					UT.JSON.Loader.Parse(d, out u);
					if (isUpdate) {
						me.units.update(u.id, u);
					} else {
						me.units.remove(u.id);
					}
					eventObject = u;
				} else if (kind == "Rating") {
					JsonRating rating;
					UT.JSON.Loader.Parse(d, out rating);
					me.rating = rating;
					eventObject = rating;
				} else if (kind == "GameItem") {
					JsonGameItem gameItem;
					UT.JSON.Loader.Parse(d, out gameItem);
					if (isUpdate) {
						me.items.update(gameItem.id, gameItem);
					} else {
						me.items.remove(gameItem.id);
					}
					eventObject = gameItem;
				} else if (kind == "Building") {
					JsonBuilding building;
					UT.JSON.Loader.Parse(d, out building);
					if (isUpdate) {
						me.buildings.update(building.id, building);
					} else {
						me.buildings.remove(building.id);
					}
					if (Util.IsBombFactory(building)) {
						Helper.Support.__UpdateGameBuilding(building);
					}
					eventObject = building;
					
				} else if (kind == "Achievement") {
					JsonAchievement achv;
					UT.JSON.Loader.Parse(d, out achv);
					if (isUpdate) {
						me.missions.update(achv.id, achv);
					} else {
						me.missions.remove(achv.id);
					}
					eventObject = achv;
					
				} else if (kind == "Neighbor") {
					JsonNeighbor neighbor;
					UT.JSON.Loader.Parse(d, out neighbor);
					if (isUpdate) {
						me.neighbors.update(neighbor.id, neighbor);
					} else {
						me.neighbors.remove(neighbor.id);
					}
					eventObject = neighbor;
					
				} else if (kind == "Combat") {
					JsonCombat combat;
					UT.JSON.Loader.Parse(d, out combat);
					if (isUpdate) {
						me.combats.update(combat.id, combat);
					} else {
						me.combats.remove(combat.id);
					}
					eventObject = combat;
				} else if (kind == "Invasion") {
					JsonInvasion invasion;
					UT.JSON.Loader.Parse(d, out invasion);
					if (isUpdate) {
						me.invasions.update(invasion.id, invasion);
					} else {
						me.invasions.remove(invasion.id);
					}
					eventObject = invasion;
				} else if (kind == "Account") {
					UT.JSON.Loader.Parse(d, out Mode.abs_me.account);
					eventObject = Mode.abs_me.account;
					
				} else if (kind == "CombatGroup") {
					JsonCombatGroup cg;
					UT.JSON.Loader.Parse(d, out cg);
					if (isUpdate) {
						me.combat_groups.update(cg.id, cg);
					} else {
						me.combat_groups.remove(cg.id);
					}
					eventObject = cg;
				} else if (kind == "Shield") {
					UT.JSON.Loader.Parse(d, out Mode.abs_me.shield);
					eventObject = Mode.abs_me.shield;
					
				} else if (kind == "GameEvent") {
					JsonGameEvent ge;
					UT.JSON.Loader.Parse(d, out ge);
					var old = Mode.GetGameEvent(ge.category);
					Mode.abs_me.game_events.update(ge.id, ge);
					eventObject = ge;
					
				} else if (DebugHelper.enableLog) {
					Debug.LogError("[update] invalid event data: " + e.data);
				}
			} else if (e.type == "levelup") {
				JsonEventLevelUp ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
				
				StatisticsHelper.FireEvent_User_Levelup();
			} else if (e.type == "rank-changing") {
				JsonEventRankChanging ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "rank-changed") {
				JsonEventRankChanged ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "fame-levelup") {
				JsonEventFameLevelUp ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;

			} else if (e.type == "unit-levelup") {
				JsonEventUnitLevelUp ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "mission-completed") {
				JsonEventMissionCompleted ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
				
				StatisticsHelper.FireEvent_Mission_Complete(false, ev.id);
			} else if (e.type == "drop-weapon") {
				JsonEventDropWeapon ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "apply-buff") {
				JsonEventApplyBuff ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "neighbor-first-visit-reward") {
				JsonEventNeighborFirstVisitReward ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "neighbor-support-reward") {
				JsonEventNeighborSupportReward ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "kill-reward") {
				JsonEventKillReward ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "in-game-notice") {
				JsonEventInGameNotice ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
			} else if (e.type == "Play168Charge") {
				JsonPlay168Charge ev;
				UT.JSON.Loader.Parse(d, out ev);
				eventObject = ev;
				
			}
			if (onEvent != null && eventObject != null) {
				yield return StartCoroutine(onEvent(e.type, eventObject));
			}
		}
	}
	
	public RewardHandler onReward;
	
	public IEnumerator OnReward(JsonRewardType reward) {
		if (onReward != null)
		{
			yield return StartCoroutine(onReward(reward));

			StatisticsHelper.SendRewardEvent(reward, StatisticsHelper.SendLItemGetEvent);
		}
	}
	
	public IEnumerator LoadMetadata() {
		metadata_loaded = false;
		do {
			if (ObjectTag.Find(ObjectType.Dialog, "ErrorDialog") != null ||
			    ObjectTag.Find(ObjectType.Dialog, "SimpleConfirmDialog") != null ||
			    ObjectTag.Find(ObjectType.Dialog, "shutdown") != null)
			{
				yield return new WaitForSeconds(1.0f);
			}
			else
			{
				yield return Util.StartCoroutine(CheckMetadata());
				yield return null;
			}

		} while (!metadata_loaded);
	}
	
	public IEnumerator CheckMetadata()
	{
		if(DebugHelper.enableLog)
			Debug.Log("LoadMetadata");

		StatisticsHelper.FireEvent_Datasheet_Loading("begin");

		Metadata.Prepare();
		updatingFromServer = false;
		
		Util.ShowLoadingText("text_loading_version_check", Util.IsShowSplash());

		var req = new GetVersion(apiVersion);
		yield return StartCoroutine(Send(req, null, null, true));
		
		if(req.error != null) {
			Helper.View.Modal.ShowErrorDialog(req.error);
			yield break;
		}

		Util.ShowLoadingText("text_loading_metadata", Util.IsShowSplash());
		var vm = new VersionManager(req.responseText);
		var diff = vm.CompareVersions();
		if ( diff.Length > 0 ) {
			updatingFromServer = true;
			
			bool isSplash = Util.IsShowSplash();
			if (isSplash == false)
			{
				Util.ShowLoadingWait(true);
				
			}
			Util.ShowLoadingText("text_loading_metadata_update", isSplash);
			if(DebugHelper.enableLog)
				Debug.Log("diff: " + string.Join(" ", diff));
			var kinds = new List<string>();
			
			for ( int i = 0; i < diff.Length;  i++ )
				kinds.Add(diff[i]);
			
			int errorCount = 0;
			while ( kinds.Count > 0 ) {
				if (errorCount > 3) {
					if(DebugHelper.enableLog)
						Debug.LogWarning("too many errors...");
					yield break;
				}
				var kind = kinds[0];
				if (!IsCacheFileName(kind)) {
					if(DebugHelper.enableLog)
						Debug.LogWarning("invalid metadata kind: " + kind);
					kinds.RemoveAt(0);
					continue;
				}
				if(DebugHelper.enableLog)
					Debug.Log("downloading " + kind + "...");
				var www = new WWW(host + "/meta/" + kind);
				yield return www;
				if (string.IsNullOrEmpty(www.error) == false) {
					if(DebugHelper.enableLog)
						Debug.LogWarning("[" + kind + "] download error: " + www.error);
					errorCount++;
					continue;
				}
				var hash = VersionManager.Hash(www.bytes);
				string cacheFile = Metadata.GetCachePath(kind);
				if(DebugHelper.enableLog)
					Debug.Log("[" + kind + "] cache updated: " + cacheFile + ", hash=" + hash);
				File.WriteAllBytes(cacheFile, www.bytes);
				kinds.RemoveAt(0);
			}
			
			// refresh version
			vm.LoadFromCache();
		}
		
		metadata = new Metadata();
		
		try {
			metadata.LoadJsonHash(vm);
			metadata.Dump();
			metadata_loaded = true;
			StatisticsHelper.FireEvent_Datasheet_Loading("end");
		}
		catch(Exception e) {
			if(DebugHelper.enableLog)
				Debug.LogWarning("Metadata Error: " + e);

			Metadata.Cleanup();
			
			float blockTime = 5;
			Helper.View.Modal.ShowSimpleConfirm("text_metada_load_error", null, blockTime);
		}
		UIHelper.UpdateLanguageText();

		while(Util.IsShowSplash() == true)
		{
			yield return 0;
		}

		Util.ShowLoadingWait(false);
		yield return null;
	}
	
	private static bool IsCacheFileName(string name)
	{
		return !string.IsNullOrEmpty(name)
			&& name != "." && name != ".."
			&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
			&& name.IndexOfAny(new char[] { '/', '\\', ':' }) < 0
			&& Path.GetFileName(name) == name;
	}
	
	public bool isPending;
	public bool isHandled;
}
