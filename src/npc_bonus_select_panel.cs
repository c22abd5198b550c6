/*
 * Runs a slot-reel style dialog where the player draws a medal for an aide and then awards one.
 * The aide's offered medals come either from the aide's cached next_medals or from a GetAideMedals
 * request. Start and each later OnEnable move the panel through Begin and then ShuffleOnBegin.
 * CO_Shuffle spins the buttons while the server reply is pending, slows them, and writes server
 * medals onto buttons as they wrap so that the reel stops on them before entering Select. reqState
 * blocks OK, refresh, tab changes and new requests while an RPC is outstanding. npc_ must be set
 * through Refresh before the panel starts, because ShuffleOnBegin reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class npc_bonus_select_panel : UI.GameObjectTooltipBase
{
    /// <summary>
    /// Phases of the dialog; SetState applies each phase's UI changes once, on entry.
    /// </summary>
    enum State
    {
        Begin,
        ShuffleOnBegin,
        HideCover,
        Select,
        Shuffle,
        ShowCover,
        SelectOK,
    }

    /// <summary>
    /// Which RPC is in flight; only None lets OnOK, OnRefresh, tab changes and new requests
    /// proceed.
    /// </summary>
    enum RequestState
    {
        None,
        Refresh,
        Award,
    }

    /// <summary>
    /// Max is only the starting value of curTab, so the first SelectTab(Rolling) call is not
    /// skipped by its same-tab check.
    /// </summary>
    enum Tab
    {
        Rolling,

        Max,
    }

    public string aide_type;

    /// <summary>
    /// Closing is allowed only when the reel is at rest (Select, or after an award) and no request
    /// is pending.
    /// </summary>
    public bool enableClose { get { return reqState == RequestState.None && (state == State.Select || state == State.SelectOK); } }
    public bool enableChangeTab { get { return reqState == RequestState.None && state == State.Select; } }

    public UILabel Label_Title;
    public UILabel Label_Gold;
    public UILabel Label_Refresh;
    public UILocalize Local_OK;

    public GameObject Button_OK;
    public GameObject Button_Refresh;
    public UISprite BG_ButtonRefresh;

    public GameObject Panel_RefreshInfo;

    public GameObject Prefab_MedalButton;

    public UISprite Sprite_RollingOutline;

    public GameObject Panel_Buttons;
    public GameObject pivotLeftTop;
    public GameObject pivotRightBottom;
    public GameObject pivotButtonPanelCenter;
    public GameObject stretchedView;

    public UIGrid grid;

    /// <summary>
    /// Captured once in Init, so every stretch scales the original range instead of an already
    /// scaled one.
    /// </summary>
    Vector4 orgClipRange;

    Tab curTab = Tab.Max;

    public int MaxMedalButton = 9;

    /// <summary>
    /// Reel buttons; ResetPosition stacks them buttonHeight apart, and the reel loop is
    /// selectButtons.Length * buttonHeight tall.
    /// </summary>
    public _unit_bonus_select_button[] selectButtons;

    bool applyStretch = true;

    public float coverSlidingTime = 1.5f;
    /// <summary>
    /// Velocities are in local units per second; rollingSlowDownAcc is the velocity lost per
    /// second.
    /// </summary>
    public float rollingMaxVelocity = 500;
    public float rollingMinVelocity = 100;
    public float rollingSlowDownAcc = 200;
    public float buttonHeight = 60;

    /// <summary>
    /// Both spin times shrink after each server reply; e.g. full speed 2.0 becomes 1.67, then 1.34,
    /// then 1.01, then stays at the 1.0 floor.
    /// </summary>
    public float rollingFullSpeedTime = 2.0f;
    public float rollingSlowDownTime = 1.2f;

    public bool serverDataReceived = false;

    [HideInInspector]
    public GameObject eventReceiver;

    public int serverDataTotalCount = 3;
    /// <summary>
    /// The medals the reel must land on, filled by SetServerData and read in order by CO_Shuffle's
    /// landing phase.
    /// </summary>
    string[] serverMedalData = new string[3];

    /// <summary>
    /// Amounts taken off the spin times per reply, down to the Min values below; slowdown 1.2 -
    /// 0.25 = 0.95 clamps up to 1.0.
    /// </summary>
    float rollingFullSpeedTimeSub = 0.33f;
    float rollingSlowDownTimeSub = 0.25f;

    float rollingFullSpeedTimeMin = 1.0f;
    float rollingSlowDownTimeMin = 1.0f;

    JsonAide npc_;

    State state = State.Begin;
    RequestState reqState = RequestState.None;

    /// <summary>
    /// Ids of aides with a refresh RPC in flight; either callback removes the id.
    /// </summary>
    List<string> requestIDs = new List<string>();

    /// <summary>
    /// Tells OnEnable and OnDisable whether Init has already run.
    /// </summary>
    bool mInit = false;
    /// <summary>
    /// Handle of the running reel sound; it is stopped and cleared wherever the spin ends or the
    /// panel is disabled.
    /// </summary>
    AudioSource mShuffleSound;

    void Start()
    {
        Init();
        // Begin resets the reel first, then ShuffleOnBegin starts the spin and the data lookup.
        SetState(State.Begin);
        SetState(State.ShuffleOnBegin);
    }

    void Init()
    {
        if (!mInit)
        {
            mInit = true;
            // curTab is still Max here, so the Rolling tab setup runs.
            SelectTab(Tab.Rolling);
            Select(null);

            for (int i = 0; i < selectButtons.Length; ++i )
                selectButtons[i].Owner = gameObject;

            UIPanel listUIPanel = Panel_Buttons.GetComponent<UIPanel>();

            // Read before ApplyButtonGridStretch first runs, which is a frame later.
            orgClipRange = listUIPanel.clipRange;

            return;
        }
    }

    void LateUpdate()
    {
        if (applyStretch)
        {
            // applyStretch is set again by OnEnable, so the stretch runs once per activation.
            StartCoroutine(ApplyButtonGridStretch());
            applyStretch = false;
        }
    }

    /// <summary>
    /// Reads the sizes one frame later and uses the smaller axis scale so the grid keeps its
    /// aspect; e.g. scale (1.2, 0.9) gives 0.9, and pivots 400 apart horizontally give a clip width
    /// of 360.
    /// </summary>
    IEnumerator ApplyButtonGridStretch()
    {
        yield return null;

        var listUIPanel = Panel_Buttons.GetComponent<UIPanel>();

        float newScale = Mathf.Min(stretchedView.transform.localScale.x, stretchedView.transform.localScale.y);
        float width = Mathf.Abs(pivotLeftTop.transform.localPosition.x - pivotRightBottom.transform.localPosition.x) * newScale;
        float height = Mathf.Abs(pivotLeftTop.transform.localPosition.y - pivotRightBottom.transform.localPosition.y) * newScale;

        listUIPanel.clipRange = new Vector4(orgClipRange.x * newScale, orgClipRange.y * newScale, width, height);

        grid.gameObject.transform.localScale = new Vector3(newScale, newScale, 1);

        Panel_Buttons.transform.position = pivotButtonPanelCenter.transform.position;
    }

    void OnDisable()
    {
        try
        {
            // Returns the reel to its covered, reset layout so that the next activation starts
            // clean.
            if (mInit && state != State.Begin)
                SetState(State.Begin);

            if (mShuffleSound != null)
            {
                mShuffleSound.Stop();
                mShuffleSound.enabled = false;
                mShuffleSound = null;
            }
        }
        catch(Exception e)
        {
            if (DebugHelper.enableLog) Debug.LogWarning(e);
        }
    }

    void OnEnable()
    {
        applyStretch = true;
        // On the first activation Start runs the sequence; later activations restart it a frame
        // later through CO_SetBegin.
        if (mInit)
            StartCoroutine(CO_SetBegin());
    }

    IEnumerator CO_SetBegin()
    {
        yield return null;

        SetState(State.Begin);
        SetState(State.ShuffleOnBegin);
    }

    void SetState(State _state)
    {
        // State is assigned before the switch, so Select and other helpers called below already
        // see the new state.
        state = _state;

        switch (state)
        {
            case State.Begin:
                {
                    // Stacks the buttons at 0, -buttonHeight, -2*buttonHeight and so on.
                    ResetPosition();

                    Select(null);
                    SetButtonCollider(false);

                    UIHelper.SetActive(Panel_RefreshInfo, false);
                    UIHelper.SetActive(Button_OK, false);

                    // Refresh needs both server data and enough coin.
                    if (serverDataReceived)
                        CheckEnableRefreshButton();
                    else UIHelper.EnableButton(Button_Refresh, false);

                    UIHelper.EnableButton(Button_OK, serverDataReceived);

                    Label_Refresh.text = LangConf.GetText("text_unit_bonus_button_open");
                }
                break;
            case State.HideCover:
                {
                    // CO_HideCover moves on to Select one frame later, through OnHideCoverDone.
                    SFXTable.Play(SFX.NOTIFICATION);

                    try
                    {
                        StartCoroutine(CO_HideCover());
                    }
                    catch(Exception e)
                    {
                        if (DebugHelper.enableLog) Debug.LogWarning(e);
                    }
                }
                break;
            case State.Select:
                {
                    SetButtonCollider(true);

                    UIHelper.SetActive(Panel_RefreshInfo, true);
                    CheckEnableRefreshButton();
                    // Shows the refresh cost next to the refresh button.
                    RefreshCoinValue(GetRefreshCoin().ToString());

                    UIHelper.SetActive(Button_OK, true);
                    UIHelper.EnableButton(Button_OK, true);

                    Label_Refresh.text = LangConf.GetText("text_unit_bonus_button_refresh");

                    // Preselects the top visible row; this works only because state is already
                    // Select.
                    Select(GetTopButton());
                }
                break;
            case State.ShuffleOnBegin:
                {
                    UIHelper.EnableButton(Button_Refresh, false);
                    UIHelper.EnableButton(Button_OK, false);

                    Select(null);
                    StartCoroutine(CO_Shuffle());

                    // Uses the cached medals when the aide already holds at least
                    // serverDataTotalCount of them.
                    serverDataReceived = (npc_.next_medals != null && npc_.next_medals.Length >= serverDataTotalCount);

                    if (serverDataReceived)
                    {
                        // State is ShuffleOnBegin here, so SetServerData only fills the buttons
                        // and does not jump to HideCover.
                        serverMedalData = npc_.next_medals;
                        SetServerData(serverMedalData);
                    }
                    else
                        StartCoroutine(RequestServerData());
                }
                break;
            case State.Shuffle:
                {
                    UIHelper.EnableButton(Button_Refresh, false);
                    UIHelper.EnableButton(Button_OK, false);

                    Select(null);

                    // Started before CO_Shuffle: RequestServerData has no yield before sending, so
                    // reqState is already Refresh and serverDataReceived is false when the spin
                    // loop first tests them, which holds full speed until the reply.
                    StartCoroutine(RequestServerData());
                    StartCoroutine(CO_Shuffle());
                }
                break;
            case State.ShowCover:
                {
                    SetButtonCollider(false);

                    SFXTable.Play(SFX.BUILDING_PRODUCE);
                }
                break;
            case State.SelectOK:
                {
                    // After an award the reel is locked and both buttons are disabled.
                    SetButtonCollider(false);
                    UIHelper.EnableButton(Button_Refresh, false);
                    UIHelper.EnableButton(Button_OK, false);
                }
                break;
        }
    }

    void CheckEnableRefreshButton()
    {
        // E.g. a cost of 50 with 40 coin disables the Refresh button.
        var costCoin = GetRefreshCoin();
        var myCoin = Mode.abs_me.force.coin;

        bool canRunningFortune = myCoin >= costCoin;

        UIHelper.EnableButton(Button_Refresh, canRunningFortune);
    }

    int GetRefreshCoin()
    {
        return Util_ServerValue.GetCoinNPCBonusRefresh(npc_);
    }

    void RefreshCoinValue(string coin)
    {
        Label_Gold.text = coin;
    }

    void Update()
    {
    }

    void OnOK()
    {
        // Ignored while any request is pending.
        if (reqState != RequestState.None)
            return;

        switch (curTab)
        {
            case Tab.Rolling:
                {
                    var selectedButton = GetSelectButton();

                    // Nothing happens without both a receiver and a selected button.
                    if (eventReceiver != null && selectedButton != null)
                    {
                        // The coroutine runs to completion synchronously, destroying the dialog;
                        // Destroy is deferred to the end of the frame, so SetState below still
                        // runs on the live panel.
                        StartCoroutine(RequestAwardMedal(selectedButton));
                        SetState(State.SelectOK);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Entry point that hands the panel its aide; with fewer than 3 cached medals it fetches new
    /// ones, otherwise it fills the buttons from the cache.
    /// </summary>
    public void Refresh(JsonAide _npc)
    {
        npc_ = _npc;

        if (npc_.next_medals == null || npc_.next_medals.Length < 3)
            StartCoroutine(RequestServerData());
        else SetServerData(npc_.next_medals);
    }

    void OnRefresh()
    {
        if (reqState != RequestState.None)
            return;

        // From the covered state a press reveals the reel; from Select it buys a reshuffle; in
        // other states it does nothing.
        if (state == State.Begin)
        {
            SetState(State.HideCover);
        }
        else if(state == State.Select)
        {
            SetState(State.Shuffle);
        }
    }

    void OnHideCoverDone()
    {
        // Guarded so that a late callback cannot pull the panel out of a state it has already
        // left.
        if (state == State.HideCover)
        {
            SetState(State.Select);
        }
    }

    IEnumerator CO_HideCover()
    {
        yield return null;
        OnHideCoverDone();
    }

    /// <summary>
    /// E.g. five buttons with buttonHeight 60 land at 0, -60, -120, -180 and -240.
    /// </summary>
    void ResetPosition()
    {
        try
        {
            float y = 0;

            for (int i = 0; i < selectButtons.Length; ++i)
            {
                _unit_bonus_select_button button = selectButtons[i];

                Vector3 localPos = button.transform.localPosition;

                localPos.y = y;

                button.transform.localPosition = localPos;

                UIButtonOffsetEx bo = button.GetComponent<UIButtonOffsetEx>();
                bo.Init();

                y -= buttonHeight;
            }
        }
        catch (Exception e)
        {
            if (DebugHelper.enableLog) Debug.LogWarning(e);
        }
    }

    /// <summary>
    /// Moves every button down by velocity * deltaTime; a button that reaches -(n-1)*h jumps up by
    /// n*h and gets a random face. E.g. n = 5, h = 60: a button at -245 moves to 55, which keeps
    /// the spacing.
    /// </summary>
    void Rolling(float _rollingVelocity)
    {
        float pos_dy = _rollingVelocity * Time.deltaTime;
        int showCount = selectButtons.Length - 1;

        for (int i = 0; i < selectButtons.Length; ++i)
        {
            Vector3 pos = selectButtons[i].transform.localPosition;

            pos.y = pos.y - pos_dy;

            if (pos.y <= -buttonHeight * showCount)
            {
                pos.y = pos.y + buttonHeight * selectButtons.Length;

                SetDummyButtonInfo(selectButtons[i]);
            }

            selectButtons[i].transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Turns the hover offset and the collider on or off together, so buttons can only be clicked
    /// at rest.
    /// </summary>
    void SetButtonCollider(bool enable)
    {
        for (int i = 0; i < selectButtons.Length; ++i)
        {
            UIButtonOffsetEx bo = selectButtons[i].GetComponent<UIButtonOffsetEx>();
            bo.enabled = enable;
            if(enable)
                bo.Init();

            selectButtons[i].GetComponent<BoxCollider>().enabled = enable;
        }
    }

    /// <summary>
    /// Has three phases: full speed while waiting, timed slowdown, then a landing phase that writes
    /// server medals onto wrapping buttons and stops on them.
    /// </summary>
    IEnumerator CO_Shuffle()
    {
        SetButtonCollider(false);

        mShuffleSound = SFXTable.Play(SFX.SLOT_RUN);

        float delayTime = rollingFullSpeedTime;
        float rollingVelocity = rollingMaxVelocity;

        // Full speed lasts at least rollingFullSpeedTime and continues for as long as the server
        // reply is pending; if the reply never arrives, this loop does not end.
        while ((!serverDataReceived && reqState == RequestState.Refresh) || delayTime > 0)
        {
            Rolling(rollingVelocity);

            delayTime -= Time.deltaTime;
            yield return null;
        }

        // Reached when the request ended without data (failure callback); the spin stops and the
        // panel returns to Select with OK disabled, so the player can try Refresh again.
        if (!serverDataReceived)
        {
            if (mShuffleSound != null)
            {
                mShuffleSound.Stop();
                mShuffleSound.enabled = false;
                mShuffleSound = null;
            }

            SetButtonCollider(true);
            SetState(State.Select);
            UIHelper.EnableButton(Button_OK, false);
            yield break;
        }

        // With defaults, velocity falls 200/s from 500 toward the 100 floor, reaching about 260
        // after 1.2 s.
        delayTime = rollingSlowDownTime;

        while(delayTime > 0)
        {
            Rolling(rollingVelocity);

            rollingVelocity = Mathf.Max(rollingMinVelocity,
                rollingVelocity - rollingSlowDownAcc * Time.deltaTime);

            delayTime -= Time.deltaTime;
            yield return null;
        }

        // firstServerButton is the button that received medal 0; the stop condition tracks it.
        _unit_bonus_select_button firstServerButton = null;
        int curServerDataCount = 0;
        bool completed = false;

        while (!completed)
        {
            float adjustSlideY = 0;
            float slideY = rollingVelocity * Time.deltaTime;
            int showCount = selectButtons.Length - 1;

            for (int i = 0; i < selectButtons.Length; ++i)
            {
                _unit_bonus_select_button btn = selectButtons[i];

                Vector3 pos = btn.transform.localPosition;

                pos.y = pos.y - slideY;

                // 실제 보여질 바닥
                float bottom = -buttonHeight * (serverDataTotalCount - 1);

                // The buttons that wrap later sit above the earlier ones, so when medal 0 reaches
                // bottom, medals 1 and 2 fill the rows above; with h = 60 that is -120, -60 and 0.
                if(btn == firstServerButton && curServerDataCount >= serverDataTotalCount
                    && pos.y <= bottom)
                {
                    // Overshoot for this frame; e.g. pos.y -123 against bottom -120 gives +3.
                    adjustSlideY = bottom - pos.y;
                    completed = true;
                }

                if (pos.y <= -buttonHeight * showCount) // 아래로 슬라이드가 초과(되면
                {
                    if (curServerDataCount < serverDataTotalCount) // 서버 데이터 채우기(중
                    {
                        // The first button to wrap in this phase carries medal 0.
                        if (curServerDataCount == 0)
                            firstServerButton = btn;

                        SetServerButtonInfo(btn, serverMedalData[curServerDataCount], curServerDataCount);
                        ++curServerDataCount;
                    }

                    // Wraps to the top of the loop whether or not it received a server medal.
                    pos.y = pos.y + buttonHeight * selectButtons.Length;
                }

                btn.transform.localPosition = pos;
            }

            if(completed)
            {
                // The correction shifts every button by the same amount, so the spacing stays
                // intact.
                for (int i = 0; i < selectButtons.Length; ++i)
                {
                    _unit_bonus_select_button btn = selectButtons[i];

                    Vector3 pos = btn.transform.localPosition;
                    pos.y = pos.y + adjustSlideY;
                    btn.transform.localPosition = pos;
                }
            }

            rollingVelocity = Mathf.Max(rollingMinVelocity,
                rollingVelocity - rollingSlowDownAcc * Time.deltaTime);

            yield return null;
        }

        // The reel sound is stopped before the stop effect plays.
        if (mShuffleSound != null)
        {
            mShuffleSound.Stop();
            mShuffleSound.enabled = false;
            mShuffleSound = null;
        }

        SFXTable.Play(SFX.SLOT_STOP);

        // invalidate
        for(int i=0;i<selectButtons.Length;++i)
            SetBonusButton(selectButtons[i], selectButtons[i].medalID,
                selectButtons[i].serverIndex);

        // Entering Select also preselects the top row, which now holds the last server medal.
        SetButtonCollider(true);
        SetState(State.Select);
    }

    /// <summary>
    /// No yield precedes the send, so all state changes below happen synchronously inside
    /// StartCoroutine.
    /// </summary>
    IEnumerator RequestServerData()
    {
        string npcID = npc_.id;

        // Skips a duplicate request for the same aide, and any request while another RPC is
        // pending.
        if (requestIDs.Contains(npcID))
            yield break;

        if (reqState != RequestState.None)
            yield break;

        reqState = RequestState.Refresh;
        requestIDs.Add(npcID);

        serverDataReceived = false;
        GetAideMedals snd = new GetAideMedals(npcID);
        Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
        {
            GetAideMedals _snd_ = (GetAideMedals)req;

            // Cleared first, so an exception in the steps below does not leave input blocked.
            reqState = RequestState.None;

            JsonAide jsonAide_response = _snd_.response.aide;

            // Each successful reply shortens the next spin, down to the minimum times.
            rollingFullSpeedTime = Mathf.Max(rollingFullSpeedTime - rollingFullSpeedTimeSub, rollingFullSpeedTimeMin);
            rollingSlowDownTime = Mathf.Max(rollingSlowDownTime - rollingSlowDownTimeSub, rollingSlowDownTimeMin);

            try
            {
                Helper.Net.update_force(_snd_.response.force);

                // Takes the returned aide when its id matches; otherwise it looks the aide up by
                // id, which may leave npc_ null.
                if(jsonAide_response.id == npcID)
                    npc_ = jsonAide_response;
                else
                    Mode.abs_me.aides.TryGetValue(npcID, out npc_);
            }
            catch (Exception e)
            {
                if (DebugHelper.enableLog) Debug.LogWarning(e);
            }

            if (npc_ != null)
                npc_.next_medals = _snd_.response.medals;

            try
            {
                SetServerData(_snd_.response.medals);
            }
            catch (Exception e)
            {
                if (DebugHelper.enableLog) Debug.LogWarning(e);
            }

            requestIDs.Remove(npcID);
        }, delegate(object req, RPCClient client) {
            reqState = RequestState.None;
            requestIDs.Remove(npcID);
        }));
    }

    /// <summary>
    /// Finds the chosen medal's position in the aide's offered list and sends it as the award
    /// index; e.g. ["a","b","c"] with "b" chosen gives 1.
    /// </summary>
    IEnumerator RequestAwardMedal(_unit_bonus_select_button awardBtn)
    {
        var npc = npc_;
        string medalID = awardBtn.medalID;

        int index = -1;
        for (int i = 0; i < npc.next_medals.Length; ++i)
        {
            if (medalID == npc.next_medals[i])
            {
                index = i;
                break;
            }
        }

        // A medal that is not in the list, such as a dummy face, aborts the award.
        if (index < 0)
            yield break;

        // Clears the cached offer, so the next opening fetches a new set.
        npc.next_medals = null;

        if (reqState != RequestState.None)
            yield break;

        reqState = RequestState.Award;

        if (eventReceiver != null)
        {
            // The receiver gets Prepare now, then Complete or Cancel when the RPC finishes, each
            // with the same bonus button.
            eventReceiver.SendMessage("AddUnitBonusPrepare", awardBtn.bonusButton,
                SendMessageOptions.DontRequireReceiver);

            // 결과가 돌아오이전에 닫아도 됨
            DestroyDialog();

            AwardAideMedal snd = new AwardAideMedal(npc.id, medalID, index);

            Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
            {
                AwardAideMedal _snd_ = (AwardAideMedal)req;

                reqState = RequestState.None;

                try
                {
                    Helper.Net.update_force(_snd_.response.force);
                }
                catch (Exception e)
                {
                    if (DebugHelper.enableLog) Debug.LogWarning(e);
                }

                if (eventReceiver != null)
                {
                    Util.RefreshCommonTooltip();

                    try
                    {
                        eventReceiver.SendMessage("AddUnitBonusComplete", awardBtn.bonusButton, SendMessageOptions.DontRequireReceiver);
                    }
                    catch (Exception e)
                    {
                        if (DebugHelper.enableLog) Debug.LogWarning(e);
                    }
                }
            }, delegate(object req, RPCClient client)
            {
                reqState = RequestState.None;

                try
                {
                    eventReceiver.SendMessage("AddUnitBonusCancel", awardBtn.bonusButton, SendMessageOptions.DontRequireReceiver);
                }
                catch (Exception e)
                {
                    if (DebugHelper.enableLog) Debug.LogWarning(e);
                }
            }));
        }
    }

    void SetServerData(string[] medals)
    {
        // The medals are written by index into both serverMedalData and the matching buttons.
        serverDataReceived = true;
        
        int cnt = 0;
        foreach (string medal in medals)
        {
            serverMedalData[cnt] = medal;
            SetServerButtonInfo(selectButtons[cnt], medal, cnt);

            ++cnt;
        }

        // A covered panel reveals itself once data arrives; a panel in Select re-enables Refresh
        // and OK.
        if (state == State.Begin)
        {
            SetState(State.HideCover);
        }
        else if (state == State.Select)
        {
            UIHelper.EnableButton(Button_Refresh, true);
        }

        if (state == State.Select)
            UIHelper.EnableButton(Button_OK, true);
    }

    void SetServerButtonInfo(_unit_bonus_select_button btn, string medalID, int serverIndex)
    {
        // Unknown medal ids are logged and leave the button unchanged.
        if (!Mode.meta.unitMedalTypes.ContainsKey(medalID))
        {
            if (DebugHelper.enableLog) Debug.LogError("Unknown MedalID: " + medalID);
            return;
        }

        SetBonusButton(btn, medalID, serverIndex);
    }

    /// <summary>
    /// Stores medalID and serverIndex on the button, so later redraws (the post-landing pass and
    /// Select) can restore the real medal over any dummy face.
    /// </summary>
    void SetBonusButton(_unit_bonus_select_button btn, string medalID, int serverIndex)
    {
        JsonUnitMedalType mt;
        if (Mode.meta.unitMedalTypes.TryGetValue(medalID, out mt) == false)
            return;

        btn.medalID = medalID;
        btn.serverIndex = serverIndex;
        btn.bonusButton.SetButton(medalID, false);
        btn.Label_Bonus.text = mt.name;
    }

    /// <summary>
    /// A medal is an aide medal when its id is also listed in aideMedalTypes.
    /// </summary>
    bool IsNPCMedal(JsonUnitMedalType mt)
    {
        if (Mode.meta.aideMedalTypes.ContainsKey(mt.id) == true)
            return true;

        return false;
    }

    bool IsDefaultAide()
    {
        if (aide_type.StartsWith("default-"))
            return true;

        return false;
    }

    /// <summary>
    /// Candidates are aide medals with a positive ratio whose category is "default" exactly when
    /// the aide type starts with "default-". Only the face and label change; medalID and
    /// serverIndex stay as they were.
    /// </summary>
    void SetDummyButtonInfo(_unit_bonus_select_button btn)
    {
        bool dupCheck = true;
        List<JsonUnitMedalType> mts = new List<JsonUnitMedalType>();

        foreach (JsonUnitMedalType mt in Mode.meta.unitMedalTypes.Values)
        {
            // 부관에게 유용한 메달만 포함
            if (mt.ratio <= 0)
                continue;

            if (IsNPCMedal(mt))
            {
                if (IsDefaultAide())
                {
                    if (mt.category == "default")
                        mts.Add(mt);
                }
                else
                {
                    if (mt.category != "default")
                        mts.Add(mt);
                }
            }
        }

        if (mts.Count > 0)
        {
            do
            {
                // Range(0, Count) excludes Count, so the foreach always reaches the index and the
                // loop exits after one pass.
                int index = UnityEngine.Random.Range(0, mts.Count);

                int i = 0;

                foreach (JsonUnitMedalType mt in mts)
                {
                    if (i == index)
                    {
                        btn.bonusButton.SetButton(mt.id, false);
                        btn.Label_Bonus.text = mt.name;
                        dupCheck = false;
                        break;
                    }

                    ++i;
                }
            } while (dupCheck);
        }
    }

    /// <summary>
    /// Acts in Select, or when clearing the selection in Begin or Shuffle; in other states it does
    /// nothing. It also redraws every button from its stored medal.
    /// </summary>
    void Select(_unit_bonus_select_button btn)
    {
        if (state == State.Select ||
            (btn == null && (state == State.Begin || state == State.Shuffle)))
        {
            for (int i = 0; i < selectButtons.Length; ++i)
            {
                bool select = (selectButtons[i] == btn);

                selectButtons[i].Select(select);
                SetBonusButton(selectButtons[i], selectButtons[i].medalID, selectButtons[i].serverIndex);
            }
        }
    }

    /// <summary>
    /// The highest button at or below y = 1, with the 1 allowing for float drift; e.g. positions
    /// 0.4 and -59.6 give the button at 0.4.
    /// </summary>
    _unit_bonus_select_button GetTopButton()
    {
        _unit_bonus_select_button btn = null;
        float y = 0;

        for (int i = 0; i < selectButtons.Length; ++i)
        {
            _unit_bonus_select_button cur = selectButtons[i];

            if (cur.transform.localPosition.y <= 1)
            {
                if ((btn == null) || cur.transform.localPosition.y > y)
                {
                    y = selectButtons[i].transform.localPosition.y;
                    btn = cur;
                }
            }
        }

        return btn;
    }

    /// <summary>
    /// Returns the first selected button, or null if none is selected.
    /// </summary>
    _unit_bonus_select_button GetSelectButton()
    {
        for (int i = 0; i < selectButtons.Length; ++i)
        {
            if (selectButtons[i].isSelect)
                return selectButtons[i];
        }

        return null;
    }

    void OnCategoryRolling()
    {
        if (enableChangeTab == false)
            return;

        SelectTab(Tab.Rolling);
    }

    /// <summary>
    /// OK is enabled only once server data is present; the label is relocalized after each tab
    /// change.
    /// </summary>
    void SelectTab(Tab newTab)
    {
        if (newTab == curTab)
            return;


        curTab = newTab;

        string localKeyOK = string.Empty;

        switch (curTab)
        {
            case Tab.Rolling:
                {
                    UIHelper.ShowByLayer(Panel_Buttons, true);
                    UIHelper.SetActive(Button_Refresh, true);                    
                    UIHelper.EnableButton(Button_OK, serverDataReceived);

                    localKeyOK = "ButtonMedalSelect";

                    RefreshCoinValue(GetRefreshCoin().ToString());
                }
                break;
        }

        Local_OK.key = localKeyOK;
        Local_OK.Localize();
    }

    void DestroyDialog()
    {
        try
        {
            // Destroy is deferred to the end of the frame.
            UnityEngine.Object.Destroy(gameObject);
        }
        catch (Exception)
        {

        }
    }

    void OnClickClose()
    {
        DestroyDialog();
    }
}
