/*
 * Shows the corps leaderboard tab. On activation it clears the grid, resets the scroll panel and
 * starts a coroutine. The coroutine waits for the cached season list, asks CorpsHelper for the
 * current season's leaderboard, then polls two flags that CorpsLeaderboardListener sets when the
 * reply arrives. The reply's top and surrounding entries are sorted by ranking. The player's own
 * corps is pulled out into a pinned row under MyRankingTarget, and the rest fill up to 24 grid
 * columns. isUpdatingRanking stops a second fetch from starting while one runs, and a per-frame
 * coroutine keeps calling the base ShiftColumns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class dialog_corps_main_tab_ranking : corps_tab_ranking_base
{
    public UILabel StatusInfoText;

    public GameObject MyRankingTarget;

    bool isInitialized;
    Vector3 dragPanelOriginalPos;

    /// <summary>
    /// Last entry found for the player's own corps. It is drawn again on each activation before the
    /// new fetch completes, and it is null until one has been found.
    /// </summary>
    JsonCorpsRanking	myCorpsRankingInfo;

    /// <summary>
    /// Set by CorpsLeaderboardListener and polled by CO_RequestRankingData. Both are cleared at the
    /// start of each fetch so that an earlier reply cannot end the new wait.
    /// </summary>
    bool    listenerFlagSucceeded;
    bool    listenerFlagFailed;

    /// <summary>
    /// True while CO_RequestRankingData runs; cleared on every exit path of that coroutine and in
    /// OnDisable.
    /// </summary>
    bool    isUpdatingRanking;

    GetCorpsLeaderboard.Response receivedCorpsLeaderboard;

    /// <summary>
    /// Clears the status label, syncs the grid and records the drag panel's starting position for
    /// ResetDragPanel. It then sets isInitialized, which lets an activation that arrived earlier
    /// proceed in WaitForInitializationToActivate.
    /// </summary>
    void Start()
    {
        StatusInfoText.text = string.Empty;
        ObjectTag.Tagging(gameObject, ObjectType.Ranking, "corps_ranking");

        Grid.Sync();

        dragPanelOriginalPos = dragPanel.transform.localPosition;

        isInitialized = true;

        StartCoroutine(CO_ScrollBarUpdate());
    }

    // ---------------------------------------------------------------------------------------
    
    void CorpsLeaderboardListener(string seasonid,GetCorpsLeaderboard.Response history)
    {
        // Both arguments null means the request failed. A season id with no history sets neither
        // flag, so the wait in CO_RequestRankingData keeps polling until its timeout.
        if (seasonid == null && history == null) {
            listenerFlagFailed = true;
            receivedCorpsLeaderboard = null;
            return;
        }
        if (seasonid != null && (history == null)) {
            return;
        }

        // Any other combination counts as success, and the response is kept for RecvRequestedData.
        listenerFlagSucceeded = true;
        receivedCorpsLeaderboard = history;
    }
	
	/// <summary>
	/// Called each time the tab is shown; if Start has not run yet, the same steps are deferred to
	/// WaitForInitializationToActivate. RequestRankingData only starts a coroutine, so SetMyInfo
	/// draws the last known own-corps row right away, or a rank -1 placeholder if none is known.
	/// </summary>
	public void OnActivated()
	{
        if (isInitialized) {
            // The shift loop is started by name so that this StopCoroutine can end the copy from
            // an earlier activation. Otherwise each activation would add another loop calling
            // ShiftColumns every frame.
            StopCoroutine("CO_UpdateShiftColumns");
            StartCoroutine("CO_UpdateShiftColumns");

            RemoveRankingData();
	        ResetDragPanel();
            RequestRankingData();
            SetMyInfo(myCorpsRankingInfo);
        }
        else {
            StartCoroutine(WaitForInitializationToActivate());
        }

        StartCoroutine(CO_ScrollBarUpdate());
    }

    /// <summary>
    /// Waits 0.2 seconds before updating the scroll bar, so the grid can settle first.
    /// </summary>
    IEnumerator CO_ScrollBarUpdate()
    {
        yield return new WaitForSeconds(0.2f);

        Grid.UpdateScrollBar();
    }

    IEnumerator WaitForInitializationToActivate()
    {
        while (isInitialized == false) {
            yield return new WaitForSeconds(0.5f);
        }

        StopCoroutine("CO_UpdateShiftColumns");
        StartCoroutine("CO_UpdateShiftColumns");

        RemoveRankingData();
        ResetDragPanel();
        RequestRankingData();
        SetMyInfo(myCorpsRankingInfo);
    }

	/// <summary>
	/// Destroying any SpringPanel stops a running scroll animation from moving the panel after the
	/// reset. The clip offset and the transform are then restored together, so the list shows from
	/// its start.
	/// </summary>
	void ResetDragPanel()
	{
		var springPanel = dragPanel.GetComponent<SpringPanel>();
		if (springPanel != null) {
			Destroy(springPanel);
		}

		var panel = dragPanel.GetComponent<UIPanel>();
		var clipRange = panel.clipRange;
		clipRange.x = 0f;
		clipRange.y = 0f;
		panel.clipRange = clipRange;

		dragPanel.transform.localPosition = dragPanelOriginalPos;
	}
	
	void Update()
	{

	}

	void OnDisable()
	{
		// Deactivation stops the fetch coroutine, so the flag is cleared for the next activation.
		isUpdatingRanking = false;
	}

	

    
    /// <summary>
    /// Skipped while a fetch is running, so repeated activations share one request.
    /// </summary>
    void RequestRankingData()
    {
        if (!isUpdatingRanking) {
            StartCoroutine(CO_RequestRankingData());
        }
    }

    IEnumerator CO_RequestRankingData ()
    {
        isUpdatingRanking = true;

        listenerFlagSucceeded = false;
        listenerFlagFailed = false;

        // The retrieving text is shown only when the season list has not been cached yet.
        if (CorpsHelper.GetCachedSeasonList () == null && StatusInfoText != null) {
            UIHelper.SetActive (StatusInfoText.gameObject, true);
            StatusInfoText.text = LangConf.GetText("ladder_retrieving_seasons_available");
        }

        // Polls every 0.5 seconds. With the post-decrement check, the values 60 down to 0 pass and
        // the 62nd poll gives up, after about 31 seconds.
        int     limitCount = 60;
        {       // even if it is not ready, retry
            while (CorpsHelper.GetCachedSeasonList () == null) {
                yield return new WaitForSeconds(0.5f);

                if (limitCount-- < 0) {
                    SetStatusNoSeasonAvailable();
                    isUpdatingRanking = false;
                    yield break;
                }
            }
            var season = CorpsHelper.GetCurrentSeason ();
            if (season == null) {
                SetStatusNoSeasonAvailable();
                isUpdatingRanking = false;
                yield break;
            }

            StatusInfoText.text = LangConf.GetText("ladder_retrieving_seasons_available");

            // The listener is called back later; this coroutine only watches the flags it sets.
            CorpsHelper.GetSeason (season.id, new CorpsHelper.FetchCorpsLeaderboardListener (CorpsLeaderboardListener));

            // Reply wait: 15 gives up on the 17th poll, after about 8.5 seconds. A timeout shows
            // the no-season text, not the failure text.
            limitCount = 15;
            while (!listenerFlagSucceeded && !listenerFlagFailed) {
                yield return new WaitForSeconds(0.5f);
                if (limitCount-- < 0) {

                    SetStatusNoSeasonAvailable();
                    isUpdatingRanking = false;
                    yield break;
                }
            }
            // An explicit failure clears the grid and shows the not-ready text.
            if (listenerFlagFailed) { 
                RecvRequestedDataFailed();
                isUpdatingRanking = false;
                yield break;
            }

            RecvRequestedData(receivedCorpsLeaderboard);
            StatusInfoText.text = LangConf.GetText("RankingUpdating");
        }

        isUpdatingRanking = false;
    }

    void SetStatusRankingNotReady() {
        if (StatusInfoText != null) {
            UIHelper.SetActive(StatusInfoText.gameObject, true);
            StatusInfoText.text = LangConf.GetText("RankingNotReady");
        }
    }
    void SetStatusNoSeasonAvailable() {
        if (StatusInfoText != null) {
            UIHelper.SetActive(StatusInfoText.gameObject, true);
            StatusInfoText.text = LangConf.GetText("no_ladder_seasons_available");
        }
    }

    void RecvRequestedDataFailed()
    {
        RemoveRankingData ();

        SetStatusRankingNotReady();
    }

    /// <summary>
    /// A null response or a missing list shows the not-ready text and leaves the grid as is.
    /// Otherwise both lists are sorted ascending by ranking, so ranks 3,1,2 become 1,2,3. An entry
    /// whose id matches a non-empty own corps id goes to the pinned row and myCorpsRankingInfo;
    /// every other entry goes to the list. If the own corps is in both lists, the around entry is
    /// the one kept.
    /// </summary>
    void RecvRequestedData(GetCorpsLeaderboard.Response recvData)
    {
        if (recvData == null || recvData.corps_top == null || recvData.corps_around == null) {
            SetStatusRankingNotReady();
            return;
        }

        // Unity cannot start coroutines on an inactive object, so the result is dropped if the tab
        // was hidden during the wait.
        if (! gameObject.active)
            return;

        var        top = recvData.corps_top;
        var     around = recvData.corps_around;

        List<JsonCorpsRanking>      _RankingItems = new List<JsonCorpsRanking>();

        UIHelper.SetActive(StatusInfoText.gameObject, false);

        if (top != null && top.Length > 0) {
            System.Array.Sort (top, (JsonCorpsRanking lhs, JsonCorpsRanking rhs) => {
                return lhs.ranking.CompareTo(rhs.ranking);
            });
            foreach (var item in top) {
                if (item.id == CorpsHelper.GetMyCorpsId() &&
                    !string.IsNullOrEmpty(item.id) &&
                    !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId())
                )
                {
                    myCorpsRankingInfo = item;
                    SetMyInfo(item);
                }
                else
                    _RankingItems.Add(item);
            }
        }

        if (around != null && around.Length > 0) {
            System.Array.Sort (around, (JsonCorpsRanking lhs, JsonCorpsRanking rhs) => {
                return lhs.ranking.CompareTo(rhs.ranking);
            });
            foreach (var item in around) {
                if (item.id == CorpsHelper.GetMyCorpsId() &&
                    !string.IsNullOrEmpty(item.id) &&
                    !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId())
                )
                {
                    myCorpsRankingInfo = item;
                    SetMyInfo(item);
                }
                else
                    _RankingItems.Add(item);
            }
        }

        if (gameObject.active)
            StartCoroutine(CO_CreateRanking(top, around, _RankingItems));
	}

    /// <summary>
    /// Clears the grid and stores the filtered list in the base RankingItems. It then waits one
    /// frame so the objects destroyed by RemoveRankingData are gone before new columns are built.
    /// </summary>
    IEnumerator CO_CreateRanking(
        JsonCorpsRanking[]      top,
        JsonCorpsRanking[]      around,
        List<JsonCorpsRanking>  _RankingItems
        )
    {
        RemoveRankingData ();

        RankingItems = _RankingItems;
        yield return null;

        // 해제된 패널로 다시 구성한다.
        int     createCount = 0;
        // Entries matching the own corps go to the pinned row and do not count toward the limit.
        // At most 24 columns are created, keyed 0 to 23 in mColumns, and the loop stops at the
        // 25th.
        foreach (ranking_dialog.RankingItem jr in GetRankingItems(top, around)) {
            if (jr.corpsRanking != null && jr.corpsRanking.id == CorpsHelper.GetMyCorpsId() && !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId())) {
                SetMyInfo(jr.corpsRanking);
            }
            else
            if (createCount < 24)
            {
                var        go = Instantiate(ColumnPrefab) as GameObject;
                go.transform.parent = Grid.gridObject.transform;
                go.transform.localPosition = ColumnPrefab.transform.localPosition;
                go.transform.localScale = ColumnPrefab.transform.localScale;
                ResetRankingItem(jr.corpsRanking, go);

                mColumns.Add(createCount++, go);
            }
            else
                break;
        }

        Grid.grid_.Reposition ();

        yield return null;
    }

	/// <summary>
	/// With data, the column is named from its ranking zero-padded to ten digits, so rank 42 gives
	/// Column_0000000042. It attaches a _CorpsRankingItemClick to the button only if none is there,
	/// then sets the corps id it opens. A null item draws an empty column.
	/// </summary>
	protected override void ResetRankingItem(JsonCorpsRanking item, GameObject go)
	{
        var     hasData = (item != null) ? true : false;
		var     columnItem = go.GetComponent<_ranking_column>();

        if (hasData)
        {
			int		ranking = item.ranking;
			go.name = string.Format("Column_{0:d10}", ranking);

			columnItem.SetCorps (item);

			_CorpsRankingItemClick crc = columnItem.Panel_Button.GetComponent<_CorpsRankingItemClick>();
			if (crc == null) {
				crc = UI.ClickHandler<dialog_corps_main_tab_ranking>.AttachScript<_CorpsRankingItemClick>(columnItem.Panel_Button, this);
			}

			crc.corpsid = item.id;
		}
        else
        {
			columnItem.SetEmptyColumn();
        }       
	}

    /// <summary>
    /// Destroys the previous pinned row and detaches it at once, because Destroy is deferred to the
    /// end of the frame. A null argument builds a placeholder from the own corps id, its cached
    /// name (empty if not cached) and the player's nationality, with score and ranking set to -1.
    /// </summary>
    void SetMyInfo(JsonCorpsRanking ladderRanking)
    {
        if (MyRankingTarget != null) {
            for (int ii = 0; ii < MyRankingTarget.transform.childCount; ++ii) {
				GameObject.Destroy(MyRankingTarget.transform.GetChild(ii).gameObject);
            }
            MyRankingTarget.transform.DetachChildren();

            if (ladderRanking != null) {
                GameObject go = Instantiate(ColumnPrefab) as GameObject;
                go.transform.parent = MyRankingTarget.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                _ranking_column rc = go.GetComponent<_ranking_column>();
                if (rc != null) {
                    rc.SetCorps(ladderRanking);
                }
            }
            else {
                GameObject go = Instantiate(ColumnPrefab) as GameObject;
                go.transform.parent = MyRankingTarget.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                _ranking_column rc = go.GetComponent<_ranking_column>();
                if (rc != null) {
                    JsonCorps jcorps = CorpsHelper.GetCorpsImmediately(CorpsHelper.GetMyCorpsId());
                    ladderRanking = new JsonCorpsRanking();
                    ladderRanking.id = CorpsHelper.GetMyCorpsId();
                    ladderRanking.name = jcorps == null ? string.Empty : jcorps.name;
                    ladderRanking.nationality = Mode.abs_me.force.nationality;
                    ladderRanking.score = -1;
                    ladderRanking.ranking = -1;

                    rc.SetCorps(ladderRanking);
                }
            }
        }
    }

	/// <summary>
	/// Also empties mColumns and RankingItems. Children are collected first and detached before
	/// Destroy, which only takes effect at frame end. Detaching empties the grid at once, so
	/// Reposition and new columns do not see the objects being destroyed.
	/// </summary>
	void RemoveRankingData()
	{
        mColumns.Clear();
        RankingItems = null;

		List<GameObject> garbage = new List<GameObject>();
		for (int ii = 0; ii < Grid.gridObject.transform.childCount; ++ii) {
			garbage.Add(Grid.gridObject.transform.GetChild(ii).gameObject);
		}
		Grid.gridObject.transform.DetachChildren();

		foreach (GameObject go in garbage) {
            Destroy(go);
		}

		Grid.grid_.Reposition();
	}

    
    /// <summary>
    /// Calls the base ShiftColumns once per frame until it is stopped by name in OnActivated or
    /// WaitForInitializationToActivate.
    /// </summary>
    private IEnumerator CO_UpdateShiftColumns()
    {
        while (true) {
            yield return null;

            ShiftColumns();
        }
    }
}
