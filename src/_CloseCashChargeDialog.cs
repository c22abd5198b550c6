/*
 * Calls Close on the owning _modal_cash_charge_Anchor when the click target is handled.
 */
using UnityEngine;
using System.Collections;

public class _CloseCashChargeDialog : UI.ClickHandler<_modal_cash_charge_Anchor>
{
    protected override IEnumerator OnClickTarget()
    {
        Owner.Close();
        yield return null;
    }

}
