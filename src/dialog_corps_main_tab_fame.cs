/*
 * Shows corps fame rankings for up to three seasons and keeps the player's own corps in a separate
 * slot. OnActivated waits one frame, then RefreshRanking clears the grid, resets the drag panel
 * and starts CO_RefreshRanking. That coroutine waits for the cached season list, fills the radio
 * labels with season names and ids, and requests the selected season through
 * CorpsHelper.GetSeason. The reply goes through RecvRequestedDataPack and RecvRequestedData to
 * CO_CreateRanking, which builds the columns. The base class then recycles those columns while
 * scrolling. currentCategoryIndex, isInitialized, subTagIsBeingActivated and isCreatingRanking are
 * shared between these steps and decide whether a click or a reply is acted on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class dialog_corps_main_tab_fame : corps_tab_ranking_base {
    [Serializable]

    public class UICheckboxSet
    {
        public UILabel label;
        public UICheckbox checkBox;
    }

    public UICheckboxSet[] RankingRadioCheck = new UICheckboxSet[maximum_category_count];

    const int maximum_category_count = 3;

    public GameObject subTabObject;

    public UILabel StatusInfoText;
    public GameObject MyRankingTarget;

    /// <summary>
    /// Season id for each radio slot, in the order of the cached season list; an empty string marks
    /// a slot with no season.
    /// </summary>
    private String[] categoryIndexToString = new String[maximum_category_count];

    /// <summary>
    /// The slot now shown. Starting at 0 means the first season is loaded on activation without a
    /// category click.
    /// </summary>
    int currentCategoryIndex = 0;

    bool isInitialized = false;
    Vector3 dragPanelOriginalPos;
    Vector4 dragPanelClipRange;

    /// <summary>
    /// Set only for the frame in which subTabObject is being enabled, so category changes arriving
    /// then are ignored.
    /// </summary>
    bool subTagIsBeingActivated;

    void Start()
    {       
        ObjectTag.Tagging(gameObject, ObjectType.Ranking, "corps_fame");
        this.Grid.Sync();

        // The original position and clip range are kept so ResetDragPanel can scroll back to the
        // top on each refresh.
        dragPanelOriginalPos = dragPanel.transform.localPosition;
        var panel = dragPanel.GetComponent<UIPanel>();
        if (panel != null)
        {
            dragPanelClipRange = panel.clipRange;
        }

        if (maximum_category_count < RankingRadioCheck.Length)
        {
            Debug.LogError("categorys are too many more than checkboxes");
        }

        UIHelper.SetActive(subTabObject, false);

        categoryIndexToString[0] = string.Empty;
        categoryIndexToString[1] = string.Empty;
        categoryIndexToString[2] = string.Empty;

        StartCoroutine(CO_ScrollBarUpdate());
    }

    /// <summary>
    /// Updates the scroll bar after a short delay, once the grid has had time to lay out.
    /// </summary>
    IEnumerator CO_ScrollBarUpdate()
    {
        yield return new WaitForSeconds(0.2f);
        Grid.UpdateScrollBar();
    }

    void Update()
    {
    }

    private static bool[] isAlreadyRequestData = new bool[maximum_category_count];

    private void OnCheckLatestRanking()
    {
        OnChangeCategory(0);
    }

    private void OnCheckPrevRanking()
    {
        OnChangeCategory(1);
    }
    
    private void OnCheckPrev2Ranking()
    {
        OnChangeCategory(2);
    }

    /// <summary>
    /// A category change is ignored before activation finishes, while the sub tab is being enabled,
    /// or when the same slot is chosen again.
    /// </summary>
    private void OnChangeCategory(int index)
    {
        if (!this.isInitialized)
            return;

        if (subTagIsBeingActivated)
            return;

        if (this.currentCategoryIndex == index)
            return;

        this.currentCategoryIndex = index;
        RefreshRanking();
    }

    public void OnActivated()
    {
        this.isInitialized = false;
        StartCoroutine(CO_Activation());
        StartCoroutine(CO_ScrollBarUpdate());
    }

    /// <summary>
    /// Waits one frame before the first refresh. The shift loop is stopped and started by name
    /// because Unity's StopCoroutine(string) only stops coroutines started with a string, so a
    /// second activation does not leave two loops running.
    /// </summary>
    IEnumerator CO_Activation()
    {
        yield return null;

        RefreshRanking();
        
        this.isInitialized = true;

        this.StopCoroutine("CO_UpdateShiftColumns");
        this.StartCoroutine("CO_UpdateShiftColumns");
    }

    private void RefreshRanking()
    {
        this.RemoveRankingData();
        this.ResetDragPanel();

        UIHelper.SetActive(subTabObject, false);
        this.StartRefreshRanking();
    }

    IEnumerator CO_RefreshRanking(int index)
    {
        // Polls every 0.5 s. Because of the post-decrement, checks with values 60 down to 0 pass,
        // and the 62nd wait (about 31 s) ends with the no-season status.
        var limitCount = 60;
        if (CorpsHelper.GetCachedSeasonList() == null && StatusInfoText != null)
        {
            UIHelper.SetActive(StatusInfoText.gameObject, true);
            StatusInfoText.text = LangConf.GetText("ladder_retrieving_seasons_available");
        }

        while (CorpsHelper.GetCachedSeasonList() == null)
        {
            yield return new WaitForSeconds(0.5f);

            if (0 > limitCount--)
            {
                this.SetStatusNoSeasonAvailable();
                yield break;
            }
        }

        // The flag is set before the sub tab is enabled and cleared a frame later, covering any
        // category callbacks raised while it appears.
        subTagIsBeingActivated = true;
        UIHelper.SetActive(subTabObject, true);
        var seasons = CorpsHelper.GetCachedSeasonList().seasons;
        yield return null;

        subTagIsBeingActivated = false;
        int count = 0;
        // Fills slots in season-list order until the checkboxes run out; extra seasons are not
        // shown.
        foreach (var season in seasons)
        {
            if (RankingRadioCheck.Length <= count)
                break;

            RankingRadioCheck[count].label.text = season.name;
            categoryIndexToString[count] = season.id;
            ++count;
        }

        // Slots with no season have their checkbox hidden and their id cleared, so requesting them
        // reports "not ready".
        for (int i = count; i < RankingRadioCheck.Length; i++)
        {
            UIHelper.SetActive(RankingRadioCheck[i].checkBox.gameObject, false);
            categoryIndexToString[i] = string.Empty;
        }

        yield return null;

        RequestRankingData(index);
    }

    private void StartRefreshRanking()
    {
        this.StartCoroutine(CO_RefreshRanking(this.currentCategoryIndex));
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

    private void RequestRankingData(int index)
    {
        // Rejects an index outside the season slots. A valid slot with an empty id shows the
        // not-ready status instead of sending a request.
        if (0 > index || null == this.categoryIndexToString || categoryIndexToString.Length <= index)
        {
            Debug.Log("request ranking data failed " + index);
            return;
        }

        var id = this.categoryIndexToString[index];

        if (StatusInfoText != null)
        {
            UIHelper.SetActive(StatusInfoText.gameObject, true);
            StatusInfoText.text = LangConf.GetText("RankingUpdating");
        }

        if (String.IsNullOrEmpty(id))
        {
            SetStatusRankingNotReady();
            Debug.Log("request ranking data id is null or empty " + index);
            return;
        }

        // The reply arrives later through RecvRequestedDataPack with the season id, so
        // RecvRequestedData can drop it if the user has switched seasons.
        CorpsHelper.GetSeason(id, RecvRequestedDataPack);
        isAlreadyRequestData[index] = true;
    }

    /// <summary>
    /// Children are collected first and detached all at once. Destroy only takes effect at the end
    /// of the frame, so without detaching, Reposition would still see the old columns. Clearing
    /// mColumns and RankingItems makes ShiftColumns do nothing until a new list is built.
    /// </summary>
    private void RemoveRankingData()
    {
        List<GameObject> rankingObjectList = new List<GameObject>();
        if (null != this.MyRankingTarget)
        {
            for (int i = 0; i < this.MyRankingTarget.transform.childCount; ++i)
            {
                rankingObjectList.Add(this.MyRankingTarget.transform.GetChild(i).gameObject);
            }

            this.MyRankingTarget.transform.DetachChildren();
        }

        for (int i = 0; i < this.Grid.gridObject.transform.childCount; ++i)
        {
            rankingObjectList.Add(this.Grid.gridObject.transform.GetChild(i).gameObject);
        }

        this.Grid.gridObject.transform.DetachChildren();

        foreach (var ranking in rankingObjectList)
        {
            UnityEngine.Object.Destroy(ranking);
        }

        this.Grid.grid_.Reposition();
        this.mColumns.Clear();
        this.RankingItems = null;
    }
    
    /// <summary>
    /// If both arguments are null, the list is cleared and the not-ready status is shown, and the
    /// call still continues below. A season id with no response is dropped without touching the
    /// display.
    /// </summary>
    private void RecvRequestedDataPack(string seasonid, GetCorpsLeaderboard.Response history)
    {
        if (seasonid == null && history == null)
        {
            this.RemoveRankingData();
            this.SetStatusRankingNotReady();
        }

        if (seasonid != null && history == null)
        {
            return;
        }

        this.RecvRequestedData(seasonid, history);
    }

    /// <summary>
    /// Returns the first slot holding that season id, or -1 if none does.
    /// </summary>
    private int GetIndexFromSeasonID(string seasonid)
    {
        for (int i = 0; i < categoryIndexToString.Length; i++)
        {
            if (categoryIndexToString[i] == seasonid)
                return i;
        }

        return -1;
    }

    private void RecvRequestedData(string seasonid, GetCorpsLeaderboard.Response recvData)
    {
        var requestedSeasonID = seasonid;
        if (null == recvData || String.IsNullOrEmpty(requestedSeasonID))
        {
            UIHelper.SetActive(StatusInfoText.gameObject, true);
            SetStatusRankingNotReady();
            return;
        }

        // Replies that arrive while the tab is hidden are dropped.
        if(false == gameObject.active)
        {
            return;
        }

        if (StatusInfoText != null)
        {
            UIHelper.SetActive(StatusInfoText.gameObject, false);
        }

        var list = new List<JsonCorpsRanking>();
        //나보다 작은 등구간
        var top_items = recvData.corps_top;
        if (null != top_items)
        {
            if (0 < top_items.Length)
            {
                // Sorts in place by ranking ascending. The same arrays are passed to
                // CO_CreateRanking, so the columns appear in rank order.
                Array.Sort(top_items, (lhs, rhs) =>
                {
                    return lhs.ranking.CompareTo(rhs.ranking);
                });
            }

            // The filtered list becomes RankingItems for recycling and leaves out the own corps.
            // The arrays keep it so CO_CreateRanking can route it to SetMyInfo.
            foreach (var item in top_items)
            {
                //top 에 내결과는 포함되지 않은다
                if (CorpsHelper.GetMyCorpsId() == item.id &&
                    false == String.IsNullOrEmpty(item.id))
                    continue;

                list.Add(item);
            }
        }

        //나와 비슷한 등구간
        var around_items = recvData.corps_around;
        if (null != around_items)
        {
            if (0 < around_items.Length)
            {
                Array.Sort(around_items, (lhs, rhs) =>
                {
                    return lhs.ranking.CompareTo(rhs.ranking);
                });
            }

            foreach (var item in around_items)
            {
                //around 에 내결과는 포함되지 않은다
                if (CorpsHelper.GetMyCorpsId() == item.id &&
                    false == String.IsNullOrEmpty(item.id))
                    continue;

                list.Add(item);
            }
        }

        // Only a reply for the season now selected builds columns; a late reply for a previous
        // selection is logged and discarded.
        if (GetIndexFromSeasonID(requestedSeasonID) == this.currentCategoryIndex)
        {
            if (this.gameObject.active)
            {
                StartCoroutine(CO_CreateRanking(GetIndexFromSeasonID(requestedSeasonID), top_items, around_items, list));
            }
        }
        else
            Debug.LogWarning("don't create ranking cause category is different " + requestedSeasonID + " " + this.currentCategoryIndex);
    }

    /// <summary>
    /// Rebuilds the single column under MyRankingTarget. A null entry shows a placeholder with the
    /// own corps id and nationality, name "---", and score and ranking of -1.
    /// </summary>
    private void SetMyInfo(JsonCorpsRanking ladderRanking)
    {
        if (null != MyRankingTarget)
        {
            for (int i = 0; i < MyRankingTarget.transform.childCount; ++i)
            {
                GameObject.Destroy(MyRankingTarget.transform.GetChild(i).gameObject);
            }

            MyRankingTarget.transform.DetachChildren();
            if (null != ladderRanking)
            {
                GameObject go = UnityEngine.Object.Instantiate(ColumnPrefab) as GameObject;
                go.transform.parent = MyRankingTarget.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                var ranking_column = go.GetComponent<_ranking_column>();
                if (null != ranking_column)
                    ranking_column.SetCorps(ladderRanking);
            }
            else
            {
                GameObject go = UnityEngine.Object.Instantiate(ColumnPrefab) as GameObject;
                go.transform.parent = MyRankingTarget.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                var ranking_column = go.GetComponent<_ranking_column>();
                if (null != ranking_column)
                {
                    ladderRanking = new JsonCorpsRanking();
                    ladderRanking.id = Mode.abs_me.force.corps;
                    ladderRanking.name = "---";
                    ladderRanking.nationality = Mode.abs_me.force.nationality;
                    ladderRanking.score = -1;
                    ladderRanking.ranking = -1;
                    ranking_column.SetCorps(ladderRanking);
                }
            }
        }
    }

    private bool isCreatingRanking;

    void OnDisable()
    {
        // Unity stops this object's coroutines when it is disabled, so a build in progress will not finish.
        isCreatingRanking = false;
    }

    /// <summary>
    /// Waits while another build runs, polling every 0.3 s. It clears the grid and, after one
    /// frame, rechecks the selected slot so a build for a stale season stops early.
    /// </summary>
    IEnumerator CO_CreateRanking(int index, JsonCorpsRanking[] top_items, JsonCorpsRanking[] around_items, List<JsonCorpsRanking> _RankingItems)
    {
        while (isCreatingRanking)
        {
            yield return new WaitForSeconds(0.3f);
        }

        isCreatingRanking = true;

        RemoveRankingData();

        yield return null;

        if (index != this.currentCategoryIndex)
        {
            isCreatingRanking = false;
            yield break;
        }

        this.RankingItems = _RankingItems;

        int createCount = 0;
        // The own corps entry goes to SetMyInfo and does not use a grid slot. Other items,
        // including empty gap markers, fill keys 0 up to 23 in mColumns.
        foreach (ranking_dialog.RankingItem jr in GetRankingItems(top_items, around_items))
        {
            if (null != jr.corpsRanking &&
                jr.corpsRanking.id == CorpsHelper.GetMyCorpsId() &&
                false == String.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()))
            {
                SetMyInfo(jr.corpsRanking);
                continue;
            }

            if (totalColumnCount <= createCount)
                break;

            GameObject go = UnityEngine.Object.Instantiate(ColumnPrefab) as GameObject;
            go.transform.parent = Grid.gridObject.transform;
            go.transform.localPosition = ColumnPrefab.transform.localPosition;
            go.transform.localScale = ColumnPrefab.transform.localScale;

            ResetRankingItem(jr.corpsRanking, go);
            this.mColumns.Add(createCount++, go);
        }

        Grid.grid_.Reposition();

        yield return null;

        isCreatingRanking = false;
    }

    /// <summary>
    /// A null entry becomes an empty gap column. Names are padded to ten digits, so rank 7 gives
    /// "Column_0000000007" and the string order of names matches rank order for non-negative ranks.
    /// </summary>
    protected override void ResetRankingItem(JsonCorpsRanking item, GameObject go)
    {
        bool valid = !(item == null);

        var rc = go.GetComponent<_ranking_column>();
        if (valid == true)
        {
            int ranking = item.ranking;
            go.name = string.Format("Column_{0:d10}", ranking);
            rc.SetCorps(item);

            if(Mode.abs_me.force.corps != item.id &&
            false == string.IsNullOrEmpty(item.id))
            {
                // The click handler is attached once per column and reused. corps_id is rewritten
                // every time because recycled columns change entries. Only other corps with a
                // non-empty id get one.
                var clickScript = rc.Panel_Button.GetComponent<_CorpsFameItemClick>();
                if (clickScript == null)
                {
                    clickScript = UI.ClickHandler<dialog_corps_main_tab_fame>.AttachScript<_CorpsFameItemClick>(rc.Panel_Button, this);
                }

                clickScript.corps_id = item.id;
            }
        }
        else
        {
            rc.SetEmptyColumn();
        }
    }

    /// <summary>
    /// Checks every frame whether columns have scrolled far enough to be recycled; started and
    /// stopped by name in CO_Activation.
    /// </summary>
    IEnumerator CO_UpdateShiftColumns()
    {
        while (true)
        {
            yield return null;
            this.ShiftColumns();
        }
    }

    /// <summary>
    /// Removing the SpringPanel halts any running spring motion before the position and clip range
    /// are put back to their values from Start.
    /// </summary>
    void ResetDragPanel()
    {
        var panel = dragPanel.GetComponent<SpringPanel>();
        if (null != panel)
        {
            Destroy(panel);
        }

        dragPanel.transform.localPosition = dragPanelOriginalPos;
        var clipItem = dragPanel.GetComponent<UIPanel>();
        clipItem.clipRange = dragPanelClipRange;
    }
}

/// <summary>
/// Opens the corps info popup for corpsid when clicked; an empty id does nothing.
/// </summary>
public class _CorpsRankingItemClick : UI.ClickHandler<dialog_corps_main_tab_ranking>
{
    public string corpsid;

    protected override System.Collections.IEnumerator OnClickTarget()
    {
        if (!String.IsNullOrEmpty(corpsid))
        {
            Helper.View.PopupInfoCorpsDialog(corpsid);
        }

        yield return null;
    }
}
