/*
 * Shows the player's recent ladder battles as a scrolling list of at most 24 reusable row objects.
 * Each activation restarts the per-frame shift coroutine, clears the rows, resets the drag panel
 * and calls RequestHistoryData. That call either uses the response cached in
 * Mode.abs_me.ladder_histories under ladder_history_list_cache_key or sends an RPC; the reply is
 * stored there and sent back through ObjectTag messages to RecvRequestedData. RecvRequestedData
 * sorts the entries and starts CO_CreateHistory, which fills mColumns keyed by history index.
 * ShiftColumns then moves rows that scroll far off screen to the other end and binds them to other
 * entries, so lists longer than 24 can be browsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ladder_tab_status : MonoBehaviour {

	public const string ladder_history_list_cache_key = "myhistory";

    /// <summary>
    /// Number of rows that one call of the five-argument ShiftColumns tries to move.
    /// </summary>
    private const int shiftCount = 2;

    /// <summary>
    /// Upper limit on row objects built by CO_CreateHistory; the recycling in ShiftColumns runs
    /// only when there are more history entries than this.
    /// </summary>
    private const int totalColumnCount = 24;


    public UILabel labelInfo;

	public GameObject columnPrefab;

	public UI.GridObject Grid;

	public UILabel StatusInfoText;

	//유닛 대전 기록에 풀스크린 표시되는 패널
	public GameObject dragPanel;

	/// <summary>
	/// Static, so it is shared by every instance. It is true while an RPC is in flight and blocks a
	/// second request until a reply handler or ClearHistoryCache resets it.
	/// </summary>
	static private bool isAlreadyRequestData = false;

	private bool isInitialized = false;

	/// <summary>
	/// The full sorted history list. Recycled rows index into it, so it must stay unchanged while
	/// mColumns refers to its indexes.
	/// </summary>
	private List<GetLadderHistory.LadderHistory> historyItems = null;

	/// <summary>
	/// Copied from the response's create_time. ResetHistoryItem adds the minutes elapsed since then
	/// to each entry's created value.
	/// </summary>
	private DateTime historyItemCreationTime = DateTime.MinValue;
    
	/// <summary>
	/// Maps a history index to the row currently showing that entry. The smallest and largest keys
	/// mark the top and bottom rows.
	/// </summary>
	private Dictionary<int, GameObject> mColumns = new Dictionary<int, GameObject>();

	private Vector3 dragPanelOriginalPos;
	private Vector4 dragPanelClipRange;

	// Use this for initialization
	void Start () {
		// Registers this object under the same type and name that the RPC reply uses in
		// ObjectTag.SendMessage to reach RecvRequestedData and RecvRequestedDataFailed.
		ObjectTag.Tagging (this.gameObject, ObjectType.Ranking, "ladder_status");

		Grid.Sync ();

		// Captures the drag panel's starting position and clip range so that ResetDragPanel can
		// restore them before each reload.
		dragPanelOriginalPos = dragPanel.transform.localPosition;
		UIPanel p = dragPanel.GetComponent<UIPanel>();
		if (p != null)
			dragPanelClipRange = p.clipRange;

		// The label shows the configured number of battles requested, which defaults to 20 when
		// the server value is missing.
		labelInfo.text = string.Format(LangConf.GetText("ladder_ui_tab_status_showing_battles"), 
		                               Util_ServerValue.GetConfigInt("ladder_battle_history_request_count", 20));

        isInitialized = true;
    }

	// Update is called once per frame
	void Update () {
    }

	void OnDisable () {
		// The flag must be cleared here. A build cut off by deactivation would otherwise leave it
		// set, and every later CO_CreateHistory would wait forever.
		is_creating_history = false;
	}

	/// <summary>
	/// Same sequence as OnActivated, except that it first drops the cached response and the
	/// in-flight flag, which forces a new RPC.
	/// </summary>
	private void ForceRefreshHistory() {
		StopCoroutine("CO_UpdateShiftColumns");
		StartCoroutine("CO_UpdateShiftColumns");
		ClearHistoryCache ();
		RemoveHistoryData ();
		ResetDragPanel ();
		RequestHistoryData ();
	}

	public static void ClearHistoryCache()
	{
		if ( Mode.abs_me.ladder_histories.ContainsKey (ladder_history_list_cache_key) )
			Mode.abs_me.ladder_histories.Remove (ladder_history_list_cache_key);
		isAlreadyRequestData = false;
	}


	/// <summary>
	/// Handles activation before Start has run. It polls every half second until isInitialized is
	/// set, then runs the normal activation sequence.
	/// </summary>
	IEnumerator CO_LateActivation() {

		while (!isInitialized)
			yield return new WaitForSeconds(0.5f);

		StopCoroutine("CO_UpdateShiftColumns");
		StartCoroutine("CO_UpdateShiftColumns");
		RemoveHistoryData ();
		ResetDragPanel ();
		RequestHistoryData ();
	}

	public void OnActivated() {
		if ( isInitialized ) {
			StopCoroutine("CO_UpdateShiftColumns");
			StartCoroutine("CO_UpdateShiftColumns");
			RemoveHistoryData ();
			ResetDragPanel ();
			RequestHistoryData ();
		} else {
			StartCoroutine(CO_LateActivation());
		}
	}

	/// <summary>
	/// Returns false while a request is in flight. It returns true when there is no cache entry or
	/// it is null, or when the cache has expired. Example: create_time 10:00 and the default
	/// 5-minute lifetime give an expiry of 10:05, so a call at 10:06 requests again.
	/// </summary>
	private bool isNeededToRequestData() {
		if (isAlreadyRequestData)
			return false;

		GetLadderHistory.Response data;

		if (!Mode.abs_me.ladder_histories.TryGetValue (ladder_history_list_cache_key, out data))
			return true;

		if (data == null)
			return true;
		
		DateTime timeNow = DateTime.Now;
		
		DateTime expireTime = data.create_time;
		
		expireTime = expireTime.AddMinutes(Util_ServerValue.GetConfigInt("ladder_ranking_cache_time_in_minute", 5));
		
		if (timeNow > expireTime)
			return true;
		
		return false;
	}
	
	private void SetStatusMessageNoBattleHistory() {
		if ( this.gameObject.activeInHierarchy )
			UIHelper.SetActive(StatusInfoText.gameObject, true);
		StatusInfoText.text = LangConf.GetText("ladder_ui_no_battle_history");
	}

	private void SetStatusMessageWaitingForHistories() {
		if ( this.gameObject.activeInHierarchy )
		    UIHelper.SetActive(StatusInfoText.gameObject, true);
		StatusInfoText.text = LangConf.GetText("ladder_ui_requesting_battle_history");
	}

	
	public void RequestHistoryData() {

		// When no request is needed, it shows the cached data and forwards it to ladder_main_ui.
		// With no cache, it shows the waiting message if a request is in flight, and otherwise the
		// no-history message.
		if (!isNeededToRequestData())
		{
			if ( Mode.abs_me.ladder_histories.ContainsKey(ladder_history_list_cache_key) )
			{
				this.RecvRequestedData(Mode.abs_me.ladder_histories[ladder_history_list_cache_key]);
				ObjectTag.SendMessage(ObjectType.Ranking, "ladder_main_ui", "RecvLadderHistory", Mode.abs_me.ladder_histories[ladder_history_list_cache_key]);
			}
			else
			{
				if ( isAlreadyRequestData )
				{
					SetStatusMessageWaitingForHistories();
				}
				else
				{
					SetStatusMessageNoBattleHistory();
				}
			}
			return;
		}

		//히스토리 요청중이라는 표시를 해 줌.
		SetStatusMessageWaitingForHistories();

		//데이터를 가져온다.
		var req = new GetLadderHistory();

		// The success handler clears the flag, caches the response and routes it through ObjectTag
		// rather than calling this instance directly. Exceptions are only logged.
		Util.RPC_Send(req, new RPCHandlers(delegate(object _req, RPCClient client) {
			isAlreadyRequestData = false;
			
			try {
				
				var res = ((GetLadderHistory)_req).response;
				
				Mode.abs_me.ladder_histories[ladder_history_list_cache_key] = res;
				
				ObjectTag.SendMessage(ObjectType.Ranking, "ladder_status", "RecvRequestedData", res);
				
				//유니트전 시작화면도 동일하게 데이터를 받아옴.
				ObjectTag.SendMessage(ObjectType.Ranking, "ladder_main_ui", "RecvLadderHistory", res);
				
			} catch (Exception ex) {
				if ( DebugHelper.enableLog )
					Debug.LogWarning(ex);
			}
		}, delegate(object _req, RPCClient client) {
			// On failure the flag is cleared, and RecvRequestedDataFailed turns the failure into
			// the no-history message.
			isAlreadyRequestData = false;
			ObjectTag.SendMessage(ObjectType.Ranking, "ladder_status", "RecvRequestedDataFailed");
		}));

		// The flag is set after the send. Any repeat call before a handler runs then takes the
		// waiting-message path.
		isAlreadyRequestData = true;
	}
	
	/// <summary>
	/// Passing null reuses the empty-data branch of RecvRequestedData.
	/// </summary>
	private void RecvRequestedDataFailed() {
		RecvRequestedData (null);
	}

	private void RecvRequestedData(GetLadderHistory.Response data) {
		// A null response, null history or empty history only shows the no-history message, and
		// the current rows stay in place.
		if (data == null || data.history == null || data.history.Length == 0) {
			SetStatusMessageNoBattleHistory();
			return ;
		}

		// An inactive object cannot start the coroutine, so nothing is built. The data is still
		// cached for the next activation.
		if ( this.gameObject.activeInHierarchy == false ) {
			return;
		}
			

		UIHelper.SetActive(StatusInfoText.gameObject, false);

		var histories = data.history;

		var sortedItems = new List<GetLadderHistory.LadderHistory>();

		if (histories != null && histories.Length > 0) {

			// Sorts in place by created in ascending order. The sorted array is then copied into a
			// list whose positions become the row keys.
			Array.Sort(histories, (GetLadderHistory.LadderHistory lhs, GetLadderHistory.LadderHistory rhs) => {
				return lhs.created.CompareTo(rhs.created);
			});

			foreach (var i in histories)
				sortedItems.Add(i);

		}

		historyItemCreationTime = data.create_time;

		StartCoroutine (CO_CreateHistory (data, sortedItems));
	}
	
	
	/// <summary>
	/// Binds a row, new or recycled, to one history entry. Rows are reused by ShiftColumns, so
	/// every click field is rewritten on each call.
	/// </summary>
	private void ResetHistoryItem(GetLadderHistory.LadderHistory history, GameObject go) {
		JsonLadderForce enemy;
		JsonLadderForce myForce;
		
		enemy = LadderHelper.GetEnemyLadderForce(history);
		myForce = LadderHelper.GetMyLadderForce(history);
		
		ladder_battle_history_column columnItem = go.GetComponent<ladder_battle_history_column>();
		if ( columnItem != null )
		{
			bool isWin = history.status == "win";
			int aliveTime = history.created;
			TimeSpan elspTime = DateTime.Now.Subtract(historyItemCreationTime);
			// The displayed value is created plus the minutes since the response's create_time.
			// Example: created 30 and a response stored 4 minutes ago give 34.
			aliveTime += (int)elspTime.TotalMinutes;
			columnItem.SetValue(enemy, aliveTime, isWin, 
				UIHelper.IsMyUserID(history.attacker.user_id), history.applied);
		}
		var eventKey = columnItem.Panel_Button.GetComponent<_LadderBattleHistoryItemClick>();
		
		// The click script is attached only the first time a row object is bound. Recycled rows
		// keep their script and get new values below.
		if ( eventKey == null )
		{
			// Add event script
			eventKey = UI.ClickHandler<ladder_tab_status>.AttachScript<_LadderBattleHistoryItemClick>(columnItem.Panel_Button, this);
		}
		
		eventKey.key = history.id;
		eventKey.enemy_nickname = enemy.nickname;
		eventKey.historyID = history.id;
		eventKey.enemy = enemy;
		eventKey.myForce = myForce;
		// The click handler is marked hidden for entries whose applied flag is false.
		eventKey.hidden = !history.applied;
		
	}

	private bool is_creating_history = false;

	private IEnumerator CO_CreateHistory(GetLadderHistory.Response data, List<GetLadderHistory.LadderHistory> _HistoryItems) {

		// Serialises builds. A second call polls every half second until the running build clears
		// the flag.
		while ( is_creating_history ) {
			yield return new WaitForSeconds(0.5f);
		}

		is_creating_history = true;
		
		RemoveHistoryData ();

		// Waits one frame so that the objects destroyed by RemoveHistoryData are gone before new
		// rows are added and the grid is repositioned.
		yield return null;
		
		historyItems = _HistoryItems;
		
		int createCount = 0;
		foreach (var history in historyItems) {
			
			// Only the first totalColumnCount entries get rows. The rest are reached later by
			// recycling in ShiftColumns.
			if ( createCount >= totalColumnCount )
				break;

			GameObject go = Instantiate(columnPrefab) as GameObject;
			go.transform.parent = Grid.gridObject.transform;
			go.transform.localPosition = columnPrefab.transform.localPosition;
			go.transform.localScale = columnPrefab.transform.localScale;
			
			ResetHistoryItem(history, go);
			
			// Keys follow the list position starting at 0, so key n shows historyItems[n].
			mColumns.Add(createCount++, go);
		}

		Grid.grid_.Reposition ();

		is_creating_history = false;
	}
	
	private void RemoveHistoryData() {
		
		mColumns.Clear();
		historyItems = null;
		
		// The children are copied first because DetachChildren empties the transform. Destroy only
		// takes effect at the end of the frame, and detaching keeps the dying rows out of the
		// Reposition call below.
		List<GameObject> delItems = new List<GameObject>();
		
		for ( int i = 0; i < Grid.gridObject.transform.childCount; i++ )
		{
			delItems.Add(Grid.gridObject.transform.GetChild(i).gameObject);
		}
		
		Grid.gridObject.transform.DetachChildren();
		
		foreach ( var obj in delItems )
		{
			Destroy(obj);
		}
		
		Grid.grid_.Reposition();
	}
	
	
	/// <summary>
	/// Runs the off-screen check once per frame until it is stopped by name when the view is
	/// activated again.
	/// </summary>
	private IEnumerator CO_UpdateShiftColumns() {

		while (true) {
			
			yield return null;
			
			ShiftColumns();
		}
	}


	private void ShiftColumns() {
		
		// No recycling is needed when there are no entries or when every entry already has a row.
		if ( historyItems == null )
			return;
		
		if ( historyItems.Count <= totalColumnCount )
			return;
		
		//지금 생성되어 있는 항목 중 최대, 최소 인덱스
		int minIndex = -1, maxIndex = -1;
		foreach ( var kv in mColumns ) {
			
			int index = kv.Key;
			
			minIndex = (minIndex >= 0) ? Mathf.Min (minIndex, index) : index;
			maxIndex = (maxIndex >= 0) ? Mathf.Max (maxIndex, index) : index;
		}

		Camera camUI = WarcloudApp.UICam.mainObject.camera;
		GameObject topObject = null, bottomObject = null;
		
		mColumns.TryGetValue (minIndex, out topObject);
		mColumns.TryGetValue (maxIndex, out bottomObject);
		
		if (topObject != null && bottomObject != null) {
			var topPos = topObject.transform.position;
			var topScreenPos = camUI.WorldToScreenPoint(topPos);
			
			var bottomPos = bottomObject.transform.position;
			var bottomScreenPos = camUI.WorldToScreenPoint(bottomPos);
			
			// The margin scales with Util.GetDPISize. Example: a value of 7.32 gives 50 × 2 = 100
			// pixels.
			float maxHistorySize = ( 50f * (Util.GetDPISize() / 3.66f) );
			
			// Example with Screen.height 1080 and a 100-pixel margin: the top row must reach y ≥
			// 2260 before rows move down. The bottom row must fall below y = -1180 before rows
			// move up.
			if (topScreenPos.y >= (Screen.height + Screen.height + maxHistorySize)) {
				//맨 윗쪽 column을 맨 마지막 쪽으로 옮기자
				//아래쪽 column을 index list에서 해제하고 푸시해서 다시 넣는다.
				
				ShiftColumns(minIndex, maxIndex + 1, shiftCount, false, bottomObject);
				
			} else if (bottomScreenPos.y < (-Screen.height - maxHistorySize)) {
				//맨 아랫쪽 column을 맨 앞의 쪽으로 옮기자
				
				ShiftColumns(maxIndex, minIndex - 1, shiftCount, true, topObject);
			}
		}
	}
	
	
	/// <summary>
	/// Moves rows from index current toward index target. Each step offsets both indexes by
	/// move_index, which grows by increaseValue. Steps whose from or to falls outside historyItems,
	/// or whose from has no row, are skipped, so the list stops at its ends.
	/// </summary>
	private void ShiftColumns(int current, int target, int count, bool moveUp, GameObject basisObject) {		
		
		//basisObject와의 거리계산 부분. 위치가 벗어난 index 값을 보정하기 위해 rect를 벗어나 count 만큼에 대한 거리를 계산
		//basisObject의 위치에 계속 포개짐
		var basisPos = basisObject.transform.localPosition;
		float item_length = Grid.grid_.cellHeight;
		float sum = 0f;
		int increaseValue = (moveUp) ? 1 : -1;
		int move_index = 0;
		
		for (int i = 0; i < count; i++) {
			
			int from = current + move_index;
			int to = target + move_index;
			
			move_index += increaseValue;
			
			if (historyItems == null || from < 0 || from >= historyItems.Count || to < 0 || to >= historyItems.Count)
				continue;
			
			GameObject go;
			if (mColumns.TryGetValue (from, out go)) {
				
				//리스트에서 해제시키고
				mColumns.Remove (from);
				
				//위치보정과 리스트에 함께 갱신한다.
				if ( moveUp ) {
					
					// basisPos accumulates, so each moved row is placed one cellHeight beyond the
					// last one. Example: with minIndex 0 and maxIndex 23, row 0 is moved one cell
					// below row 23 and rebound to entry 24.
					basisPos.y += item_length;
					sum += item_length;
				} else {
					
					basisPos.y -= item_length;
					sum -= item_length;
				}
				
				go.transform.localPosition = basisPos;
				
				ResetHistoryItem(historyItems[to], go);
				
				mColumns.Add (to, go);
			}
		}

		// drag panel isn't smooth draging if it keeps scroll until end when it stopped by finger touch
		SpringPanel spring = dragPanel.GetComponent<SpringPanel>();
		if ( spring != null )
		{
			// Once the drag panel's spring settles, the off-screen check runs again, so rows still
			// get shifted after a fling ends.
			spring.onFinished = OnSpringFinished;

		}
		
	}


	private void OnSpringFinished()
	{
		ShiftColumns();
	}


	/// <summary>
	/// Removes any running spring so it cannot keep scrolling the reloaded list. It then restores
	/// the position and clip range captured in Start.
	/// </summary>
	private void ResetDragPanel()
	{
		SpringPanel spring = dragPanel.GetComponent<SpringPanel>();
		if ( spring != null )
		{
			Destroy(spring);
		}

		dragPanel.transform.localPosition = dragPanelOriginalPos;

		UIPanel p = dragPanel.GetComponent<UIPanel>();
		p.clipRange = dragPanelClipRange;

	}

}
