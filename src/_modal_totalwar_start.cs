using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Opens the scout basecamp of a ranking entry; entries without a user id do nothing.
/// </summary>
internal class _TotalWarRankingItemClick : UI.ClickHandler<_modal_totalwar_start>
{
	public string nickname;
	public string userid;
	
	protected override IEnumerator OnClickTarget()
	{
		if(!string.IsNullOrEmpty(userid))
		{
			Helper.View.Modal.ShowScoutBasecamp(this.nickname, this.userid);
		}
		yield return null;
	}
}

/// <summary>
/// Switches the owning modal to the tab set on this button.
/// </summary>
public class _TabClickListener : UI.ClickHandler<_modal_totalwar_start>
{
	public _modal_totalwar_start.TAB tabValue;

	protected override System.Collections.IEnumerator OnClickTarget()
	{
		Owner.SelectTab(this.tabValue);
		yield return null;
	}
}
