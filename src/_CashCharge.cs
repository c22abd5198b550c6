/*
 * On click, asks the owning cash-charge modal to run its CashCharge.
 */
using UnityEngine;
using System.Collections;

public class _CashCharge : UI.ClickHandler<_modal_cash_charge_Anchor> {
	protected override IEnumerator OnClickTarget ()
	{
		Owner.CashCharge();
		yield return null;
	}
}
