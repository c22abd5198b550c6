/*
 * Shows the corps search tab: activation clears the grid and requests recommended corps, and
 * OnCorpsSearch sends a keyword search after checking the typed text. Both send an RPC whose
 * success handler passes the result array to RecvRequestedData. That method sorts the array by
 * ranking and builds up to 24 clickable columns. isSearchingCorps blocks a new request until one
 * of the handlers has run, and each column's click handler opens the info popup for its corps id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Opens the corps info popup for the id set by ResetRankingItem; does nothing when the id is null
/// or empty.
/// </summary>
public class _CorpsSearchItemClick : UI.ClickHandler<dialog_corps_main_tab_search>
{
    public string corpsid;

    protected override IEnumerator OnClickTarget ()
    {
        if (!string.IsNullOrEmpty(corpsid)) {
            Helper.View.PopupInfoCorpsDialog(corpsid);
        }
        yield return null;
    }
}

public class dialog_corps_main_tab_search : corps_tab_ranking_base
{
    public UILabel  StatusInfoText;
    public UIInput  corpsSearchInput;

    bool isInitialized;
    bool isUpdatingRanking;

    /// <summary>
    /// Set before an RPC is sent and cleared in both of its handlers. While it is true, refresh and
    /// search show a message instead of sending again.
    /// </summary>
    bool isSearchingCorps;

    Vector3 dragPanelOriginalPos;

    void Start()
    {
        ObjectTag.Tagging(gameObject, ObjectType.Ranking, "corps_search");

        Grid.Sync();

        dragPanelOriginalPos = dragPanel.transform.localPosition;

        isInitialized = true;
        StartCoroutine(CO_ScrollBarUpdate());
    }

    IEnumerator CO_ScrollBarUpdate()
    {
        yield return new WaitForSeconds(0.2f);

        Grid.UpdateScrollBar();
    }

    /// <summary>
    /// Clears the list and the status text, resets scrolling and loads recommendations. Before
    /// Start has run, WaitForInitializationToActivate does these steps once isInitialized is set.
    /// </summary>
    public void OnActivated()
    {
        if (isInitialized) {
            // Restarted by name so that only one shift loop runs across repeated activations.
            StopCoroutine("CO_UpdateShiftColumns");
            StartCoroutine("CO_UpdateShiftColumns");

            RemoveRankingData();
            SetStatusInfoText(string.Empty);
            ResetDragPanel();
            OnRefreshRecommend();
        }
        else {
            StartCoroutine(WaitForInitializationToActivate());
        }

        StartCoroutine(CO_ScrollBarUpdate());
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
        OnRefreshRecommend();
    }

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

    /// <summary>
    /// Intentionally empty; no per-frame work here.
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// A null or empty string hides the label; any other text is shown.
    /// </summary>
    void SetStatusInfoText(string text)
    {
        if (string.IsNullOrEmpty(text)) {
            UIHelper.SetActive(StatusInfoText.gameObject, false);
        }
        else {
            UIHelper.SetActive(StatusInfoText.gameObject, true);
            StatusInfoText.text = text;
        }
    }

    void RecvRequestedDataFailed()
    {
        RemoveRankingData ();
    }

    /// <summary>
    /// A null or empty result shows the no-match text and leaves the grid as it is. Otherwise items
    /// are sorted ascending by ranking and all of them are kept; this tab has no own-corps row.
    /// </summary>
    void RecvRequestedData(JsonCorpsRanking[] items)
    {
        if (items == null || items.Length <= 0) {
            SetStatusInfoText(LangConf.GetText("corps_no_corps_such_keyword"));
            return;
        }

        // A hidden tab cannot start the build coroutine, so the result is dropped.
        if (! gameObject.active)
            return;

        List<JsonCorpsRanking> _RankingItems = new List<JsonCorpsRanking>();
        SetStatusInfoText(null);

        if (items != null && items.Length > 0) {
            System.Array.Sort (items, (JsonCorpsRanking lhs, JsonCorpsRanking rhs) => {
                return lhs.ranking.CompareTo(rhs.ranking);
            });
            foreach (var item in items) {
                _RankingItems.Add(item);
            }
        }

        if (gameObject.active)
            StartCoroutine(CO_CreateRanking(items, _RankingItems));
    }

    /// <summary>
    /// The one-frame wait lets the cleared columns be destroyed before new ones are added. Only the
    /// first 24 items get columns.
    /// </summary>
    IEnumerator CO_CreateRanking(
        JsonCorpsRanking[]      items,
        List<JsonCorpsRanking>  _RankingItems
        )
    {
        RemoveRankingData ();

        RankingItems = _RankingItems;
        yield return null;

        // 해제된 패널로 다시 구성한다.
        int     createCount = 0;
        foreach (ranking_dialog.RankingItem jr in GetRankingItems(items, null))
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

        Grid.grid_.Reposition ();

        yield return null;
    }

    /// <summary>
    /// Works as in the ranking tab, but the button gets a _CorpsSearchItemClick, reused if one is
    /// already present.
    /// </summary>
    protected override void ResetRankingItem(JsonCorpsRanking item, GameObject go)
    {
        var     hasData = (item != null) ? true : false;
        var     columnItem = go.GetComponent<_ranking_column>();

        if (hasData)
        {
            int     ranking = item.ranking;
            go.name = string.Format("Column_{0:d10}", ranking);

            columnItem.SetCorps (item);

            _CorpsSearchItemClick csi = columnItem.Panel_Button.GetComponent<_CorpsSearchItemClick>();
            if (csi == null) {
                csi = UI.ClickHandler<dialog_corps_main_tab_search>.AttachScript<_CorpsSearchItemClick>(columnItem.Panel_Button, this);
            }

            csi.corpsid = item.id;
        }
        else
        {
            columnItem.SetEmptyColumn();
        }       
    }

    /// <summary>
    /// Children are detached before the deferred Destroy, so the grid is empty at once for
    /// Reposition.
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

    private IEnumerator CO_UpdateShiftColumns()
    {
        while (true) {
            yield return null;

            ShiftColumns();
        }
    }

    /// <summary>
    /// The first handler is the success path and the second the failure path; both clear
    /// isSearchingCorps and the loading overlay. On failure the status label is hidden and the grid
    /// stays empty.
    /// </summary>
    void OnRefreshRecommend()
    {
        if (isSearchingCorps) {
            Util.ShowMessageBox(LangConf.GetText("corps_search_already_in_progress"));
            return;
        }

        isSearchingCorps = true;
        Util.ShowLoadingWait(true);
        SetStatusInfoText(LangConf.GetText("corps_retrieving_recommend_corps"));

        // S E A R C H
        isSearchingCorps = true;
        RemoveRankingData ();

        RecommendCorps    command = new RecommendCorps();
        Util.RPC_Send(command,
            new RPCHandlers (
                (object req1,RPCClient client1) => {
                    isSearchingCorps = false;
                    Util.ShowLoadingWait(false);

                    RecommendCorps     command_recvd = (RecommendCorps)req1;
                    RecvRequestedData(command_recvd.response.corps_result);
                },
                (object req1, RPCClient client1) => {
                    isSearchingCorps = false;
                    Util.ShowLoadingWait(false);
                    SetStatusInfoText(string.Empty);
                })
        );
    }

    void OnCorpsSearch()
    {
        if (isSearchingCorps) {
            Util.ShowMessageBox(LangConf.GetText("corps_search_already_in_progress"));
            return;
        }

        // Checks run in order, and the first one that fails shows its message and returns before
        // isSearchingCorps is set. The order is the server-defined minimum length,
        // TextUtil.hasJamo, characters missing from the input's font, then the word filter.
        var     wstr = corpsSearchInput.text;
        if (wstr.Length < Util_ServerValue.Corps.GetNameMimimumLengthForSearch()) {
            Util.ShowMessageBox(LangConf.GetText("corps_search_error_keyword_too_short"));
            return;
        }
        if (TextUtil.hasJamo(wstr)) {
            Helper.View.Modal.ShowSimpleConfirm("text_include_unavailable_character", null);
            return;
        }
        if (! UIHelper.IsValidFont (wstr, corpsSearchInput.label.font, "name")) {
            Helper.View.Modal.ShowSimpleConfirm("text_include_unavailable_character", null);
            return;
        }
        if (! UIHelper.IsValidWord (wstr)) {
            Helper.View.Modal.ShowSimpleConfirm("text_name_invalid_word", null);
            return;
        }

        Util.ShowLoadingWait(true);
        SetStatusInfoText(LangConf.GetText("corps_search_in_progress"));

        // S E A R C H
        isSearchingCorps = true;
        RemoveRankingData ();

        // On failure the grid stays empty and the status shows the search error text.
        var    command = new SearchCorps(wstr);
        Util.RPC_Send(command,
            new RPCHandlers (
                (object req1,RPCClient client1) => {
                    isSearchingCorps = false;
                    Util.ShowLoadingWait(false);

                    SearchCorps     command_recvd = (SearchCorps)req1;
                    RecvRequestedData(command_recvd.response.corps_result);
                },
                (object req1, RPCClient client1) => {
                    isSearchingCorps = false;
                    Util.ShowLoadingWait(false);
                    SetStatusInfoText(LangConf.GetText("corps_search_error"));
                })
        );
    }
}
