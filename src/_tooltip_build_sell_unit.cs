/*
 * Runs the confirm popup for removing a unit, with three choices: destroy it, move it to the
 * inventory, or cancel. Start adds a click handler to each button that calls back into this popup,
 * then hides it. SetDestroyUnit stores the UnitControl and shows Panel_DefenseUnit only when the
 * unit is deployed for PVP defense. Both action methods check the stored unit before hiding and
 * sending their request.
 */
using System.Collections;
using UnityEngine;
using Helper;

public class _DestroyUnitOK : UI.ClickHandler<_tooltip_build_sell_unit>
{
    protected override IEnumerator OnClickTarget()
    {
        Owner.DestroyOK();
        yield return null;
    }

}

public class _DestroyUnitCancel : UI.ClickHandler<_tooltip_build_sell_unit>
{
    protected override IEnumerator OnClickTarget()
    {
        Owner.DestroyCancel();
        yield return null;
    }

}

/// <summary>
/// Handler for the inventory button, forwarding to DestroyToInven.
/// </summary>
public class _DestroyUnitToInventory : UI.ClickHandler<_tooltip_build_sell_unit>
{
    protected override IEnumerator OnClickTarget()
    {
        Owner.DestroyToInven();
        yield return null;
    }
}

public class _tooltip_build_sell_unit : UI.ModalPopupAsk
{
    public UILabel     askLabel;
    public UILabel     okLabel;
    public UILabel     invenLabel;

    public GameObject  okButton;
    public GameObject  cancelButton;
    public GameObject  invenButton;

    public GameObject  Panel_DefenseUnit;

    /// <summary>
    /// Set by SetDestroyUnit. Both actions return without hiding the popup while it, its unit or
    /// ju_ is null.
    /// </summary>
    UnitControl handler_;

    void Start()
    {
        _DestroyUnitOK okBtnHandler = okButton.AddComponent<_DestroyUnitOK>();
        okBtnHandler.SetOwner(this);
        _DestroyUnitCancel cancelBtnHandler = cancelButton.AddComponent<_DestroyUnitCancel>();
        cancelBtnHandler.SetOwner(this);
        _DestroyUnitToInventory invenBtnHandler = invenButton.AddComponent<_DestroyUnitToInventory>();
        invenBtnHandler.SetOwner(this);

        SetActive(false);
    }

    protected override void OnUpdate() {}

    public void SetDestroyUnit(UnitControl _handler)
    {
        handler_ = _handler;
        UIHelper.SetActive(Panel_DefenseUnit, handler_.unit.ju_.isDeployPVPDefense);
    }

    public void DestroyOK()
    {
        if(DebugHelper.enableLog)
            Debug.Log("DestroyOK");

        if(null == handler_ || handler_.unit == null || handler_.unit.ju_ == null)
            return;

        HideTooltip();
        handler_.Request_DestroyUnit();
    }

    public void DestroyToInven()
    {
        if(DebugHelper.enableLog)
            Debug.Log("DestroyToInven");

        if(null == handler_ || handler_.unit == null || handler_.unit.ju_ == null)
            return;

        HideTooltip();
        handler_.Request_DestroyUnitToInven();
    }

    public void DestroyCancel()
    {
        if(DebugHelper.enableLog)
            Debug.Log("DestroyCancel");
        HideTooltip();
    }
}
