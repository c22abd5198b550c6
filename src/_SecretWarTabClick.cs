/*
 * Tab button click that switches the owning secret weapon start dialog to tabValue.
 */
using System.Collections;

public class _SecretWarTabClick : UI.ClickHandler<_modal_secretweapon_start>
{
	public _modal_secretweapon_start.TAB tabValue;

	protected override IEnumerator OnClickTarget()
	{
		Owner.SelectTab(this.tabValue);
		yield return null;
	}
}
