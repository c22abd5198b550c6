/*
 * On click, hands true and Owner.AdReward to the ad handler, doing nothing when none is set.
 */
using UnityEngine;
using System.Collections;

public class _AdvertiseExternal : UI.ClickHandler<_modal_cash_charge_Anchor> {
	public AdvertiseHandler	adHandler;

	protected override IEnumerator OnClickTarget ()
	{
		if (adHandler) {
			adHandler.PerformButtonPressLogic(true, Owner.AdReward);
		}
		yield return null;
	}
}
