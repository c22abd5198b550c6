/*
 * Drives the ladder fame tab: after activation it waits for the cached season list, labels up to
 * three season checkboxes and loads the leaderboard of the selected season slot. Leaderboards come
 * from a shared cache keyed by "fame" plus the season id, or from a server request whose reply is
 * routed back by object tag to RecvRequestedDataPack. Results for a slot that is no longer
 * selected are dropped. Otherwise CO_CreateRanking clears the old rows, puts the player's own
 * entry into a separate target and builds the grid from pooled columns. A per-frame coroutine,
 * started on activation, lets the base class recycle those columns while the list scrolls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ladder_tab_fame : ladder_tab_ranking_base
{ 
	/// <summary>
	/// Number of season slots. The id table and the static in-flight flags are sized by it, so slot
	/// indices run from 0 to 2.
	/// </summary>
	private const int maximum_category_count = 3;

	[System.Serializable]
	public class UICheckboxSet
	{
		public UILabel label;
		public UICheckbox checkBox;
	}
	
	[SerializeField]
	public UICheckboxSet[] RankingRadioCheck = new UICheckboxSet[maximum_category_count];
	public GameObject subTabObject;
	public UILabel StatusInfoText;
	public GameObject MyRankingTarget;
	
	/// <summary>
	/// Selected slot, starting at 0; responses and finished builds for any other slot are
	/// discarded.
	/// </summary>
	private int currentCategoryIndex;
	/// <summary>
	/// Stays false from OnActivated until the first refresh has been started, so checkbox callbacks
	/// in that window are ignored.
	/// </summary>
	private bool isInitialized;
	/// <summary>
	/// Scroll position and clip range as they were at Start; ResetDragPanel restores them before
	/// each new list.
	/// </summary>
	private Vector3 dragPanelOriginalPos;
	private Vector4 dragPanelClipRange;
	/// <summary>
	/// Set only for the frame in which the sub-tab is switched on, so OnChangeCategory ignores
	/// checkbox callbacks raised during that switch.
	/// </summary>
	private bool subTagIsBeingActivated;
	/// <summary>
	/// Lets only one CO_CreateRanking build rows at a time; a second build polls until the first
	/// clears the flag.
	/// </summary>
	private bool isCreatingRanking;
	/// <summary>
	/// Season id per slot. An empty string means the slot has no season, and nothing is requested
	/// for it.
	/// </summary>
	private string[] categoryIndexToString = new string[maximum_category_count];

	private void Start ()
		{
		// The type and name used here match the ObjectTag.SendMessage calls in the request
		// handlers, which is how replies reach RecvRequestedDataPack.
		ObjectTag.Tagging( this.gameObject, ObjectType.Ranking, "ladder_fame" );
	
		this.Grid.Sync();
	
		this.dragPanelOriginalPos = this.dragPanel.transform.localPosition;
		UIPanel panel = this.dragPanel.GetComponent<UIPanel>();
		if (panel != null) {
			this.dragPanelClipRange = panel.clipRange;
		}
		
		if (maximum_category_count < RankingRadioCheck.Length) {
			Debug.LogError("categorys are too many more than checkboxes");
		}
			
		UIHelper.SetActive(subTabObject, false);
		
		this.categoryIndexToString[0] = string.Empty;
		this.categoryIndexToString[1] = string.Empty;
		this.categoryIndexToString[2] = string.Empty;
	}

	void Update ()
		{
	}

	/// <summary>
	/// Checkbox callbacks: slot 0 is the first season in the cached list, slot 1 the second and
	/// slot 2 the third.
	/// </summary>
	private void OnCheckLatestRanking ()
		{
		this.OnChangeCategory(0);
	}

	private void OnCheckPrevRanking ()
		{
		this.OnChangeCategory(1);
	}

	private void OnCheckPrev2Ranking ()
		{
		this.OnChangeCategory(2);
	}
	
	/// <summary>
	/// Reloads only for a real change made after activation; reselecting the current slot does
	/// nothing.
	/// </summary>
	private void OnChangeCategory( int index )
		{
		if (!this.isInitialized) {
			return;
		}
		if (this.subTagIsBeingActivated) {
			return;
		}
		if (this.currentCategoryIndex == index) {
			return;
		}
		this.currentCategoryIndex = index;
		this.RefreshRanking();
	}
	
	public void OnActivated ()
		{
		this.isInitialized = false;
		// A creation coroutine stopped by hiding the tab cannot clear this flag itself.
		this.isCreatingRanking = false;
		StartCoroutine(CO_Activation());
	}

	/// <summary>
	/// Waits one frame before the first refresh, then restarts the column-shifting loop.
	/// </summary>
	private IEnumerator CO_Activation ()
		{
		yield return null;
		
		// 최초에 데이터 갱신
		this.RefreshRanking();

		this.isInitialized = true;
		
		// Stopping a coroutine by name only stops one that was started by name, so both calls use
		// the string form; this keeps repeated activations from running two loops.
		StopCoroutine("CO_UpdateShiftColumns");
		StartCoroutine("CO_UpdateShiftColumns");
	}
	
	/// <summary>
	/// 랭킹을 리프레시한다.
	/// </summary>
	private void RefreshRanking ()
		{
		// Old rows are removed and the scroll is reset before any new data arrives; the sub-tab
		// stays hidden until CO_RefreshRanking has seasons to show.
		this.RemoveRankingData();
		this.ResetDragPanel();
		UIHelper.SetActive(this.subTabObject, false);
		
		this.StartRefreshRanking();
	}
	
	private IEnumerator CO_RefreshRanking( int index )
		{
		// Polls every 0.5 seconds. The count is checked after each wait, and the coroutine gives
		// up once the count drops below zero, which takes 62 waits or about 31 seconds.
		int limitCount = 60;
		if (LadderHelper.GetCachedSeasons() == null) {
			if (StatusInfoText != null) {
				UIHelper.SetActive(StatusInfoText.gameObject, true);
				StatusInfoText.text = LangConf.GetText("ladder_retrieving_seasons_available");
			}
		}
		while (LadderHelper.GetCachedSeasons() == null) {
			yield return new WaitForSeconds(0.5f);
			
			if (limitCount-- < 0) {
				this.SetStatusNoSeasonAvailable();
				yield break;
			}
		}
		// The sub-tab is activated with the guard flag raised, and the flag is dropped one frame
		// later.
		subTagIsBeingActivated = true;
		UIHelper.SetActive(subTabObject, true);
		var seasons = LadderHelper.GetCachedSeasons().seasons;
		yield return null;
		subTagIsBeingActivated = false;
		
		var count = 0;
		// Fills slots in list order until the checkboxes run out. Example: two seasons and three
		// checkboxes fill slots 0 and 1.
		foreach (var season in seasons) {
			if (RankingRadioCheck.Length <= count) {
				break;
			}
			RankingRadioCheck[count].label.text = season.name;
			categoryIndexToString[count] = season.id;
			count++;
		}
		
		// Leftover slots are hidden and their ids emptied, so a stale id from an earlier season
		// list cannot be requested.
		for (var i = count; i < RankingRadioCheck.Length; i++) {
			UIHelper.SetActive(RankingRadioCheck[i].checkBox.gameObject, false);
			categoryIndexToString[i] = string.Empty;
		}
		
		yield return null;
		// Uses the index captured when the refresh started, not the current selection.
		this.RequestRankingData(index);
	}
	
	private void StartRefreshRanking ()
		{
		StartCoroutine(CO_RefreshRanking(this.currentCategoryIndex));
	}

	private void SetStatusRankingNotReady ()
		{
		if (this.StatusInfoText != null) {
			UIHelper.SetActive(this.StatusInfoText.gameObject, true);
			this.StatusInfoText.text = LangConf.GetText("RankingNotReady");
		}
	}

	private void SetStatusNoSeasonAvailable ()
		{
		if (this.StatusInfoText != null) {
			UIHelper.SetActive(this.StatusInfoText.gameObject, true);
			this.StatusInfoText.text = LangConf.GetText("no_ladder_seasons_available");
		}
	}

	/// <summary>
	/// 랭킹 데이터를 서버에 요청해야 할지 결정한다.
	/// </summary>
	/// <returns>서버에 요청해야 할지 여부를 반환한다.</returns>
	/// <param name="index">Index.</param>
	private bool isNeededToRequestData (int index)
		{
		// Returns true only when the slot is valid, has a season id and has no request in flight,
		// and its cache entry is missing, null or expired.
		if (index < 0 || this.categoryIndexToString == null || this.categoryIndexToString.Length <= index) {
			return false;
		}

		var seasonId = this.categoryIndexToString[index];
		if (string.IsNullOrEmpty(seasonId)) {
			return false;
		}
		
		const string cache_key_prefix = "fame";
		
		// 데이터 받아오는 중이면 생략
		if (isAlreadyRequestData[index]) {
			return false;
		} 
		
		GetLadderLeaderboard.Response ranking_data;
		if (!Mode.abs_me.ladder_rankings.TryGetValue(cache_key_prefix + seasonId, out ranking_data)) {
			return true;
		}
		
		if (ranking_data == null) {
			return true;
		}
		
		var currTime = System.DateTime.Now; 
		var cachedTime = ranking_data.create_time;
		// Example: with the default of 5 minutes, a response created at minute 0 is reused through
		// minute 5 and refetched after that.
		cachedTime = cachedTime.AddMinutes(Util_ServerValue.GetConfigInt("ladder_ranking_cache_time_in_minute", 5));
		
		if (currTime > cachedTime) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 선택한 시즌의 랭킹 데이터를 가져온다.
	/// </summary>
	/// <param name="index">0, 1, 2</param>
	private void RequestRankingData (int index)
		{
		// A bad index is only logged, and nothing is shown.
		if (index < 0 || this.categoryIndexToString == null || this.categoryIndexToString.Length <= index) {
			Debug.Log("request ranking data failed " + index);
			return;
		}
		
		var seasonId = this.categoryIndexToString[index];
		// 데이터를 받아올 필요가 없는 경우
		if (!this.isNeededToRequestData(index)) {
			const string cache_key_prefix = "fame";
			if (Mode.abs_me.ladder_rankings.ContainsKey(cache_key_prefix + seasonId)) {
				this.RecvRequestedData(index, Mode.abs_me.ladder_rankings[cache_key_prefix + seasonId]);
			}
			return;
		}

		// The status text stays on until RecvRequestedData hides it for a usable response.
		if (this.StatusInfoText != null) {
			UIHelper.SetActive(this.StatusInfoText.gameObject, true);
			this.StatusInfoText.text = LangConf.GetText("RankingUpdating");
		}

		if (string.IsNullOrEmpty(seasonId)) {
			SetStatusRankingNotReady();
			Debug.Log("request ranking data id is null or empty " + index);
			return;
		}
		
		// Set before sending so handlers that run synchronously during the send can clear it.
		isAlreadyRequestData[index] = true;
		var leaderboardReq = new GetLadderLeaderboard(Mode.abs_me.force.id, seasonId, false);
		// Both handlers clear the slot's in-flight flag first. The reply is delivered by tag
		// lookup rather than by a direct call, wrapped in a RecvDataPack that carries the slot
		// index captured here.
		Util.RPC_Send_Direct(leaderboardReq, new RPCHandlers(new Delegate.MyOKHandler(
			(object req, RPCClient client) => {
				isAlreadyRequestData[index] = false;
			
				try {
					var rankingReq = (GetLadderLeaderboard)req;
				
					// The response is cached under the season id held by the request object before
					// it is displayed, so the next refresh within the cache time skips the server.
					StoreIntoCache(rankingReq.seasonid, rankingReq.response);
					RecvDataPack recvPack = new RecvDataPack();
					recvPack.index = index;
					recvPack.recvData = rankingReq.response;
					ObjectTag.SendMessage(ObjectType.Ranking, "ladder_fame", "RecvRequestedDataPack", recvPack);
				} catch (Exception e) {
					if (DebugHelper.enableLog) {
						Debug.LogWarning (e);
					}
				}
			}
		), new Delegate.MyErrorHandler(
			(object req, RPCClient client) => {
				isAlreadyRequestData[index] = false;
				
				try {
					RecvDataPack recvPack = new RecvDataPack();
					recvPack.index = index;
					// A null response makes RecvRequestedDataPack clear the rows and show the
					// not-ready text.
					recvPack.recvData = null;
					ObjectTag.SendMessage(ObjectType.Ranking, "ladder_fame", "RecvRequestedDataPack", recvPack);
				} catch (Exception e) {
					if (DebugHelper.enableLog) {
						Debug.LogWarning (e);
					}
				}
			}
		))); 
	}
	
	private void RemoveRankingData ()
		{
		// Children are collected first and detached before Destroy, which only takes effect at the
		// end of the frame. Detaching empties the containers at once, so Reposition below sees no
		// old rows.
		List<GameObject> removedObjects = new List<GameObject>();
		if (MyRankingTarget != null) {
			for (int i = 0; i < MyRankingTarget.transform.childCount; i++) {
				removedObjects.Add(MyRankingTarget.transform.GetChild(i).gameObject);
			}
			MyRankingTarget.transform.DetachChildren();
		}
				
		for (int i = 0; i < Grid.gridObject.transform.childCount; i++) {
			removedObjects.Add(Grid.gridObject.transform.GetChild(i).gameObject);
		}
		Grid.gridObject.transform.DetachChildren();
		
		foreach (GameObject target in removedObjects) {
			Destroy(target);
		}
		
		Grid.grid_.Reposition();

		// Clearing the pool and the item list makes ShiftColumns return early until the next
		// build.
		mColumns.Clear();
		this.RankingItems = null;
	}
	
	/// <summary>
	/// Static, so the in-flight flag for each slot is shared by every instance and outlives tab
	/// deactivation. It is set before a send and cleared by either handler.
	/// </summary>
	private static bool[] isAlreadyRequestData = new bool[maximum_category_count];
	private static void StoreIntoCache (string id, GetLadderLeaderboard.Response res)
		{
		const string cache_key_prefix = "fame";
		
		// Replies without a season id are not cached. A null response is stored as is and counts
		// as a miss in isNeededToRequestData.
		if (!string.IsNullOrEmpty(id)) {
			Mode.abs_me.ladder_rankings[cache_key_prefix + id] = res;
		}
	}
	
	/// <summary>
	/// Bundles the slot index and the response into the single argument passed through
	/// ObjectTag.SendMessage.
	/// </summary>
	private class RecvDataPack
		{
		public int index;
		public GetLadderLeaderboard.Response recvData;
	}
	
	private void RecvRequestedDataPack (RecvDataPack data)
		{
		if (data != null) {
			if (data.recvData != null) {
				this.RecvRequestedData(data.index, data.recvData);
			} else {
				this.RemoveRankingData();
				this.SetStatusRankingNotReady();
			}
		}
	}
	
	private void RecvRequestedData (int index, GetLadderLeaderboard.Response recvData)
		{
		// The season id is read here only to check that the slot still has one.
		string season_id = categoryIndexToString[index];

		if (recvData == null || recvData.rankings == null || string.IsNullOrEmpty(season_id)) {
			UIHelper.SetActive(this.StatusInfoText.gameObject, true);
			this.SetStatusRankingNotReady();
			return;
		}
		
		// Coroutines cannot start on an inactive object, so a reply that arrives while the tab is
		// hidden is dropped; the cache still holds it.
		if (!this.gameObject.activeInHierarchy) {
			return;
		}
		
		if (this.StatusInfoText != null) {
			UIHelper.SetActive(this.StatusInfoText.gameObject, false);
		}
		
		GetLadderLeaderboard.LeaderboardItem[] items = recvData.rankings;		
		List<GetLadderLeaderboard.LeaderboardItem> _RankingItems = new List<GetLadderLeaderboard.LeaderboardItem>();

		if (items != null) {
			if (items.Length > 0) {
				// Sorted by ranking in ascending order. Example: rankings 3, 1, 2 with the player
				// at 2 give items 1, 2, 3 and a list of 1, 3 without the player.
				Array.Sort(items, (lhs, rhs) => { return lhs.ranking.CompareTo(rhs.ranking); });
			}
			
			foreach (var item in items) {
				// 내 정보라면 패스
				if (UIHelper.IsMyUserID(item.user_id)) {
					continue;
				}

				_RankingItems.Add(item);
			}
		}
		
		// Only the currently selected slot is built, and CO_CreateRanking checks this again after
		// its wait.
		if (index == this.currentCategoryIndex) {
			if (this.gameObject.activeInHierarchy) {
				StartCoroutine(CO_CreateRanking(index, items, _RankingItems));
			}
		} else {
			Debug.LogWarning("don't create ranking cause category is different " + index + " " + this.currentCategoryIndex);
		}

	}
	
	private void SetMyInfo (GetLadderLeaderboard.LeaderboardItem ladderRanking)
		{
		// Replaces whatever is under the own-entry target with a single fresh column.
		if (MyRankingTarget != null) {
			// 1. 기존에 있는 것 모두 없에기
			for (int i = 0; i < MyRankingTarget.transform.childCount; i++) {
				Destroy(MyRankingTarget.transform.GetChild(i));
			}
			MyRankingTarget.transform.DetachChildren();
		
			if (ladderRanking != null) {
				// 3. 새롭게 붙이기
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(this.ColumnPrefab );
				go.transform.parent = MyRankingTarget.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				
				_ranking_column column = go.GetComponent<_ranking_column>();
				if (column != null) {
					column.SetUser(ladderRanking);
				}
			} else {
				// 3. 새롭게 붙이기
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(this.ColumnPrefab );
				go.transform.parent = MyRankingTarget.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				
				_ranking_column column = go.GetComponent<_ranking_column>();
				if (column != null) {
					ladderRanking = new GetLadderLeaderboard.LeaderboardItem();
					ladderRanking.user_id = Mode.abs_me.force.id;
					ladderRanking.nickname = Mode.abs_me.force.nickname;
					ladderRanking.level = Mode.abs_me.force.level;
                    ladderRanking.fame_level = Mode.abs_me.force.fame_level;
                    ladderRanking.nationality = Mode.abs_me.force.nationality;
					ladderRanking.score = -1;
					ladderRanking.ranking = -1;
					ladderRanking.rank = Mode.abs_me.force.rank; 
					
					column.SetUser(ladderRanking);
				}
			}
		}
	}
	
	private IEnumerator CO_CreateRanking (int index, GetLadderLeaderboard.LeaderboardItem[] items, List<GetLadderLeaderboard.LeaderboardItem> _RankingItems )
		{
		// Waits in 0.3-second steps while another build holds the flag.
		while (this.isCreatingRanking) {
			yield return new WaitForSeconds(0.3f);
		}
		
		this.isCreatingRanking = true;
		
		// 갱신
		RemoveRankingData();
		// Waiting one frame lets the destroyed rows disappear before new ones are added.
		yield return null;
		
		// 다른 카테고리로 바뀌었다면, 무시
		if (index != this.currentCategoryIndex) {
			this.isCreatingRanking = false;
			yield break;
		}
		
		// 아이템을 설정함
		this.RankingItems = _RankingItems;
		
		int createCount = 0;
		
		foreach (ranking_dialog.RankingItem item in this.GetRankingItems(items)) {
			// The player's entry goes to the separate target and does not count toward the grid.
			if (item.ladderRanking != null && UIHelper.IsMyUserID(item.ladderRanking.user_id)) {
				// 내 정보
				this.SetMyInfo(item.ladderRanking);
			} else {
				
				// At most totalColumnCount (24) rows are created. Their keys run from 0 to 23 in
				// creation order, and ShiftColumns recycles them for longer lists.
				if (createCount >= totalColumnCount) {
					break;
				}
				
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(this.ColumnPrefab );
				go.transform.parent = Grid.gridObject.transform;
				go.transform.localPosition = this.ColumnPrefab.transform.localPosition;
				go.transform.localScale = this.ColumnPrefab.transform.localScale;
				
				this.ResetRankingItem(item.ladderRanking, go);
				
				mColumns.Add(createCount++, go);			
			}
		}
		
		Grid.grid_.Reposition();
		
		yield return null;
		this.isCreatingRanking = false;
	}

	/// <summary>
	/// An entry with a null item becomes an empty column. Example: ranking 42 names the object
	/// Column_0000000042.
	/// </summary>
	protected override void ResetRankingItem (GetLadderLeaderboard.LeaderboardItem item, GameObject go)
		{
		// 빈 컬럼인지 구분한다.
		bool hasItem = item != null;
		
		_ranking_column column = go.GetComponent<_ranking_column>();
		if (hasItem) {
			int ranking = item.ranking;
			go.name = string.Format("Column_{0:d10}", ranking);
			column.SetUser(item);
		} else {
			column.SetEmptyColumn();
		}
			
		
		// Tapping is wired only for other players' rows when base camp scouting is enabled. An
		// existing handler is reused because pooled columns are reset many times.
		if (ContentsConfig.enableScoutOtherBasecamp && item != null && Mode.abs_me.force.id != item.user_id) {
			// tap 이벤트 연결
			_LadderFameItemClick click = column.Panel_Button.GetComponent<_LadderFameItemClick>();
			if (click == null) {
				click = UI.ClickHandler<ladder_tab_fame>.AttachScript<_LadderFameItemClick>(column.Panel_Button, this);
			}
			click.nickname = item.nickname;
			click.userid = item.user_id;
		}
	}
	
	/// <summary>
	/// Runs once per frame until CO_Activation stops it by name; each pass lets the base class
	/// recycle off-screen columns.
	/// </summary>
	private IEnumerator CO_UpdateShiftColumns ()
		{
		while (true) {
			yield return null;
			this.ShiftColumns();
		}
	}
	
	private void ResetDragPanel ()
		{
		// Removing the spring stops any scroll animation still running, so the restored position
		// is not moved again.
		SpringPanel springPanel = dragPanel.GetComponent<SpringPanel>();
		if (springPanel != null) {
	 		UnityEngine.Object.Destroy(springPanel);
		}
		
		dragPanel.transform.localPosition = this.dragPanelOriginalPos;
		UIPanel panel = dragPanel.GetComponent<UIPanel>();
		panel.clipRange = dragPanelClipRange;
	}
}
