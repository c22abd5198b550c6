/*
 * Runs the confirm popup for removing a building. Obstacles are demolished, and other buildings
 * are sold for a fraction of their first build cost. Start adds click handlers to the OK and
 * Cancel buttons that call back into _tooltip_build_sell, then hides the popup. SetDestroyBuilding
 * must run before OK is pressed, because it stores building_ and fills the cost columns that
 * DestroyOK relies on. DestroyOK then either charges destroy_cash, routes through
 * ExchangePurchase, or requests the destroy directly. _tooltip_building_popup_base is a separate
 * yes/no popup whose subclasses fill in hook methods.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Added to the OK button at runtime by _tooltip_build_sell.Start, which also sets Owner; the
/// coroutine forwards to DestroyOK and then yields once.
/// </summary>
public class _DestroyBuildingOK : UI.ClickHandler<_tooltip_build_sell>
{
    protected override IEnumerator OnClickTarget()
    {
        Owner.DestroyOK();
        yield return null;
    }

}

/// <summary>
/// Cancel counterpart, forwarding to DestroyCancel.
/// </summary>
public class _DestroyBuildingCancel : UI.ClickHandler<_tooltip_build_sell>
{
    protected override IEnumerator OnClickTarget()
    {
        Owner.DestroyCancel();
        yield return null;
    }

}



public class _tooltip_build_sell : UI.ModalPopupAsk
{
    public UI.LabelObject   askLabel;
    public UI.LabelObject   okLabel;


    public GameObject       okButton;
    public GameObject       cancelButton;

    public UIExpandPanel    expandPanel;

    /// <summary>
    /// Building from the last SetDestroyBuilding call; DestroyOK returns at once while it is null.
    /// </summary>
    Building building_;

    /// <summary>
    /// Labels are synced before the handlers are attached, and the popup then starts hidden through
    /// SetActive(false).
    /// </summary>
    void Start()
    {
        askLabel.Sync();
        okLabel.Sync();
       
        _DestroyBuildingOK okBtnHandler = okButton.AddComponent<_DestroyBuildingOK>();
        okBtnHandler.SetOwner(this);
        _DestroyBuildingCancel cancelBtnHandler = cancelButton.AddComponent<_DestroyBuildingCancel>();
        cancelBtnHandler.SetOwner(this);

        
        SetActive(false);
    }

    private bool firstTime = true;
    /// <summary>
    /// UIButtonOffsetEx setup runs once, on the first OnUpdate; SetDestroyBuilding repeats it each
    /// time the content changes.
    /// </summary>
    protected override void OnUpdate()
    {
        if (firstTime == true)
        {
            InitButtonPos();
            firstTime = false;
        }
    }

    //건물 판매
    public void SetDestroyBuilding(Building _building)
    {
        building_ = _building;

        // Clearing first keeps rows from a previously shown building from piling up under the new
        // ones.
        expandPanel.ClearColumns();

        // Obstacles show a demolition cost: destroy_cash when it is positive, otherwise the first
        // entry of build_costs. The empty labels before and after pad the cost block.
        if(_building.Type.category_ == "obstacle")
        {
            askLabel.label_.text = LangConf.GetText("text_demolition_build");
            okLabel.label_.text = LangConf.GetText("text_common_tooltip_sell_obstacle");

            JsonBuildingType jv;
            if(Mode.meta.buildingTypes.TryGetValue(_building.Type.id_, out jv) == true)
            {
                UI.TooltipUtil.AddColumn_Label(expandPanel, string.Empty);
                UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_cost"));

                if(0 < jv.destroy_cash)
                {
                    UI.TooltipUtil.AddColumn_DestroyCash(expandPanel, jv.destroy_cash);
                }
                else
                {
                    UI.TooltipUtil.AddColumn_BuildCost(expandPanel, jv.build_costs[0]);
                }

                UI.TooltipUtil.AddColumn_Label(expandPanel, string.Empty);
            }

            bool enableButtons = true;

            UIHelper.EnableButton(okButton, enableButtons);
        }
        else
        {
            askLabel.label_.text = LangConf.GetText("text_sell_building");
            okLabel.label_.text = LangConf.GetText("text_common_tooltip_sell");

            JsonBuildingType jv;
            // The sell reward row appears only when the type is found and has at least one build
            // cost. Otherwise the ask text shows with no columns, and OK stays enabled.
            if(Mode.meta.buildingTypes.TryGetValue(_building.Type.id_, out jv) == true
                && jv.build_costs != null && 0 < jv.build_costs.Length)
            {
                int cost = jv.build_costs[0].coin;
                float sellRatio = Util_ServerValue.GetSellBuildingRatio();
                // The cast truncates toward zero. A first build cost of 250 coins with a ratio of
                // 0.5 gives 125, and a cost of 5 at 0.5 gives (int)2.5 = 2.
                int reward = (int)(cost*sellRatio);

                UI.TooltipUtil.AddColumn_Label(expandPanel, string.Empty);
                UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_sell_reward"));
                UI.TooltipUtil.AddColumn_NeedCost(expandPanel, CostValue.Coin, UI.TooltipUtil.GetCostIcon(CostValue.Coin), reward.ToString(), false);
                UI.TooltipUtil.AddColumn_Label(expandPanel, string.Empty);
            }

            UIHelper.EnableButton(okButton, true);
        }

        InitButtonPos();
    }

    /// <summary>
    /// Each button may or may not carry a UIButtonOffsetEx; a button without one is skipped.
    /// </summary>
    void InitButtonPos()
    {
        UIButtonOffsetEx okButtonOffset = okButton.GetComponent<UIButtonOffsetEx>();
        if (okButtonOffset != null)
        {
            okButtonOffset.Init();
        }

        UIButtonOffsetEx cancelButtonOffset = cancelButton.GetComponent<UIButtonOffsetEx>();
        if (cancelButtonOffset != null)
        {
            cancelButtonOffset.Init();
        }
    }

    /// <summary>
    /// Only an obstacle whose type has a positive destroy_cash needs cash up front. The popup is
    /// hidden before the cash check, so a shortfall shows the not-enough-cash confirm on its own
    /// rather than over this popup.
    /// </summary>
    public void DestroyOK()
    {
        if(DebugHelper.enableLog)
            Debug.Log("DestroyOK");

        if(building_ == null) {
            return;
        }

        int destroyCash = 0;
        JsonBuildingType jv;
        if(building_.Type.category_ == "obstacle" 
            && Mode.meta.buildingTypes.TryGetValue(building_.Type.id_, out jv) == true
            && 0 < jv.destroy_cash){
            destroyCash = jv.destroy_cash;
        }

        HideTooltip();

        if(Mode.abs_me.force.cash < destroyCash)
        {
            Helper.View.Modal.ShowSimpleConfirm("TextNotEnoughCash");
            return;
        }

        BuildingControl bc = Util.GetBuildingControl(building_.gameObject);

        // 캐쉬로 파괴
        if(destroyCash == 0)
        {
            // ex_cash is computed for any building but used only for obstacles. An obstacle whose
            // BuildReqs need an exchange payment opens ExchangePurchase, and the destroy request
            // sends that cash amount only from its success callback.
            int ex_cash = ExchangePurchase.CalCash(building_.Type.BuildReqs);
            if(building_.Type.category_ == "obstacle" && 0 < ex_cash)
            {
                ExchangePurchase.Show(building_.Type.BuildReqs, ()=>{
                    bc.Request_DestroyBuilding(ex_cash);
                }, null);
                return;
            }
        }

        // Reached by non-obstacles, by obstacles needing no exchange, and by obstacles whose
        // destroy_cash passed the check above; in each case the request is sent with 0.
        bc.Request_DestroyBuilding(0);
    }

    public void DestroyCancel()
    {
        if(DebugHelper.enableLog)
            Debug.Log("DestroyCancel");
        HideTooltip();
    }
}

public class _BuildingPopupAnswerOK : UI.ClickHandler<_tooltip_building_popup_base>
{
    protected override IEnumerator OnClickTarget()
    {
        Owner.AnswerOK();
        yield return null;
    }
}

public class _BuildingPopupAnswerCancel : UI.ClickHandler<_tooltip_building_popup_base>
{
    protected override IEnumerator OnClickTarget()
    {
        Owner.AnswerCancel();
        yield return null;
    }
}

/// <summary>
/// Generic yes/no building popup. Start attaches the answer handlers, and SetBuilding stores the
/// BuildingControl before calling OnSetBuilding. Each answer hides the popup before its hook runs.
/// </summary>
public class _tooltip_building_popup_base : UI.ModalPopupAsk
{
    public GameObject   okButton;
    public GameObject   cancelButton;
    public UILabel      askComment;
    public UILabel      okLabel;

    protected BuildingControl bc_;

    void Start()
    {
        _BuildingPopupAnswerOK okBtnHandler = okButton.AddComponent<_BuildingPopupAnswerOK>();
        okBtnHandler.SetOwner(this);
        _BuildingPopupAnswerCancel cancelBtnHandler = cancelButton.AddComponent<_BuildingPopupAnswerCancel>();
        cancelBtnHandler.SetOwner(this);

        SetActive(false);
    }

    protected override void OnUpdate() {}

    public void SetBuilding(BuildingControl _bc)
    {
        bc_ = _bc;

        OnSetBuilding();
    }

    public void AnswerOK()
    {
        HideTooltip();
        OnAnswerOK();
    }

    public void AnswerCancel()
    {
        HideTooltip();
        OnAnswerCancel();
    }

    /// <summary>
    /// A CloseDialog call from the base popup goes through AnswerCancel, so OnAnswerCancel runs on
    /// that path too.
    /// </summary>
    protected override void CloseDialog()
    {
        AnswerCancel();
    }

    /// <summary>
    /// Empty hooks for subclasses; the base does nothing beyond hiding.
    /// </summary>
    protected virtual void OnSetBuilding()
    { }
    protected virtual void OnAnswerOK()
    { }
    protected virtual void OnAnswerCancel()
    { }
}
