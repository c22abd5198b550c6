/*
 * Ranking dialog with two tabs: tab 0 (TabType.Single) lists corps rankings for the current corps
 * season, and tab 1 lists the PvP leaderboard. SelectTab builds from cached data when there is
 * some; otherwise it clears the grid and requests data, PvP through a GetLeaderboard RPC cached in
 * the static PVPRanking, and corps through CO_RetrieveCorpsRanking, which polls CorpsHelper and a
 * leaderboard listener. Received data flows through GetRankingItems into CO_CreateRankingData or
 * CO_CreateCorpsRankingData, which add grid columns and yield a frame after every ten. The static
 * request flags and times outlive any one dialog until Reset clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;




using UI;



public class ranking_dialog : ScriptBase
{
	/// <summary>
	/// One grid row, built from a single source; the parameterless constructor makes a spacer row.
	/// </summary>
	[System.Serializable]
	public class RankingItem
	{
		public JsonSocialRankingItem 	socialRanking 	= null;		// campaign 랭킹
		public GetLeaderboard.LeaderboardItem				pvpRanking				= null;		// pvp 랭킹
		public GetLadderLeaderboard.LeaderboardItem			ladderRanking				= null;		// 래더 랭킹
		public JsonCorpsRanking 						corpsRanking			= null;		// 군단 랭킹

		public RankingItem()
		{
			socialRanking		= null;
			pvpRanking			= null;
		}
		public RankingItem(JsonSocialRankingItem _socialRanking)
		{
			socialRanking		= _socialRanking;
			pvpRanking			= null;
			ladderRanking		= null;
		}
		public RankingItem(GetLeaderboard.LeaderboardItem _pvpRanking)
		{
			ladderRanking		= null;
			pvpRanking			= _pvpRanking;
			socialRanking		= null;
		}
		public RankingItem(GetLadderLeaderboard.LeaderboardItem _ladderRanking)
		{
			ladderRanking		= _ladderRanking;
			socialRanking		= null;
			pvpRanking			= null;
		}
		public RankingItem(JsonCorpsRanking _ranking)
		{
			corpsRanking = _ranking;
		}

		/// <summary>
		/// Only the social, PvP and ladder sources are checked, so an item built from
		/// JsonCorpsRanking reports empty and its ranking and score are -1.
		/// </summary>
		public bool isEmpty { get { return socialRanking == null && pvpRanking == null && ladderRanking == null; } }
		/// <summary>
		/// Sources are tried in order social, PvP, ladder; -1 is returned when none is set.
		/// </summary>
		public int ranking { get {
				if (socialRanking != null)		return socialRanking.rank;
				if (pvpRanking != null)			return pvpRanking.ranking;
				if (ladderRanking != null)		return ladderRanking.ranking;
				return -1;
			}
		}
		public int score { get {
				if (socialRanking != null)		return socialRanking.score;
				if (pvpRanking != null)			return pvpRanking.score;
				if (ladderRanking != null)		return ladderRanking.score;
				return -1;
			}
		}
	}

	public UIGrid 		Grid;
	public GameObject	ColumnPrefab;
	public GameObject	ColumnPVPPrefab;
	public GameObject	ColumnCorpsPrefab;
	public UILabel		Label_Title;
	public UIScrollBar	ScrollBar;

	public GameObject	Panel_Empty;
	public UILocalize	Local_Empty;

	public UILabel		Label_UpdateAlarm;
	public ranking_tab[] RankingTabs;

	public GameObject dragPanelObject;
	public GameObject pivotLeftTop;
	public GameObject pivotRightBottom;
	public GameObject stretchedView;

	/// <summary>
	/// Lets LateUpdate start ApplyStretch once, on the first frame.
	/// </summary>
	private bool		applyStretch		= true;
	/// <summary>
	/// Zero means not yet captured; ApplyStretch records the values and RemoveRankingData restores
	/// them so a rebuilt list starts at the top.
	/// </summary>
	private Vector3		orgDragPanelPos		= Vector3.zero;
	private Vector4		orgClipRange		= Vector4.zero;

	/// <summary>
	/// Starts at -1 so the first SelectTab never matches the current tab.
	/// </summary>
	private int curTabIndex = -1;

	private enum TabType			: int
	{
		Single = 0,
		PVP,
		Max,
	};

	/// <summary>
	/// 1800 s, or 30 minutes, the minimum gap CanRequest enforces between Single-tab requests.
	/// </summary>
	private const	float	SingleRequestDelayTime		= 1800.0f;
	/// <summary>
	/// Static and indexed by TabType, so all dialog instances share them.
	/// </summary>
	private static	bool[]	requested					= new bool[(int)TabType.Max];	// 해당탭을 리퀘스트했는지 여부
	private static	float[]	requestedTime				= new float[(int)TabType.Max];	// 해당탭을 리퀘스트한 시간
	/// <summary>
	/// Set by CorpsLeaderboardListener and polled by CO_RetrieveCorpsRanking; both are cleared
	/// before each fetch.
	/// </summary>
	private bool	listenerFlagSucceeded;
	private bool	listenerFlagFailed;
	private bool	isUpdatingRanking = false;
	private GetCorpsLeaderboard.Response receivedCorpsLeaderboard = null;
	/// <summary>
	/// createRanking is true while a build coroutine runs; stopCreateRanking asks that build to
	/// quit at its next ten-column checkpoint.
	/// </summary>
	private bool createRanking = false;
	private bool stopCreateRanking = false;
	private static Helper.View.SimpleAskDialog.Delegate bOnCancelDelegate;

	public static GetLeaderboard.Response PVPRanking			= null;

	public static void Reset()
	{
		PVPRanking				= null;

		for (int i = 0; i < requested.Length; ++i)
		{
			requested[i]		= false;
			requestedTime[i]	= 0.0f;
		}
	}

	void Start()
	{
		ObjectTag.Tagging(this.gameObject, ObjectType.Dialog, "ranking");

		SelectTab((int)TabType.PVP);
	}

	private string singleRankingID
	{
		get { return "campaign"; }
	}
	private JsonSocialRanking SingleRanking
	{
		get
		{
			JsonSocialRanking ret = null;
			if(Mode.me.rankings.TryGetValue(singleRankingID, out ret))
			{
				return ret;
			}
			return null;
		}
	}

	/// <summary>
	/// Builds the campaign list, or clears it and starts a corps request once ShowUpdateTime
	/// reports the cooltime is over; nowRecvData is true when data has just arrived, which forces a
	/// build and returns the row count.
	/// </summary>
	private int	CreateSingleRankingData(bool nowRecvData)
	{
		bool		ReQuery			= false;
		JsonSocialRanking jsonRanking = SingleRanking;
		if (jsonRanking != null)
		{
			ReQuery = ShowUpdateTime(jsonRanking.create_time, jsonRanking.cooltime, jsonRanking.message);
		}
		else
		{
			// With no cached data, a re-query is due 1800 s after the last Single request: a
			// request at 100 s makes it due from 1900 s.
			ReQuery = ((Time.realtimeSinceStartup - requestedTime[(int)TabType.Single]) >= SingleRequestDelayTime);
		}

		if (ReQuery && !nowRecvData)
		{
			RemoveRankingData();
			RequestCorpsData();
		}
		else
		{
			StartCoroutine(CO_CreateRankingData());
			return jsonRanking.rankings.Length;
		}
		return 0;
	}
	
	private int CreateCorpsRankingData(bool nowRecvData)
	{
		if (receivedCorpsLeaderboard != null)
		{
			StartCoroutine(CO_CreateCorpsRankingData());
		}
		return 0;
	}

	/// <summary>
	/// Same pattern for PvP: it re-requests once the board's cooltime has passed unless data has
	/// just arrived, and otherwise builds and returns totalCount.
	/// </summary>
	private int	CreatePVPRankingData(bool nowRecvData)
	{
		if (PVPRanking != null)
		{
			bool		ReQuery		= ShowUpdateTime(PVPRanking.board.create_time, PVPRanking.board.cooltime, PVPRanking.board.message);
			if (ReQuery && !nowRecvData)
			{
				RemoveRankingData();
				RequestPVPData();
			}
			else
			{
				StartCoroutine(CO_CreateRankingData());
				return PVPRanking.totalCount;
			}
		}
		return 0;
	}

	/// <summary>
	/// Tab 0 shows corps data. Cached corps data is rebuilt without a new request; otherwise a
	/// fetch starts.
	/// </summary>
	private int UpdateCorpsRankingData()
	{
		if (receivedCorpsLeaderboard != null)
		{
			CreateCorpsRankingData(false);
			// Counts only server rows; GetRankingItems also adds spacer rows.
			return receivedCorpsLeaderboard.corps_top.Length + receivedCorpsLeaderboard.corps_around.Length;
		}

		RemoveRankingData();
		RequestCorpsData();
		return 0;
	}

	private int UpdatePVPRankingData()
	{
		if (PVPRanking != null)
		{
			// CreatePVPRankingData may itself clear the grid and re-request if the board's
			// cooltime has passed.
			CreatePVPRankingData(false);
			return PVPRanking.totalCount;
		}

		RemoveRankingData();
		RequestPVPData();
		return 0;
	}

	/// <summary>
	/// Refuses while a request for the tab is in flight; for Single it also refuses within 1800 s
	/// of the last start, so a start at 500 s blocks until 2300 s.
	/// </summary>
	private bool CanRequest(TabType tabType)
	{
		if (requested[(int)tabType] == true)			return false;
		if (tabType == TabType.Single && requestedTime[(int)tabType] > 0.0f && (Time.realtimeSinceStartup - requestedTime[(int)tabType]) <= SingleRequestDelayTime) return false;
		return true;
	}

	private void StartRequest(TabType tabType)
	{
		requested[(int)tabType]			= true;
		requestedTime[(int)tabType]		= Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Clears only the in-flight flag; the start time stays for the cooldown.
	/// </summary>
	private void EndRequest(TabType tabType)
	{
		requested[(int)tabType]			= false;
	}

	/// <summary>
	/// Each wait below allows 62 half-second polls, about 31 s, before giving up with the no-season
	/// message. isUpdatingRanking is reset on every exit, and a call made while it is set returns
	/// at once.
	/// </summary>
	private IEnumerator CO_RetrieveCorpsRanking()
	{
		if (isUpdatingRanking)
			yield break;

		isUpdatingRanking = true;

		if (CorpsHelper.GetCachedSeasonList() == null)
		{
			Label_UpdateAlarm.text = LangConf.GetText("ladder_retrieving_seasons_available");
		}
		
		int limitCount = 60;
		while (CorpsHelper.GetCachedSeasonList() == null)
		{
			yield return new UnityEngine.WaitForSeconds(0.5f);
			if (limitCount-- < 0)
			{
				SetStatusNoSeasonAvailable();
				isUpdatingRanking = false;
				yield break;
			}
		}
		
		// 다음 시즌이 아직 생성되지 않았으면 mail 받아서 보상을 받기 전까지는 이전 시즌의 랭킹을 보여준다.
		// 원래 이전 시즌은 랭킹 보상을 받아야 지워지며, 이전 시즌에서 군단에 속해 있지 않다고 판단되면 보상을 기다릴것 없이 새 시즌으로 갈아탄다.
		GetCorpsSeasons.Season currentSeason = CorpsHelper.GetCurrentSeason();
		if (currentSeason == null)
		{
			SetStatusNoSeasonAvailable();
			isUpdatingRanking = false;
			yield break;
		}
		
		Label_UpdateAlarm.text = LangConf.GetText("ladder_retrieving_seasons_available");
		
		listenerFlagSucceeded = false;
		listenerFlagFailed = false;
		CorpsHelper.GetSeason(currentSeason.id, new CorpsHelper.FetchCorpsLeaderboardListener(CorpsLeaderboardListener));
		
		limitCount = 60;
		// The listener flags are reset before each fetch, so only this run's result ends the wait.
		while (listenerFlagSucceeded == false && listenerFlagFailed == false)
		{
			yield return new UnityEngine.WaitForSeconds(0.5f);
			if (limitCount-- < 0)
			{
				SetStatusNoSeasonAvailable();
				isUpdatingRanking = false;
				yield break;
			}
		}
		
		if (listenerFlagFailed == true)
		{
			Label_UpdateAlarm.text = string.Empty;
			isUpdatingRanking = false;
			yield break;
		}
		
		RecvCorpsRanking();
		Label_UpdateAlarm.text = LangConf.GetText("RankingUpdating");
		
		isUpdatingRanking = false;
	}
	
	/// <summary>
	/// Both arguments null mean failure; a season id with a null history is ignored and the wait
	/// goes on; any other case counts as success and stores the history.
	/// </summary>
	private void CorpsLeaderboardListener(string seasonid, GetCorpsLeaderboard.Response history)
	{
		if (seasonid == null && history == null)
		{
			listenerFlagFailed = true;
			receivedCorpsLeaderboard = null;
		}
		else if (seasonid != null && history == null) { }
		else
		{
			listenerFlagSucceeded = true;
			receivedCorpsLeaderboard = history;
		}
	}
	
	private void SetStatusNoSeasonAvailable()
	{
		Label_UpdateAlarm.text = LangConf.GetText("no_ladder_seasons_available");
	}

	/// <summary>
	/// Marks the Single tab as requested and starts retrieval without consulting CanRequest.
	/// </summary>
	private void RequestCorpsData()
	{
		StartRequest(TabType.Single);

		Label_UpdateAlarm.text = string.Empty;
		
		StartCoroutine(CO_RetrieveCorpsRanking());
	}

	/// <summary>
	/// Both handlers clear the in-flight flag; only the success handler stores and shows the
	/// response.
	/// </summary>
	private void RequestPVPData()
	{
		if (CanRequest(TabType.PVP))
		{
			StartRequest(TabType.PVP);

			Label_UpdateAlarm.text = string.Empty;

			GetLeaderboard		arg = new GetLeaderboard("pvp");
			Util.RPC_Send(arg, new RPCHandlers(
				new Delegate.MyOKHandler(delegate(object req, RPCClient client)
				{
					GetLeaderboard		jr = (GetLeaderboard) req;
					EndRequest(TabType.PVP);
					RecvPVPRanking(jr.response);
				}),
				new Delegate.MyErrorHandler(delegate(object req, RPCClient client)
				{
					EndRequest(TabType.PVP);
				})
				));
		}
	}

	void		RecvCorpsRanking()
	{
		try
		{
			// The result is only shown if the corps tab is still selected; exceptions are logged,
			// not rethrown.
			if (curTabIndex == (int)TabType.Single)
			{
				if (receivedCorpsLeaderboard != null)
				{
					bool isEmpty = receivedCorpsLeaderboard.corps_top.Length == 0 && receivedCorpsLeaderboard.corps_around.Length == 0;
					UpdatEmptyPanel(isEmpty);
					
					CreateCorpsRankingData(true);
				}
				else
				{
					UpdatEmptyPanel(true);
					Label_UpdateAlarm.text = string.Empty;
				}
			}
		}
		catch (System.Exception e)
		{
			if (DebugHelper.enableLog == true) Debug.LogWarning(e);
		}
	}

	void		RecvSingleRanking()
	{
		try
		{
			if (curTabIndex == (int)TabType.Single)
			{
				JsonSocialRanking jsonRanking = SingleRanking;
				if (jsonRanking != null)
				{
					bool isEmpty = jsonRanking.rankings.Length == 0;
					UpdatEmptyPanel(isEmpty);

					CreateSingleRankingData(true);
				}
				else
				{
					UpdatEmptyPanel(true);
					Label_UpdateAlarm.text = string.Empty;
				}
			}
		}
		catch (System.Exception e)
		{
			if (DebugHelper.enableLog == true) Debug.LogWarning(e);
		}
	}

	void		RecvPVPRanking(GetLeaderboard.Response response)
	{
		PVPRanking			= response;
		// A cooltime of 0 is replaced in the cached response with 300 s, so CreatePVPRankingData
		// does not treat the board as due again at once.
		if (PVPRanking.board.cooltime == 0)
		{
			PVPRanking.board.cooltime = 5 * 60;		// default 5 minutes
		}

		try
		{
			if (curTabIndex == (int)TabType.PVP)
			{
				bool isEmpty = PVPRanking.totalCount == 0;
				UpdatEmptyPanel(isEmpty);

				CreatePVPRankingData(true);
			}
		}
		catch (System.Exception e)
		{
			if (DebugHelper.enableLog == true) Debug.LogWarning(e);
		}
	}

	/// <summary>
	/// Yields the top rows, a spacer if the nearby rows do not follow on from them, the nearby
	/// rows, and a final spacer.
	/// </summary>
	System.Collections.IEnumerable	GetRankingItems()
	{
		if (curTabIndex == (int)TabType.Single)
		{
			if (receivedCorpsLeaderboard != null)
			{
				int		topCount		= 0;
				int		maxTopRanking	= 0;
				int		maxTopRankingCount	= 1;

				if (receivedCorpsLeaderboard.corps_top != null)
				{
					foreach (JsonCorpsRanking item in receivedCorpsLeaderboard.corps_top)
					{
						topCount++;
						int		prevMaxTopRanking	= maxTopRanking;
						maxTopRanking				= Mathf.Max(maxTopRanking, item.ranking);
						// Counts how many top rows share the highest rank. With tops 1, 2, 3, 3,
						// maxTopRanking is 3 and the count is 2, so a nearby list starting at 5
						// follows on without a spacer, while one starting at 6 gets one.
						if (maxTopRanking == prevMaxTopRanking) maxTopRankingCount++;
						else maxTopRankingCount = 1;
						yield return new RankingItem(item);
					}
				}
				
				if (receivedCorpsLeaderboard.corps_around != null && receivedCorpsLeaderboard.corps_around.Length > 0)
				{
					if (maxTopRanking > 0 && receivedCorpsLeaderboard.corps_around[0].ranking > maxTopRanking + maxTopRankingCount)
						yield return new RankingItem();
					
					foreach (JsonCorpsRanking item in receivedCorpsLeaderboard.corps_around)
					{
						yield return new RankingItem(item);
					}
				}
				yield return new RankingItem();		// 하단에 여백을 제공하기 위한 코드
			}
		}
		else if (curTabIndex == (int)TabType.PVP && PVPRanking != null)		// PVP 
		{
			int		topCount		= 0;
			int		maxTopRanking	= 0;
			int		maxTopRankingCount	= 1;

			if (PVPRanking.top != null)
			{
				foreach (GetLeaderboard.LeaderboardItem item in PVPRanking.top)
				{
					topCount++;
					int		prevMaxTopRanking	= maxTopRanking;
					maxTopRanking				= Mathf.Max(maxTopRanking, item.ranking);
					if (maxTopRanking == prevMaxTopRanking) maxTopRankingCount++;
					else maxTopRankingCount = 1;
					yield return new RankingItem(item);
				}
			}

			if (PVPRanking.around != null && PVPRanking.around.Length > 0)
			{
				if (maxTopRanking > 0 && PVPRanking.around[0].ranking > maxTopRanking + maxTopRankingCount)
					yield return new RankingItem();

				foreach (GetLeaderboard.LeaderboardItem item in PVPRanking.around)
				{
					yield return new RankingItem(item);
				}
			}
			yield return new RankingItem();		// 하단에 여백을 제공하기 위한 코드
		}
	}

	IEnumerator CO_CreateRankingData()
	{
		// Asks any running build to stop, waits until it does, then clears the grid before this
		// build starts.
		stopCreateRanking = true;
		while(createRanking) // wating destroy data
		{
			yield return null;
		}
		stopCreateRanking = false;

		RemoveRankingData();

		createRanking = true;

		yield return null;
		
		int			count			= 0;
		int			lastRanking		= 0;

		foreach (RankingItem jr in GetRankingItems())
		{
			bool	isPVP			= (jr.pvpRanking != null);
			// Spacer rows take the previous rank plus one so column names stay in order; names are
			// zero-padded to ten digits, so rank 42 becomes "Column_0000000042".
			int		ranking			= jr.isEmpty ? lastRanking + 1 : jr.ranking;
			lastRanking				= ranking;

			GameObject go			= (GameObject) Instantiate(isPVP ? ColumnPVPPrefab : ColumnPrefab);		// GameObject형변환 꼭 필요
			go.name					= string.Format("Column_{0:d10}", ranking);
			go.transform.parent		= Grid.gameObject.transform;
			go.transform.localPosition = ColumnPrefab.transform.localPosition;
			go.transform.localScale = ColumnPrefab.transform.localScale;
			
			_ranking_column	column	= go.GetComponent<_ranking_column>();
			if (jr.socialRanking != null)
			{
				column.SetUser(jr.socialRanking);
			}
			else if (isPVP)
			{
				column.SetUser(jr.pvpRanking);
			}
			else
			{
				column.SetEmptyColumn();
			}

			// When scouting is enabled, PvP rows other than the player's own get a click handler
			// carrying that player's nickname and id.
			if (ContentsConfig.enableScoutOtherBasecamp && jr != null && jr.pvpRanking != null)
			{
				if(isPVP && Mode.abs_me.force.id != jr.pvpRanking.id)
				{
					_RankingItemClick				comp		= ClickHandler<ranking_dialog>.AttachScript<_RankingItemClick>(column.Panel_Button, this);
					comp.nickname								= jr.pvpRanking.nickname;
					comp.userid									= jr.pvpRanking.id;
				}
			}
			
			// At 10, 20 and so on it repositions the grid, honours a stop request, and yields a
			// frame.
			if (++count >= 6 && count % 10 == 0)
			{
				Grid.Reposition();
				if(stopCreateRanking)
				{
					createRanking = false;
					yield break;
				}
				yield return null;
			}
		}

		Grid.Reposition();

		createRanking = false;
	}
	
	/// <summary>
	/// Corps version of the build: every row uses ColumnCorpsPrefab at z = -1, and each corps row
	/// gets a click handler with its corps id. count includes spacer rows when it decides the empty
	/// panel.
	/// </summary>
	IEnumerator CO_CreateCorpsRankingData()
	{
		stopCreateRanking = true;
		while(createRanking) // wating destroy data
		{
			yield return null;
		}
		stopCreateRanking = false;

		RemoveRankingData();

		createRanking = true;
		
		yield return null;

		int			count			= 0;
		int			lastRanking		= 0;

		foreach (RankingItem jr in GetRankingItems())
		{
			int		ranking			= jr.isEmpty ? lastRanking + 1 : jr.ranking;
			lastRanking				= ranking;

			GameObject go			= (GameObject) Instantiate(ColumnCorpsPrefab);		// GameObject형변환 꼭 필요
			go.name					= string.Format("Column_{0:d10}", ranking);
			Vector3 pos				= ColumnPrefab.transform.localPosition;
			pos.z					= -1.0f;
			go.transform.parent		= Grid.gameObject.transform;
			go.transform.localPosition = pos;
			go.transform.localScale = ColumnPrefab.transform.localScale;

			_ranking_column	column	= go.GetComponent<_ranking_column>();
			if (jr.corpsRanking != null)
			{
				column.SetCorps(jr.corpsRanking);

				_CorpsItemClick				comp =	ClickHandler<ranking_dialog>.AttachScript<_CorpsItemClick>(column.Panel_Button, this);
				comp.corpsid	= jr.corpsRanking.id;
			}
			else
			{
				column.SetEmptyColumn();
			}

			if (++count >= 6 && count % 10 == 0)
			{
				Grid.Reposition();
				if(stopCreateRanking)
				{
					createRanking = false;
					yield break;
				}
				yield return null;
			}
		}
		
		Grid.Reposition();

		UpdatEmptyPanel(count == 0);
		Label_UpdateAlarm.text = string.Empty;
		
		createRanking = false;
	}

	/// <summary>
	/// On the PvP tab with a request in flight it shows a pulsing "RankingUpdating" that fades
	/// between alpha 1 and 0.5 over 0.5 s. Any other empty case shows "RankingUpdating" if a Single
	/// request is flagged with a recorded time, and otherwise "RankingEmpty", and removes the
	/// pulse.
	/// </summary>
	void	UpdatEmptyPanel(bool isEmpty)
	{
		UIHelper.SetActive(Panel_Empty, isEmpty);

		if (isEmpty && requested[(int)TabType.PVP] && curTabIndex == (int)TabType.PVP)
		{
			Local_Empty.key = "RankingUpdating";
			Local_Empty.Localize();

			UILabel		label		= Local_Empty.gameObject.GetComponent<UILabel>();
			label.alpha		= 1.0f;
			TweenAlpha	tweener		= TweenAlpha.Begin(Local_Empty.gameObject, 0.5f, 0.5f);
			tweener.method	= UITweener.Method.EaseInOut;
			tweener.style	= UITweener.Style.PingPong;
		}
		else if (isEmpty)
		{
			bool		isUpdating		= requestedTime[(int)TabType.Single] > 0.0f && requested[(int)TabType.Single];
			Local_Empty.key				= !isUpdating ? "RankingEmpty" : "RankingUpdating";
			Local_Empty.Localize();

			UILabel		label			= Local_Empty.gameObject.GetComponent<UILabel>();
			label.alpha		= 1.0f;
			Destroy(Local_Empty.GetComponent<TweenAlpha>());
		}
	}

	/// <summary>
	/// Returns true once DateTime.Now reaches create_time plus cooltime seconds, ignoring a
	/// negative cooltime; created at T with a cooltime of 300, it is true from T + 300 s. It also
	/// shows the localized message.
	/// </summary>
	bool	ShowUpdateTime(System.DateTime create_time, int cooltime, string message)
	{
		bool		ret		= false;
		System.DateTime		utcTime		= System.DateTime.Now;
		System.DateTime		createTime	= create_time;
		if (cooltime >= 0)
		{
			createTime		= createTime.AddSeconds(cooltime);
		}
		
		if (utcTime < createTime)
		{
		}
		else
		{
			ret		= true;
		}

		Label_UpdateAlarm.text = LangConf.GetText(message);

		return ret;
	}

	void	LateUpdate()
	{
		if(applyStretch == true)
		{
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}

	void	OnDestroy()
	{
		// Clears the app's reference to this dialog.
		WarcloudApp.BC.UI.Ranking = null;
	}

	void	OnClose()
	{
		if (gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	IEnumerator ApplyStretch()
	{
		// Waits one frame before stretching the grid, then records the clip range and panel
		// position only if they are still zero.
		yield return null;


		UIHelper.StretchGrid(dragPanelObject  , Grid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom);

		if (orgClipRange == Vector4.zero)
		{
			UIPanel panel = dragPanelObject.GetComponent<UIPanel>();
			orgClipRange  = panel.clipRange;
		}

		if (orgDragPanelPos == Vector3.zero)
		{
			orgDragPanelPos = dragPanelObject.transform.localPosition;
		}
	}

	void RemoveRankingData()
	{
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < Grid.transform.childCount; ++i)
		{
			list.Add(Grid.transform.GetChild(i).gameObject);
		}

		foreach (GameObject go in list)
		{
			Destroy(go);
		}

		Grid.Reposition();

		if (orgClipRange != Vector4.zero)
		{
			UIPanel panel = dragPanelObject.GetComponent<UIPanel>();
			panel.clipRange = orgClipRange;
		}

		if (orgDragPanelPos != Vector3.zero)
		{
			dragPanelObject.transform.localPosition = orgDragPanelPos;
		}
	}

	/// <summary>
	/// Ignores the current tab and indexes past the tab array, restyles every tab, and shows the
	/// empty panel when the update returns zero rows.
	/// </summary>
	void SelectTab(int tabIndex)
	{
		if(tabIndex == curTabIndex)
		{
			return;
		}

		if (tabIndex >= RankingTabs.Length)
		{
			return;
		}

		curTabIndex					= tabIndex;

		for (int i = 0; i < RankingTabs.Length; ++i)
		{
			ranking_tab tab			= RankingTabs[i];
			bool on					= (curTabIndex == i);
			tab.BG.spriteName		= on ? "frame_whiteback" : "frame_battle_mapname_top";
			tab.BG.color			= on ? Color.white : Color.gray;
			tab.Label.color			= on ? Color.white : Color.gray;
		}

		int itemCount			= 0;
		if (tabIndex == (int)TabType.Single)
		{
			itemCount			= UpdateCorpsRankingData();
		}
		else if (tabIndex == (int)TabType.PVP)
		{
			itemCount			= UpdatePVPRankingData();
		}

		bool isEmpty			= (itemCount == 0);
		UpdatEmptyPanel(isEmpty);
	}

	#region UI EVENT handlers
	void OnCategorySingle()
	{
		SelectTab((int)TabType.Single);
	}

	void OnCategoryPVP()
	{
		SelectTab((int)TabType.PVP);
	}

	/// <summary>
	/// When not logged in, it logs in first and FBCallback posts only if no error came back.
	/// </summary>
	void OnFacebookShare()
	{
		if (FB.IsLoggedIn)
		{
			PostOnFacebook();
		}
		else
		{
			ExternalAPIModule.FacebookLogin(FBCallback);
		}
	}

	void PostOnFacebook()
	{
		string body						= "text_ask_for_screenshot_posting_to_fb";
		string thumbnail				= "fb_icon";
		string title					= "facebook";
		// OK posts a screenshot feed with the player's nickname; the cancel delegate does nothing
		// and is created once into a static field.
		Helper.View.SimpleAskDialog.Delegate ok = delegate
		{
			Dictionary<string, string> feedParams = new Dictionary<string, string>();
			feedParams.Add("name", Mode.abs_me.force.nickname);
			StartCoroutine(FBHelper.CO_FacebookScreenShotFeed("shareranking", feedParams));	
		};
		if (bOnCancelDelegate == null)
		{
			bOnCancelDelegate = delegate
			{
				
			};
		}
		
		Helper.View.Modal.ShowSimpleAsk(body, thumbnail, title, ok, bOnCancelDelegate);
	}

	void FBCallback(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
		}
		else
		{
			PostOnFacebook();
		}
	}
	#endregion
}
