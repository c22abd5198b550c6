/*
 * Shows the current season's ladder leaderboard as a scrolling grid of ranking columns plus a
 * separate row for the player. Each activation clears the grid, resets the scroll panel, restarts
 * a per-frame ShiftColumns loop and requests data. CO_RequestRankingData waits for seasons to
 * load, reuses the response cached in Mode.abs_me.ladder_rankings while it is fresh, and otherwise
 * sends an RPC whose handlers cache the response and route it by tag message to RecvRequestedData
 * or RecvRequestedDataFailed. RecvRequestedData sorts the rankings, hands the player's own entry
 * to SetMyInfo and builds up to 24 columns over a frame.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ladder_tab_ranking : ladder_tab_ranking_base
{
    /// <summary>
    /// Single key under which the current-season leaderboard is stored in
    /// Mode.abs_me.ladder_rankings, shared by the cache checks, StoreIntoCache and ClearCache.
    /// </summary>
    private const string ladder_ranking_id = "ladder_current";
	public UILabel StatusInfoText;
	public GameObject MyRankingTarget;
    /// <summary>
    /// Static, so it is shared by every instance: while a leaderboard request is in flight no
    /// further request is sent; both RPC handlers and ClearCache reset it.
    /// </summary>
    private static bool isAlreadyRequestData = false;
    private bool isInitialized = false;
    private Vector3 dragPanelOriginalPos;
    /// <summary>
    /// Last entry for the player found in a response, used to redraw the player's row on each
    /// activation before new data arrives.
    /// </summary>
    private GetLadderLeaderboard.LeaderboardItem myLadderRankingInfo;
    public ladder_promote_info_panel Panel_Promote;

    void Start()
    {
		// The tag lets the RPC handlers reach this component through ObjectTag.SendMessage by the
		// name ladder_ranking.
		ObjectTag.Tagging( gameObject, ObjectType.Ranking, "ladder_ranking" );
		Grid.Sync();

        // Captured once so ResetDragPanel can return the scroll panel to its starting position on
        // each activation.
        dragPanelOriginalPos = dragPanel.transform.localPosition;
        isInitialized = true;
    }

    public void OnActivated()
    {
        // Before Start has run, the drag panel position and isInitialized are not yet set, so
        // activation is deferred to a coroutine that polls every half second and then runs the
        // same steps.
        if (isInitialized)
        {
            // Stopped first so repeated activations never leave two shift loops running; the
            // string form lets StopCoroutine find it by name.
            StopCoroutine("CO_UpdateShiftColumns");
            StartCoroutine("CO_UpdateShiftColumns");

			RemoveRankingData();
            ResetDragPanel();
			RequestRankingData();
			this.SetMyInfo(myLadderRankingInfo);
            this.Panel_Promote.Refresh(Mode.abs_me.rating);
        }
        else
        {
            StartCoroutine(WaitForInitializationToActivate());
        }
    }

    private IEnumerator WaitForInitializationToActivate()
    {
        while (isInitialized == false)
        {
            yield return new WaitForSeconds(0.5f);
        }

        StopCoroutine("CO_UpdateShiftColumns");
        StartCoroutine("CO_UpdateShiftColumns");

        RemoveRankingData();
        ResetDragPanel();
        RequestRankingData();
        this.SetMyInfo(myLadderRankingInfo);
        this.Panel_Promote.Refresh(Mode.abs_me.rating);
    }

    private void ResetDragPanel()
    {
        // Removing the SpringPanel stops any scroll animation still in progress, which would
        // otherwise move the panel away from the reset position.
        var springPanel = dragPanel.GetComponent<SpringPanel>();
        if (springPanel != null)
        {
            Destroy(springPanel);
        }
        var dragPanelUIPanel = dragPanel.GetComponent<UIPanel>();
        // Only the clip offset in x and y is zeroed; the clip size in z and w is kept.
        Vector4 pos = dragPanelUIPanel.clipRange;
        pos.x = 0;
        pos.y = 0;
        dragPanelUIPanel.clipRange = pos;
        dragPanel.transform.localPosition = dragPanelOriginalPos;
    }

    void Update()
    {
	}


    bool isNeededToRequestData()
    {
        // While a request is in flight this returns false, so the caller falls back to whatever is
        // cached rather than sending a duplicate.
        if (isAlreadyRequestData)
            return false;

        GetLadderLeaderboard.Response cachedRankingData;
        bool isExist = Mode.abs_me.ladder_rankings.TryGetValue(ladder_ranking_id, out cachedRankingData);
        if (!isExist)
            return true;

        if (cachedRankingData == null)
            return true;

        System.DateTime now = System.DateTime.Now;
        // Cached rankings are stale once ladder_ranking_cache_time_in_minute minutes (default 5)
        // have passed since create_time; with the default, data created at 10:00 is refetched from
        // 10:05 on.
        System.DateTime ready_time = cachedRankingData.create_time.AddMinutes(Util_ServerValue.GetConfigInt("ladder_ranking_cache_time_in_minute", 5));
        if (now >= ready_time)
            return true;

        return false;
    }

    static void StoreIntoCache(GetLadderLeaderboard.Response res)
    {
        Mode.abs_me.ladder_rankings[ladder_ranking_id] = res;
    }

    void RequestRankingData()
    {
        StartCoroutine(CO_RequestRankingData());
    }

    IEnumerator CO_RequestRankingData()
    {
        if (LadderHelper.GetCachedSeasons() == null)
        {
            // limitCount is tested after each half-second wait and then decremented; it passes for
            // 60 down to 0 and fails at -1, so the wait gives up after 62 waits, about 31 seconds.
            int limitCount = 60;
            StatusInfoText.text = LangConf.GetText("ladder_retrieving_seasons_available");
            while (LadderHelper.GetCachedSeasons() == null)
            {
                yield return new WaitForSeconds(0.5f);
                if (limitCount-- < 0)
                {
                    SetStatusNoSeasonAvailable();
                    yield break;
                }
            }
        }

        if (!isNeededToRequestData())
        {
			// The key may be absent when the skip comes from a request already in flight with
			// nothing cached yet; then nothing is drawn here and the pending response fills the
			// grid.
			if (Mode.abs_me.ladder_rankings.ContainsKey(ladder_ranking_id) == true)
            {
				RecvRequestedData(Mode.abs_me.ladder_rankings[ladder_ranking_id]);
			}

            yield break;
        }

        var season = LadderHelper.GetCurrentSeason();
        if (season == null)
        {
            SetStatusRankingNotReady();
            yield break;
        }
        var season_id = season.id;

        StatusInfoText.text = LangConf.GetText("RankingUpdating");
        // Set before sending so handlers that run synchronously during the send can clear it.
        isAlreadyRequestData = true;
        var snd = new GetLadderLeaderboard(Mode.abs_me.force.id, season_id, true);
        Util.RPC_Send_Direct(snd, new RPCHandlers(
            (req, client) => {
                isAlreadyRequestData = false;
                try {
                    var resReq = (GetLadderLeaderboard)req;
                    StoreIntoCache(resReq.response);
					// The response is cached first, then handed to RecvRequestedData on the object
					// carrying the ladder_ranking tag.
					ObjectTag.SendMessage(ObjectType.Ranking, "ladder_ranking", "RecvRequestedData", resReq.response );
                }
                catch (Exception e) {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }
            },
            (req, client) => {
                isAlreadyRequestData = false;
                try {
                    ObjectTag.SendMessage(ObjectType.Ranking, "ladder_ranking", "RecvRequestedDataFailed");
                }
                catch (Exception e) {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }
            }
        ));
    }

    private void SetStatusRankingNotReady()
    {
		if (StatusInfoText != null)
        {
			UIHelper.SetActive(StatusInfoText.gameObject, true);
			StatusInfoText.text = LangConf.GetText("RankingNotReady");
		}
    }

    private void SetStatusNoSeasonAvailable()
    {
        if (StatusInfoText != null)
        {
            UIHelper.SetActive(StatusInfoText.gameObject, true);
            StatusInfoText.text = LangConf.GetText("no_ladder_seasons_available");
        }
    }

    void RecvRequestedDataFailed()
    {
        RemoveRankingData();
        SetStatusRankingNotReady();
    }

	void RecvRequestedData(GetLadderLeaderboard.Response recvData)
	{
        if (recvData == null)
        {
            SetStatusRankingNotReady();
            return;
        }

        if (recvData.rankings == null)
        {
            SetStatusRankingNotReady();
            return;
        }

		// When the tab is inactive the response is ignored here, though it is already cached and
		// is used on the next activation if still fresh.
		if ( gameObject.activeInHierarchy == false ) {
			return;
		}

        var ladderRankingItems = recvData.rankings;

        var nonMyRankings = new List<GetLadderLeaderboard.LeaderboardItem>();

        var hasRank = string.IsNullOrEmpty(Mode.abs_me.force.rank) == false; // 유저가 자신이 랭크를 가지고 있으면 true, 자신이 문장 배치하지 않았으면 false
        if (!hasRank)
        {
            this.StatusInfoText.text = LangConf.GetText("LadderRankingUpdateAfterPlacing");
        }
        else
        {
            UIHelper.SetActive(this.StatusInfoText.gameObject, false);
        }

        if (ladderRankingItems != null && ladderRankingItems.Length > 0)
        {
            // Sorted ascending by ranking so rank 1 comes first, before the player's entry is
            // split off from the others.
            Array.Sort(ladderRankingItems, (lhs, rhs) => { return lhs.ranking.CompareTo(rhs.ranking); });

            foreach (var ladderRanking in ladderRankingItems)
            {
                if (UIHelper.IsMyUserID(ladderRanking.user_id))
                {
                    this.myLadderRankingInfo = ladderRanking;
                    this.SetMyInfo(ladderRanking);
                }
                else
                {
                    nonMyRankings.Add(ladderRanking);
                }
            }
        }

        if (gameObject.activeInHierarchy) {
            StartCoroutine(CO_CreateRanking(ladderRankingItems, nonMyRankings));
        }
	}

	IEnumerator CO_CreateRanking(GetLadderLeaderboard.LeaderboardItem[] items, List<GetLadderLeaderboard.LeaderboardItem> _RankingItems) 
	{
		RemoveRankingData();
		RankingItems = _RankingItems;

		// Waits one frame so the columns destroyed by RemoveRankingData are gone before new ones
		// are created.
		yield return null;

		int createCount = 0;

		foreach (ranking_dialog.RankingItem rankingItem in GetRankingItems(items)) {
			if (rankingItem.ladderRanking != null && UIHelper.IsMyUserID(rankingItem.ladderRanking.user_id)) {
				this.SetMyInfo(rankingItem.ladderRanking);
			}
			else
			{
                // At most 24 columns are created, keyed 0 to 23 in mColumns; the player's own
                // entry is never counted, as it goes to the separate row.
                if (createCount >= 24)
                    break;

				GameObject column = Instantiate( ColumnPrefab ) as GameObject;
				column.transform.parent = Grid.gridObject.transform;
				// Local position and scale are copied after parenting, because assigning a parent
				// keeps the world transform and would otherwise change them.
				column.transform.localPosition = ColumnPrefab.transform.localPosition;
				column.transform.localScale = ColumnPrefab.transform.localScale;

				ResetRankingItem(rankingItem.ladderRanking, column);
				mColumns.Add(createCount++, column);
			}
		}

		Grid.grid_.Reposition();

		yield return null;
	}

	protected override void ResetRankingItem(GetLadderLeaderboard.LeaderboardItem item, GameObject go) 
	{
        var setEmpty = item == null;

		_ranking_column column = go.GetComponent<_ranking_column>();
		if (!setEmpty) {
			int rank = item.ranking;
			// Rank is zero-padded to ten digits so name order matches rank order; rank 42 gives
			// Column_0000000042.
			go.name = String.Format("Column_{0:d10}", rank);
			column.SetUser( item );
		}
		else
		{
			column.SetEmptyColumn();
		}

		// 해당 유저의 족보와 전투보고서를 볼 수 있게.
		if (ContentsConfig.enableScoutOtherBasecamp && item != null && 
            Mode.abs_me.force.id != item.user_id)
		{
			// The click script is attached only once per button and then reused, with its nickname
			// and userid overwritten for the row it now shows.
			var script = column.Panel_Button.GetComponent<_LadderRankingItemClick>();
			if ( script == null )
			{
				script = UI.ClickHandler<ladder_tab_ranking>.AttachScript<_LadderRankingItemClick>(column.Panel_Button, this);
			}

			script.nickname = item.nickname;
			script.userid = item.user_id;

		}
	}

	void SetMyInfo(GetLadderLeaderboard.LeaderboardItem ladderRanking) 
	{
		if ( MyRankingTarget != null ) {
			for (int i = 0; i < MyRankingTarget.transform.childCount; i++) {
				Destroy(MyRankingTarget.transform.GetChild(i).gameObject);
			}

			// Destroy only takes effect at the end of the frame, so the children are also detached
			// to leave the new column as the only child at once.
			MyRankingTarget.transform.DetachChildren();

			if ( ladderRanking != null ) {
				GameObject column = Instantiate( ColumnPrefab ) as GameObject;
				column.transform.parent = MyRankingTarget.transform;
                column.transform.localPosition = Vector3.zero;
                column.transform.localScale = Vector3.one;

				_ranking_column rankingColumn = column.GetComponent<_ranking_column>();
				if ( rankingColumn != null ) {
					rankingColumn.SetUser( ladderRanking );
				}
			}
		else {
				GameObject column = Instantiate( ColumnPrefab ) as GameObject;
				column.transform.parent = MyRankingTarget.transform;
                column.transform.localPosition = Vector3.zero;
                column.transform.localScale = Vector3.one;

				_ranking_column rankingColumn = column.GetComponent<_ranking_column>();
				if ( rankingColumn != null ) {
					// With no entry for the player, a placeholder row is built from the player's
					// own force data, with score and ranking set to -1.
					ladderRanking = new GetLadderLeaderboard.LeaderboardItem();
					ladderRanking.user_id = Mode.abs_me.force.id;
					ladderRanking.nickname = Mode.abs_me.force.nickname;
					ladderRanking.level = Mode.abs_me.force.level;
                    ladderRanking.fame_level = Mode.abs_me.force.fame_level;
                    ladderRanking.nationality = Mode.abs_me.force.nationality;
					ladderRanking.score = -1;
					ladderRanking.ranking = -1;
                    ladderRanking.rank = Mode.abs_me.force.rank;
					rankingColumn.SetUser( ladderRanking );
				}
			}
		}

        // 우리의 그룹을 반영하여 ladder_main:ui 의 Title TextRanking의 badge 색을 바꾸어 준다
        if (ladderRanking != null)
            ObjectTag.SendMessage(ObjectType.Ranking, "ladder_main_ui", "RefreshTitle", ladderRanking.group);
	}

    private void RemoveRankingData()
    {
        mColumns.Clear();
        RankingItems = null;
        var destroyList = new List<GameObject>();
        // 파괴할 자식들을 먼저 모두 담는다.
        for (int i = 0; i < Grid.gridObject.transform.childCount; i++)
        {
            destroyList.Add(Grid.gridObject.transform.GetChild(i).gameObject);
        }

        // Detaching removes the children from the grid at once, since Destroy only takes effect at
        // the end of the frame and Reposition would otherwise still lay them out.
        Grid.gridObject.transform.DetachChildren();
        foreach (var destroyTarget in destroyList)
        {
            Destroy(destroyTarget);
        }
        Grid.grid_.Reposition();
    }

    IEnumerator CO_UpdateShiftColumns()
    {
        // Runs ShiftColumns once every frame until the coroutine is stopped; OnActivated restarts
        // it.
        while (true)
        {
            yield return null;
            ShiftColumns();
        }
    }

    /// <summary>
    /// Clears both the cached rankings and the in-flight flag, so the next data request is not
    /// skipped.
    /// </summary>
    public static void ClearCache()
    {
        isAlreadyRequestData = false;
        if (Mode.abs_me.ladder_rankings.ContainsKey(ladder_ranking_id))
            Mode.abs_me.ladder_rankings.Remove(ladder_ranking_id);
    }
}
