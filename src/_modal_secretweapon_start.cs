/*
 * Runs a dialog where the player picks a secret-weapon combat group, sees its costs, season boss
 * HP and leaderboard, and starts the combat. Start builds one tab per matching combat group type,
 * sorted by order and spaced between two anchors, picks a starting tab and calls SelectTab.
 * SelectTab clears the ranking rows, fills the cost columns, then asks for ranking and season
 * data. Both use caches on Mode.abs_me and per-tab "already requested" flags. RPC replies reach
 * the dialog only through the static _instance, which is set in OnEnable and cleared in OnDisable,
 * so replies that arrive after the dialog is gone are dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class _modal_secretweapon_start : MonoBehaviour
{
    /// <summary>
    /// Tab identifiers index hasRequestedRanking and hasRequestedSeason; MAX is both their length
    /// and the "no tab selected" value.
    /// </summary>
    public enum TAB
    {
        SECRETWEAPON_WAR_1,
        SECRETWEAPON_WAR_2,
        SECRETWEAPON_WAR_3,
        SECRETWEAPON_WAR_4,
        SECRETWEAPON_WAR_5,
        SECRETWEAPON_WAR_6,
        MAX,
    }

    /// <summary>
    /// One per created tab button, holding its scene parts and the combat group data copied in
    /// Start.
    /// </summary>
    public class TabItem
    {
        public TAB tabValue;
        public GameObject go;
        public UISlicedSprite background;
        public UILabel label;
        public GameObject betadeco;

        public string groupname;
        public string leaderboard_id;
        public string combatGroupTypeId;
        public int recommended_level;
        public string combatDesc;

    }

    /// <summary>
    /// Indexed by (int)TAB; set true once a leaderboard request is sent for that tab, so each tab
    /// sends at most one per dialog lifetime.
    /// </summary>
    private bool[] hasRequestedRanking;
    /// <summary>
    /// Same per-tab guard for season requests sent by RequestSeason.
    /// </summary>
    private bool[] hasRequestedSeason;
    public _column_tooltip_need_cost supply_cost;
    public _column_tooltip_need_cost fuel_cost;
    public _column_tooltip_need_cost energy_cost;
    public UIButtonEx start_button;
    public GameObject cooltime_panel;
    public GameObject anchor_lefttop, anchor_rightbottom;
    public UI.GridObject Grid;
    public GameObject stretchedView;
    public GameObject dragPanelObject;
    public GameObject ColumnPrefab;
    public GameObject RankingReadyObject;

    public GameObject TabItemPrefab;
    public GameObject TabAnchorLeft;
    public GameObject TabAnchorRight;

    public UILabel scrollingInfoText;
    public TweenPosition scrollingInfoTextTweenPos;
    public UILabel recommendedLevelText;

    public GameObject CombatCostPanel;

    public UISprite Sprite_CombatIcon;

    public GameObject Panel_Playing;
    public GameObject Panel_SeasonEnd;

    public _ranking_column Column_FinalShot;
    public NPCAdjutant NPC;

    public UISlider hpSlider;
    public GameObject currentStatusPanel;
    public UILabel currentStatusLabel;
    public UILabel totalHP;
    public UILabel leftHP;
    public UILabel hpPercent;
    public UILabel combatDesc;

    [HideInInspector]
    public string initCombatGroupTypeId;

    /// <summary>
    /// Makes LateUpdate start ApplyStretch only once.
    /// </summary>
    private bool applyStretch = true;
    TAB curTab = TAB.MAX;
    TabItem[] tabItems;
    /// <summary>
    /// Zero means "not captured yet"; ApplyStretch captures the drag panel position and clip range,
    /// and RemoveRankingData restores them.
    /// </summary>
    Vector3 orgDragPanelPos = Vector3.zero;
    Vector4 orgClipRange = Vector4.zero;

    /// <summary>
    /// Alternate captions that OnScrollingTextFinished may pick; RemoveRankingData resets them to
    /// null, and a null caption falls back to a tip.
    /// </summary>
    string additional_ranker_notice;
    string additional_ranker_notice_2;

    private scrolling_text_component scrollText;
    /// <summary>
    /// Must be above zero for a ranker notice to be picked; it is reset to -1 whenever one is.
    /// </summary>
    int scrolling_info_last_index = -1;

    /// <summary>
    /// Set by SelectTab from the player's energy; OnSeasonLoaded enables the start button only when
    /// this is true.
    /// </summary>
    bool hasEnergy = false;

    /// <summary>
    /// True between OnSeasonLoaded and the next ShowSeasonClosed; CheckTotalWarCost keeps the start
    /// button off while it is false.
    /// </summary>
    bool mSeasonOpened = false;

    void Start()
    {
        UIHelper.SetActive(CombatCostPanel, false);

        Grid.Sync();

        scrollText = gameObject.GetComponent<scrolling_text_component>();

        supply_cost.showMaxCostLimit = false;
        fuel_cost.showMaxCostLimit = false;

        curTab = _modal_secretweapon_start.TAB.MAX;

        // A tab's value comes from order - 1, so combat group orders 1 to 6 map onto these slots.
        hasRequestedRanking = new bool[(int)TAB.MAX];
        hasRequestedSeason = new bool[(int)TAB.MAX];
        for (int i = 0; i < (int)TAB.MAX; i++)
        {
            hasRequestedRanking[i] = false;
            hasRequestedSeason[i] = false;
        }

        List<JsonCombatGroupType> secretWeaponCombatGroupTypes = new List<JsonCombatGroupType>();
        // Keeps non-hidden secret-weapon categories, then splits them by region below.
        foreach (var data in Mode.meta.combatGroupTypes.Values)
        {
            if (TypeUtil.isSecretWeaponCombatGroup(data.category) && !data.hidden)
            {
                // Ids containing "ger" are kept only when Util.IsUS() is false; all other ids are
                // kept only when it is true.
                if (data.id.Contains("ger") && !Util.IsUS())
                    secretWeaponCombatGroupTypes.Add(data);
                else if (Util.IsUS() && !data.id.Contains("ger"))
                    secretWeaponCombatGroupTypes.Add(data);
            }
        }

        // With no groups the dialog shows a message and is destroyed. Destroy takes effect at the
        // end of the frame, so the rest of Start still runs with zero tabs, and SelectTab then
        // finds no selected tab.
        if (secretWeaponCombatGroupTypes.Count <= 0)
        {
            Util.ShowMessageBox(LangConf.GetText("SecretWeaponCombatDisabled"));
            CloseDialog();
        }

        // Ascending order, so tabs are created and laid out left to right by order.
        secretWeaponCombatGroupTypes.Sort((JsonCombatGroupType a, JsonCombatGroupType b) => { return a.order.CompareTo(b.order); });

        List<TabItem> lstTabItem = new List<TabItem>();
        foreach (JsonCombatGroupType jcgt in secretWeaponCombatGroupTypes)
        {
            // Each tab is a clone under the prefab's parent with the prefab's scale and rotation.
            // The prefab itself is hidden after the loop.
            GameObject go = Instantiate(TabItemPrefab) as GameObject;
            TabItem tabItem = new TabItem();
            tabItem.go = go;
            tabItem.recommended_level = jcgt.recommended_level;
            tabItem.go.transform.parent = TabItemPrefab.transform.parent;
            tabItem.go.transform.localScale = TabItemPrefab.transform.localScale;
            tabItem.go.transform.localRotation = TabItemPrefab.transform.localRotation;
            GameObject bg = tabItem.go.transform.FindChild("00_bg").gameObject;
            GameObject txt = tabItem.go.transform.FindChild("01_text").gameObject;
            GameObject betadeco = tabItem.go.transform.FindChild("02_beta_deco").gameObject;
            string txtString = jcgt.name;
            string betadecoString = null;

            // Text after the first '*' becomes the badge text and the part before it becomes the
            // label; for example "Alpha*BETA" gives label "Alpha" and badge "BETA".
            if (txtString.Contains("*"))
            {
                int idx = txtString.IndexOf('*');
                betadecoString = txtString.Substring(idx + 1);
                txtString = txtString.Substring(0, idx);
            }

            tabItem.background = bg.GetComponent<UISlicedSprite>();
            tabItem.label = txt.GetComponent<UILabel>();
            tabItem.betadeco = betadeco;
            tabItem.label.text = txtString;
            // order 1 gives SECRETWEAPON_WAR_1, and order 3 gives SECRETWEAPON_WAR_3.
            tabItem.tabValue = (TAB)((int)TAB.SECRETWEAPON_WAR_1 + (jcgt.order - 1));
            tabItem.combatGroupTypeId = jcgt.id;
            tabItem.leaderboard_id = jcgt.leaderboard;
            tabItem.groupname = txtString;
            // The description text key is built from the group id.
            tabItem.combatDesc = LangConf.GetText("CombatGroupType[" + jcgt.id + "].desc");

            // The badge is hidden when the name had no '*' part.
            if (betadeco != null)
            {
                if (betadecoString == null)
                    UIHelper.SetActive(betadeco, false);
                else
                {
                    GameObject betadecoText = betadeco.transform.FindChild("00_font").gameObject;
                    if (betadecoText != null)
                    {
                        UILabel label = betadecoText.GetComponent<UILabel>();
                        if (label != null)
                            label.text = betadecoString;
                    }
                }
            }

            // 초기 탭 검사
            if (curTab == TAB.MAX)
                curTab = tabItem.tabValue;

            // The click component carries the tab value for this button.
            _SecretWarTabClick script = UI.ClickHandler<_modal_secretweapon_start>.AttachScript<_SecretWarTabClick>(tabItem.go, this);
            script.tabValue = tabItem.tabValue;
            lstTabItem.Add(tabItem);
        }
        //레벨차이가 가장 적은 레벨의 TAB 을 초기 TAB으로 설정함
        int tempCal = 999999;
        // Picks the group whose recommended level is below or equal to the player's level with the
        // smallest gap; a strict comparison keeps the earlier order on ties. Level 25 against
        // recommended 10, 20 and 30 gives gaps 15 and 5, so the order-2 tab wins. If the player is
        // below every group, the first tab set in the loop above stays.
        foreach (JsonCombatGroupType jcgt in secretWeaponCombatGroupTypes)
        {
            if (Mode.abs_me.force.level >= jcgt.recommended_level)
            {
                int cal = Mode.abs_me.force.level - jcgt.recommended_level;
                if (tempCal > cal)
                {
                    tempCal = cal;
                    curTab = (TAB)((int)TAB.SECRETWEAPON_WAR_1 + (jcgt.order - 1));
                }
            }                
        }

        // Hides the template so it does not show as an extra tab.
        UIHelper.SetActive(TabItemPrefab, false);

        Vector3 curPos = TabAnchorLeft.transform.localPosition;
        Vector3 AnchorR = TabAnchorRight.transform.localPosition;
        tabItems = lstTabItem.ToArray();
        
        // N tabs split the span between the anchors into N+1 equal steps. Anchors at x=0 and x=400
        // with 3 tabs give a step of 100 and tabs at 100, 200 and 300.
        Vector3 delta = AnchorR - curPos;
        delta *= (1.0f / (tabItems.Length + 1));
        foreach (TabItem tabItem in tabItems)
        {
            curPos += delta;
            tabItem.go.transform.localPosition = curPos;
        }

        SelectTab(curTab);
    }

    /// <summary>
    /// Linear search over the created tabs; returns null when no tab has that value, including MAX.
    /// </summary>
    TabItem GetTabItemByTabValue(TAB tv)
    {
        foreach (TabItem ti in tabItems)
        {
            if (ti.tabValue == tv)
                return ti;
        }
        return null;
    }

    /// <summary>
    /// Highlights the chosen tab and greys the others. It then refreshes the description, the cost
    /// columns, the ranking list and the season state for that tab's combat group.
    /// </summary>
    public void SelectTab(TAB t)
    {
        // The button stays off until CheckTotalWarCost or OnSeasonLoaded turns it back on.
        start_button.isEnabled = false;
        curTab = t;

        TabItem selected = null;
        foreach (TabItem ti in tabItems)
        {
            if (ti.tabValue == t)
            {
                ti.background.color = Color.white;
                ti.label.color = Color.white;
                selected = ti;
            }
            else
            {
                ti.background.color = Color.gray;
                ti.label.color = Color.gray;
            }
        }

        // With no matching tab, only the recommended-level text is cleared; ranking and season are
        // not requested.
        if (selected == null)
        {
            recommendedLevelText.text = string.Empty;
            return;
        }

        // Clears the previous tab's rows before new data arrives, so stale rows never show under a
        // new tab.
        RemoveRankingData();

        recommendedLevelText.text = string.Format(LangConf.GetText("recommended_level"), selected.recommended_level);
        combatDesc.text = selected.combatDesc;

        // Shows "RankingUpdating" until RecvRequestedData hides this object or switches it to
        // "RankingNotReady".
        UILocalize l = RankingReadyObject.GetComponent<UILocalize>();
        if (l != null)
        {
            UIHelper.SetActive(RankingReadyObject, true);
            l.key = "RankingUpdating";
            l.Localize();
        }

        string combatGroupTypeId = selected.combatGroupTypeId;
        JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeById(combatGroupTypeId);
        if (jcgt == null)
        {
            if (l != null)
            {
                l.key = "RankingNotReady";
                l.Localize();
            }
            return;
        }
        int supply = jcgt.totalwarsupply;
        int fuel = jcgt.totalwarfuel;
        int energy = jcgt.energy;

        // Only energy feeds the start button; the supply and fuel shortages below are only passed
        // to their cost columns as the fourth argument.
        hasEnergy = Mode.abs_me.force.energy.current >= energy;

        supply_cost.SetColumn(CostValue.Supply, "img_icon_supply", supply.ToString(), Mode.abs_me.force.supply < supply, true);
        fuel_cost.SetColumn(CostValue.Fuel, "img_icon_fuel", fuel.ToString(), Mode.abs_me.force.fuel < fuel, true);
        energy_cost.SetColumn(CostValue.Energy, "icon_energy", energy.ToString(), !hasEnergy, true);

        // Uses mSeasonOpened as it stands before this tab's season request; RequestSeason's
        // loading view then turns the button off again.
        CheckTotalWarCost(t);
        UIHelper.SetActive(cooltime_panel, false);
        RequestRankingData(t);

        NPC.Init();
        UIHelper.SetMyNPC(NPC);

        // Must be set before RequestSeason, because OnRecvSeasonData drops any reply whose
        // category differs from it, even a cached reply delivered at once.
        currentSelectedLeaderboard = jcgt.leaderboard;
        
        RequestSeason(t, currentSelectedLeaderboard);
    }

    void Update()
    {
        NPC.Update();
    }

    /// <summary>
    /// Lets RPC callbacks find the live dialog; null while it is disabled or destroyed.
    /// </summary>
    static _modal_secretweapon_start _instance;

    void OnEnable()
    {
        _instance = this;
    }

    void OnDisable()
    {
        _instance = null;
    }

    /// <summary>
    /// A null request means the error handler fired; it is passed on as null data so the "not
    /// ready" text is shown.
    /// </summary>
    void OnRecvRankingData(TAB requestedTab, object req, RPCClient client)
    {
        if (req != null)
        {
            GetLeaderboard r = (GetLeaderboard)req;
            RecvRequestedData(requestedTab, r.response);
        }
        else
        {
            RecvRequestedData(requestedTab, null);
        }
    }

    /// <summary>
    /// Serves the ranking from cache when no fresh request is needed; otherwise it sends a
    /// leaderboard request for tab t.
    /// </summary>
    void RequestRankingData(TAB t)
    {
        TabItem ti = GetTabItemByTabValue(t);
        if (ti == null)
            return;

        JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeById(ti.combatGroupTypeId);
        
        // isNeededToRequestData looks at curTab, not t; SelectTab sets curTab = t before calling
        // this, so both name the same tab.
        if (!isNeededToRequestData())
        {
            if (Mode.abs_me.totalwar_rankings.ContainsKey(jcgt.id))
                RecvRequestedData(curTab, Mode.abs_me.totalwar_rankings[jcgt.id]);
            return;
        }

        if (string.IsNullOrEmpty(ti.leaderboard_id))
            return;

        GetLeaderboard get = new GetLeaderboard(ti.leaderboard_id);
        // Both callbacks capture t, so a late reply is stored under the tab that asked for it even
        // after the player switches tabs. RecvRequestedData then draws it only if that tab is
        // still current.
        Util.RPC_Send(get, new RPCHandlers(delegate(object req, RPCClient client)//ok
        {
            try
            {
                if (_instance != null)
                    _instance.OnRecvRankingData(t, req, client);
            }
            catch (System.Exception e)
            {
                if (DebugHelper.enableLog)
                    Debug.LogWarning(e);
            }
        },
        delegate(object req, RPCClient client)//error
        {
            if (_instance != null)
                _instance.OnRecvRankingData(t, null, client);
        }));
        // Set after sending, so a tab is requested at most once per dialog lifetime, whether the
        // reply succeeds or fails.
        hasRequestedRanking[(int)ti.tabValue] = true;
    }

    /// <summary>
    /// Returns true when the current tab has no cached ranking, has a null cached entry, or its
    /// cached board has passed its cooldown.
    /// </summary>
    bool isNeededToRequestData()
    {
        GetLeaderboard.Response storedData = null;
        TabItem ti = GetTabItemByTabValue(curTab);
        if (ti == null)
            return true;

        // Once requested in this dialog, a tab is never re-requested, even if its cached data has
        // expired since.
        if (hasRequestedRanking[(int)ti.tabValue])
            return false;

        JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeById(ti.combatGroupTypeId);
        if (!Mode.abs_me.totalwar_rankings.TryGetValue(jcgt.id, out storedData))
            return true;

        if (storedData == null)
            return true;

        // A board is fresh until create_time plus cooltime seconds. For example, cooltime 300
        // means a refetch after 300 s; a negative cooltime adds nothing, so the board expires at
        // create_time itself.
        System.DateTime crtTime = System.DateTime.Now;
        System.DateTime updateTime = storedData.board.create_time;
        if (storedData.board.cooltime >= 0)
            updateTime = updateTime.AddSeconds(storedData.board.cooltime);

        if (crtTime > updateTime)
            return true;

        return false;
    }

    /// <summary>
    /// Caches the reply under the group id, even when it is null, then draws it if the tab is still
    /// selected. A cached null later makes isNeededToRequestData ask again.
    /// </summary>
    void RecvRequestedData(TAB tab, GetLeaderboard.Response recvData)
    {
        TabItem ti = GetTabItemByTabValue(tab);
        if (ti == null)
        {
            Debug.LogWarning("cannot find the tab value " + tab);
            return;
        }
        
        JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeById(ti.combatGroupTypeId);
        if (jcgt != null)
            Mode.abs_me.totalwar_rankings[jcgt.id] = recvData;
        else
            Debug.LogWarning("combatgroupType is null " + ti.combatGroupTypeId);

        // Null, failed or empty replies leave the ready object visible with "RankingNotReady".
        if (recvData == null || recvData.top == null || recvData.top.Length == 0 || jcgt == null)
        {
            UILocalize l = RankingReadyObject.GetComponent<UILocalize>();
            if (l != null)
            {
                l.key = "RankingNotReady";
                l.Localize();
            }
            return;
        }
    
        // A reply for a tab the player has left is cached but not drawn.
        if (curTab == tab)
        {
            UIHelper.SetActive(RankingReadyObject, false);
            StartCoroutine(CO_CreateRanking(recvData, tab));
        }
    }

    /// <summary>
    /// enabled is only ever true here, so this returns false only when the tab is missing. The
    /// button then simply follows mSeasonOpened.
    /// </summary>
    bool CheckTotalWarCost(TAB t)
    {
        bool enabled = true;

        TabItem ti = GetTabItemByTabValue(t);
        if (ti == null)
            return false;

        JsonCombatGroupType jcgt = UT.CombatHelper.GetCombatGroupTypeById(ti.combatGroupTypeId);

        if (DebugConfig.isBattleEditor)
            enabled = true;
        start_button.isEnabled = !mSeasonOpened ? false : enabled;
        return enabled;
    }

    /// <summary>
    /// Starts the selected group's combat. If the recommended level is above the player's level, it
    /// asks first; declining does nothing.
    /// </summary>
    void OnStartSecretWeapon()
    {
        TabItem ti = GetTabItemByTabValue(curTab);
        if (ti == null)
            return;

        if (!CheckTotalWarCost(ti.tabValue))
        {
            return;
        }

        JsonCombatGroupType combatGroupType = UT.CombatHelper.GetCombatGroupTypeById(ti.combatGroupTypeId);
        if (combatGroupType == null)
            return;

        if (combatGroupType.recommended_level > Mode.abs_me.force.level)
        {
            Helper.View.Modal.ShowSimpleAsk(
                "text_ask_starting_higher_level_secretweapon",
                string.Empty,
                string.Empty,
                delegate()
                {
                    StartSecretWeapon(combatGroupType);
                },
                delegate()
                {
                    // do nothing
                }
            );
        }
        else
            StartSecretWeapon(combatGroupType);
    }

    /// <summary>
    /// Needs a cached season for the group's leaderboard; without one it shows an error and stays
    /// open.
    /// </summary>
    void StartSecretWeapon(JsonCombatGroupType combatGroupType)
    {
        JsonSWSeason seasonData = null;
        if (!Mode.abs_me.secretWeaponSeasons.TryGetValue(combatGroupType.leaderboard, out seasonData))
        {
            Util.ShowMessageBox(LangConf.GetText("secretweapon_error_cannot_find_season"));
            return;
        }

        // The dialog closes before the combat type lookup, so a null combat type leaves the dialog
        // closed with nothing started.
        CloseDialog();

        JsonCombatType combatType = DefenseHelper.getTotalWarCombatType(combatGroupType.id, 1);
        if (combatType != null)
        {
            combatType.obstacles = null;
            // Drops the cached season and ranking for this group, so the next dialog fetches fresh
            // ones after the fight.
            Mode.abs_me.secretWeaponSeasons.remove(combatGroupType.leaderboard);
            Mode.abs_me.totalwar_rankings.remove(combatGroupType.id);
            ContentsConfig.secretWeaponMode = true;
            UT.CombatIssue issue = new UT.CombatIssue();
            issue.Reset(combatType);
            issue.secretWeaponSeason = seasonData;
            Warcloud.Instance.CurrentCombat = new WCombatStatus(new JsonCombatStatus(), combatType);
            Warcloud.Instance.CurrentCombat.jvalue_.Stat.nondeployCount = 0;
            Warcloud.Instance.CurrentCombat.jvalue_.version = CombatSimulator.CURRENT_VERSION;

            // Started through Util rather than on this component, which has just been scheduled
            // for destruction.
            Util.StartCoroutine(_StartCombatHandler.CO_PrepareStartCombat(issue, null));
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame; OnDisable then clears _instance, so pending
    /// RPC replies are ignored.
    /// </summary>
    void CloseDialog()
    {
        GameObject.Destroy(gameObject);
    }

    void OnBuyTicket()
    {
    }

    /// <summary>
    /// Leaderboard of the selected tab; OnRecvSeasonData compares incoming season categories
    /// against it.
    /// </summary>
    string currentSelectedLeaderboard = string.Empty;

    void LateUpdate()
    {
        if (applyStretch)
        {
            StartCoroutine(ApplyStretch());
            applyStretch = false;
        }
    }

    /// <summary>
    /// Waits one frame after the first LateUpdate, then stretches the grid and scroll text to the
    /// anchors. It captures the drag panel's original clip range and position, scales the info text
    /// by the view's x scale and starts the first scrolling caption.
    /// </summary>
    IEnumerator ApplyStretch()
    {
        yield return null;
        UIHelper.StretchGrid(dragPanelObject, Grid.grid_.gameObject, stretchedView, anchor_lefttop, anchor_rightbottom);
        scrollText.ApplyStretch(stretchedView);

        // Captured only while still zero, so later calls keep the first values that
        // RemoveRankingData restores.
        if (orgClipRange == Vector4.zero)
        {
            UIPanel panel = dragPanelObject.GetComponent<UIPanel>();
            orgClipRange = panel.clipRange;
        }

        if (orgDragPanelPos == Vector3.zero)
        {
            orgDragPanelPos = dragPanelObject.transform.localPosition;
        }
                      
        if (scrollingInfoText != null)
        {
            Vector3 scbarscl = stretchedView.transform.localScale;
            Vector3 scl = scrollingInfoText.gameObject.transform.localScale;
            scl *= scbarscl.x;
            scrollingInfoText.gameObject.transform.localScale = scl;
        }

        OnScrollingTextFinished();
    }

    /// <summary>
    /// Yields the top entries, then an empty gap row if the "around" entries do not follow straight
    /// after them, then the around entries, then one trailing empty row.
    /// </summary>
    IEnumerable GetRankingItems(GetLeaderboard.Response ranking)
    {
        int topCount = 0;
        int maxTopRanking = 0;
        int maxTopRankingCount = 1;
        if (ranking.top != null)
            foreach (var top in ranking.top)
            {
                topCount++;

                // maxTopRanking tracks the highest rank seen; maxTopRankingCount counts entries at
                // that rank. Ranks 1, 2, 3, 3 give max 3 and count 2, so the next expected rank is
                // 5.
                int prevMaxTopRanking = maxTopRanking;
                maxTopRanking = Mathf.Max(maxTopRanking, top.ranking);
                if (maxTopRanking == prevMaxTopRanking)
                    maxTopRankingCount++;
                else
                    maxTopRankingCount = 1;

                yield return new ranking_dialog.RankingItem(top);
            }

        if (ranking.around != null && ranking.around.Length > 0)
        {
            // With the ranks above, around starting at 5 gets no gap row, while starting at 6 or
            // later gets one; it is skipped when there were no ranked top entries.
            if (maxTopRanking > 0 && ranking.around[0].ranking > maxTopRanking + maxTopRankingCount)
                yield return new ranking_dialog.RankingItem();

            foreach (var top in ranking.around)
                yield return new ranking_dialog.RankingItem(top);
        }

        // 이후 차이
        yield return new ranking_dialog.RankingItem();
    }

    /// <summary>
    /// Rebuilds the list: final-shot column first, then one row per item from GetRankingItems, then
    /// a grid reposition. All rows are built before the single yield.
    /// </summary>
    IEnumerator CO_CreateRanking(GetLeaderboard.Response data, TAB tab)
    {
        RemoveRankingData();

        // The old click component is removed so a final-shot button never keeps a previous user's
        // id. It is added again below only when the new final shot has an id.
        if (Column_FinalShot.Panel_Button != null)
            DestroyImmediate(Column_FinalShot.Panel_Button.GetComponent<_SecretWeaponWarRankingClick>());

        if (data.final_shot != null && !string.IsNullOrEmpty(data.final_shot.nickname))
        {
            NGUITools.SetActive(Column_FinalShot.gameObject, true);
            Column_FinalShot.SetUser(data.final_shot);

            if (!string.IsNullOrEmpty(data.final_shot.id) && Column_FinalShot.Panel_Button != null)
            {
                _SecretWeaponWarRankingClick comp = Column_FinalShot.Panel_Button.GetComponent<_SecretWeaponWarRankingClick>();
                if (comp == null)
                    comp = UI.ClickHandler<_modal_secretweapon_start>.AttachScript<_SecretWeaponWarRankingClick>(Column_FinalShot.Panel_Button, this);
                comp.nickname = data.final_shot.nickname;
                comp.userid = data.final_shot.id;
            }
        }
        else
        {
            NGUITools.SetActive(Column_FinalShot.gameObject, false);
        }

        int lastRanking = 0;
        TabItem ti = GetTabItemByTabValue(tab);
        string nickname_1st = null;
        foreach (ranking_dialog.RankingItem jr in GetRankingItems(data))
        {
            // Empty rows take the previous rank + 1; after top rank 10 a gap row gets 11, while
            // the next around entry keeps its real rank.
            int ranking = jr.isEmpty == false ? jr.ranking : lastRanking + 1;
            lastRanking = ranking;
            GameObject go = (GameObject)Instantiate(ColumnPrefab);
            // Zero-padded to ten digits, so rank 42 becomes "Column_0000000042", and string order
            // of row names matches rank order.
            go.name = string.Format("Column_{0:d10}", ranking);
            go.transform.parent = Grid.gridObject.transform;
            go.transform.localPosition = ColumnPrefab.transform.localPosition;
            go.transform.localScale = ColumnPrefab.transform.localScale;

            _ranking_column column = go.GetComponent<_ranking_column>();
            if (jr.pvpRanking != null)
            {
                column.SetUser(jr.pvpRanking);

                if (nickname_1st == null && ranking == 1)
                    nickname_1st = jr.pvpRanking.nickname;
            }
            else
            {
                column.SetEmptyColumn();
            }

            // Click-to-scout is attached only to rows for other players, never to the player's own
            // row or empty rows.
            if (ContentsConfig.enableScoutOtherBasecamp)
            {
                if (jr != null && jr.pvpRanking != null && Mode.abs_me.force.id != jr.pvpRanking.id)
                {
                    _SecretWeaponWarRankingClick comp = UI.ClickHandler<_modal_secretweapon_start>.AttachScript<_SecretWeaponWarRankingClick>(column.Panel_Button, this);
                    comp.nickname = jr.pvpRanking.nickname;
                    comp.userid = jr.pvpRanking.id;
                }
            }
        }

        Grid.grid_.Reposition();

        yield return null;
    }

    /// <summary>
    /// Child objects are collected, detached and then destroyed. Destroy is deferred to the end of
    /// the frame, so without detaching, the Reposition below would still lay out the old rows.
    /// </summary>
    void RemoveRankingData()
    {
        List<GameObject> gos = new List<GameObject>();
        for (int i = 0; i < Grid.gridObject.transform.childCount; i++)
        {
            gos.Add(Grid.gridObject.transform.GetChild(i).gameObject);
        }
        Grid.gridObject.transform.DetachChildren();
        foreach (GameObject go in gos)
        {
            Destroy(go);
        }

        Grid.grid_.Reposition();
        // Restores the scroll panel to where ApplyStretch first captured it, so a new list starts
        // at the top.
        if (orgClipRange != Vector4.zero)
        {
            UIPanel panel = dragPanelObject.GetComponent<UIPanel>();
            panel.clipRange = orgClipRange;
        }

        if (orgDragPanelPos != Vector3.zero)
        {
            dragPanelObject.transform.localPosition = orgDragPanelPos;
        }
        additional_ranker_notice = null;
        additional_ranker_notice_2 = null;
    }

    bool botheringChat;

    /// <summary>
    /// Chooses the next scrolling caption. Range(0, 4) gives 0 to 3, so a ranker notice is tried
    /// half the time when allowed; Range(0, 99) gives 0 to 98, so 29 of 99 picks use the second
    /// notice.
    /// </summary>
    void OnScrollingTextFinished()
    {
        string caption = null;
        if (UnityEngine.Random.Range(0, 4) <= 1 && scrolling_info_last_index > 0)
        {
            caption = UnityEngine.Random.Range(0, 99) >= 70 ? additional_ranker_notice_2 : additional_ranker_notice;
            scrolling_info_last_index = -1;
        }

        // Falls back to a random tip when no notice was chosen or the chosen notice is null.
        if (caption == null)
            caption = LangConf.GetText(TextTable.secretWeaponCombatTips.getText());

        // Lets an NPC click show its bother line again once a normal caption starts.
        botheringChat = false;
        scrollText.BeginScroll(caption, stretchedView.transform.localScale.x);
    }

    /// <summary>
    /// Sets one of the first four emotion values for half a second. The bother line is shown only
    /// once until OnScrollingTextFinished clears botheringChat.
    /// </summary>
    void OnClickNPC()
    {
        NPC.SetEmotion((NPCAdjutant.Emotion)Random.Range(0, 4), .5f);

        if (botheringChat)
            return;

        scrollText.BeginScroll(LangConf.GetText(TextTable.botherNPCChat.getText()), stretchedView.transform.localScale.x);
        botheringChat = true;
    }

#region seasonRaid

    /// <summary>
    /// Loading view: hides both season panels and the HP bar, shows a loading label and disables
    /// the start button.
    /// </summary>
    void ShowSeasonLoading()
    {
        UIHelper.SetActive(Panel_Playing, false);
        UIHelper.SetActive(Panel_SeasonEnd, false);
        UIHelper.SetActive(hpSlider.gameObject, false);
        UIHelper.SetActive(hpPercent.gameObject, false);
        UIHelper.SetActive(currentStatusLabel.gameObject, true);
        currentStatusLabel.text = LangConf.GetText("text_secret_weapon_season_loading");
        start_button.isEnabled = false;
    }

    /// <summary>
    /// A season that is still active but closed shows the season-end panel; a null or inactive
    /// season shows the "closed" label.
    /// </summary>
    void ShowSeasonClosed(JsonSWSeason season)
    {
        UIHelper.SetActive(Panel_Playing, false);

        if (season != null && season.season.active)
        {
            UIHelper.SetActive(Panel_SeasonEnd, true);
            UIHelper.SetActive(currentStatusLabel.gameObject, false);
        }
        else
        {
            UIHelper.SetActive(Panel_SeasonEnd, false);
            UIHelper.SetActive(currentStatusLabel.gameObject, true);
            currentStatusLabel.text = LangConf.GetText("text_secret_weapon_closed");
            
        }

        UIHelper.SetActive(hpSlider.gameObject, false);
        UIHelper.SetActive(hpPercent.gameObject, false);
        start_button.isEnabled = false;

        mSeasonOpened = false;
    }

    /// <summary>
    /// Playing view; the start button also needs hasEnergy from SelectTab.
    /// </summary>
    void OnSeasonLoaded()
    {
        mSeasonOpened = true;

        UIHelper.SetActive(Panel_Playing, true);
        UIHelper.SetActive(Panel_SeasonEnd, false);
        UIHelper.SetActive(hpSlider.gameObject, true);
        UIHelper.SetActive(currentStatusLabel.gameObject, false);
        UIHelper.SetActive(hpPercent.gameObject, true);
        start_button.isEnabled = mSeasonOpened && hasEnergy;

        // When the server hides HP, the description replaces the total and remaining HP labels.
        if (Util_ServerValue.SecretWeapon.IsHPHidden())
        {
            UIHelper.SetActive(totalHP.gameObject, false);
            UIHelper.SetActive(leftHP.gameObject, false);
            UIHelper.SetActive(combatDesc.gameObject, true);
        }
        else
        {
            UIHelper.SetActive(totalHP.gameObject, true);
            UIHelper.SetActive(leftHP.gameObject, true);
            UIHelper.SetActive(combatDesc.gameObject, false);
        }
    }

    /// <summary>
    /// Shows loading, then uses a cached season that has not expired. Otherwise it sends one
    /// request per tab; a tab that was already requested stays on the loading view.
    /// </summary>
    void RequestSeason(TAB tab, string category)
    {
        ShowSeasonLoading();

        JsonSWSeason seasonData = null;
        if (Mode.abs_me.secretWeaponSeasons.TryGetValue(category, out seasonData))
        {
            if (!seasonData.IsExpired())
            {
                OnRecvSeasonData(category, seasonData);
                return;
            }
        }

        if (hasRequestedSeason[(int)tab])
            return;


        GetSecretWeaponSeason req = new GetSecretWeaponSeason(category);
        Util.RPC_Send(req, new RPCHandlers(delegate(object _req, RPCClient client)//ok
            {
                GetSecretWeaponSeason reqt = _req as GetSecretWeaponSeason;
                try
                {
                    // The cache is updated only while the dialog is alive, inside the _instance
                    // check.
                    if (_instance != null)
                    {
                        Mode.abs_me.secretWeaponSeasons.update(reqt.category, reqt.response.sw_season);
                        _instance.OnRecvSeasonData(reqt.category, reqt.response.sw_season);
                    }
                }
                catch (System.Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }
            },
            delegate(object _req, RPCClient client)//error
            {
                // A failed request is passed on as a null season, which shows the "closed" view.
                GetSecretWeaponSeason reqt = _req as GetSecretWeaponSeason;
                if (_instance != null)
                    _instance.OnRecvSeasonData(reqt.category, null);
            }));
        hasRequestedSeason[(int)tab] = true;
    }

    /// <summary>
    /// Drops replies for a leaderboard other than the selected one. A null or closed season shows
    /// the closed view; otherwise it shows the playing view and HP.
    /// </summary>
    public void OnRecvSeasonData(string category, JsonSWSeason season)
    {
        if (category != currentSelectedLeaderboard)
            return;

        if (season == null || season.is_season_closed)
        {
            ShowSeasonClosed(season);
            return;
        }

        OnSeasonLoaded();
        UpdateSeasonInfo(season);
    }

    /// <summary>
    /// hp 1000 and damage 250 give 750 left, slider 0.75 and "75%". If hide_hp is 800, 750 is at or
    /// below it, so the percent shows the unknown text instead.
    /// </summary>
    void UpdateSeasonInfo(JsonSWSeason season)
    {
        int hp = season.hp;
        int hp_left = season.hp - season.damage;
        int hide_hp = season.hide_hp;
        bool hpHidden = hp_left <= hide_hp;

        float sliderv = hp_left / (float)hp;
        string hpTotal = Util.GetBigHPString(hp, 0);
        string hpLeft = Util.GetBigHPString(hp_left, hide_hp);

        hpSlider.sliderValue = sliderv;
        totalHP.text = string.Format(LangConf.GetText("text_secret_weapon_hp_total"), hpTotal);
        leftHP.text = string.Format(LangConf.GetText("text_secret_weapon_hp_left"), hpLeft);
        if (hpHidden)
            hpPercent.text = LangConf.GetText("boss_hp_unknown");
        else
            hpPercent.text = string.Format("{0}%", (int)(sliderv * 100f));
    }

#endregion

}
